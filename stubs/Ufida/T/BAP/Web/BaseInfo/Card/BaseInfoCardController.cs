// Stand-in for the platform's archive card controller (Ufida.T.BAP.Web.BaseInfo.Card.BaseInfoCardController<TService,TDTO>): the
// card's DTO (new from GetInstance(InitArgument), or the posted "dto"), its actions New / Load / Save (Create for a new DTO, else
// Update) / Delete in the base ExecuteAjaxAction that the page's own calls, and the card steps the host runs around them: on a
// BAPView page the card is loaded (the query string's "ID") or new, then its voucher, control, toolbar and voucher-state steps run.
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Domains;

namespace Ufida.T.BAP.Web.BaseInfo.Card
{
    public class BaseInfoCardController<TService, TDTO> : BaseInfoController<TService, TDTO> where TService : class where TDTO : DTO
    {
        private TDTO dto;

        public DTO ViewDto { get; set; }

        public virtual TDTO GetDTO()
        {
            if (dto == null && AjaxActionContext.RequestData.ContainsKey("dto"))
                dto = AjaxActionContext.RequestData["dto"] as TDTO;
            if (dto == null)
                dto = GetInstance(InitArgument);
            return dto;
        }

        public virtual void SetDTO(TDTO dto)
        {
            this.dto = dto;
            ViewDto = dto;
        }

        protected virtual void SetToolbarState()
        {
        }

        protected virtual void SetVoucherControlState()
        {
        }

        protected virtual void SetVoucherState()
        {
        }

        protected virtual void InitVoucher()
        {
        }

        protected virtual void InitControl()
        {
        }

        protected virtual void SaveStateToView()
        {
        }

        protected virtual void SetVoucherLayout()
        {
        }

        protected virtual void SetRegisterClientObjectParam(System.Collections.Generic.Dictionary<string, string> param)
        {
        }

        protected virtual void ExecuteAction(Ufida.T.BAP.Web.Base.Action.ActionContext ctx)
        {
        }

        protected override void ExecuteAjaxAction(AjaxActionContext ctx)
        {
            switch (Action)
            {
                case "New":
                    SetDTO(GetInstance(InitArgument));
                    break;
                case "Load":
                    // a card loaded with no ID is filled by its GetInstance (the delete and export cards, from the menu code)
                    SetDTO(ctx.RequestData.ContainsKey("ID") ? FindById(ctx.RequestData["ID"]) : GetInstance(InitArgument));
                    break;
                case "Save":
                    TDTO current = GetDTO();
                    if (current.Status == DTOStatus.New)
                        Create(current);
                    else
                        Update(current);
                    SetDTO(current);
                    break;
                case "Delete":
                    Delete(GetDTO());
                    break;
                default:
                    base.ExecuteAjaxAction(ctx);
                    break;
            }
        }

        /// <summary>The action's answer: what the action set, else the DTO the card shows.</summary>
        public override ResponseData ExecuteAjaxActionInternal(string action, System.Collections.Generic.Dictionary<string, object> data)
        {
            ResponseData response = base.ExecuteAjaxActionInternal(action, data);
            if (response.Data == null)
                response.Data = ViewDto;
            return response;
        }

        protected override void LoadView()
        {
            string id = GetQueryString("ID");
            ExecuteAjaxActionInternal(string.IsNullOrEmpty(id) ? "New" : "Load", new System.Collections.Generic.Dictionary<string, object> { { "ID", id } });
            InitVoucher();
            InitControl();
            SetVoucherState();
            SetToolbarState();
            SetVoucherControlState();
            SetVoucherLayout();
            SaveStateToView();
        }

        protected override object ViewData
        {
            get { return new { Dto = ViewDto, State = State.ToString(), Controls = ControlStates, Tip = ActionFinishTip }; }
        }

        /// <summary>The DTO the card shows.</summary>
        public TDTO CurrentDTO
        {
            get { return GetDTO(); }
            set { SetDTO(value); }
        }

        /// <summary>The state of the card (browsed, edited, ...).</summary>
        public Ufida.T.BAP.Web.Base.CommonVoucherState State { get; set; }
        public Ufida.T.BAP.Web.Base.CommonVoucherState CardState { get { return State; } set { State = value; } }

        /// <summary>The message the page shows when the action is done.</summary>
        public string ActionFinishTip { get; set; }

        /// <summary>The state given to each control of the card, by id.</summary>
        public System.Collections.Generic.Dictionary<string, Ufida.T.BAP.Web.Base.ControlState> ControlStates { get; } = new System.Collections.Generic.Dictionary<string, Ufida.T.BAP.Web.Base.ControlState>();

        protected void SetControlState(string controlId, Ufida.T.BAP.Web.Base.ControlState state)
        {
            ControlStates[controlId] = state;
        }

        public virtual TDTO FindFirst(TDTO dto)
        {
            int total = 0;
            return FindService.FindFirst(ref total, dto, "1=1");
        }

        public virtual TDTO FindPrev(TDTO dto)
        {
            return FindBeside(dto, "code < @code", "desc");
        }

        public virtual TDTO FindNext(TDTO dto)
        {
            return FindBeside(dto, "code > @code", "asc");
        }

        public virtual TDTO FindLast(TDTO dto)
        {
            System.Collections.IList list = FindService.FindList("*", "1=1 order by code desc");
            return list.Count == 0 ? dto : (TDTO)list[0];
        }

        private TDTO FindBeside(TDTO dto, string where, string order)
        {
            System.Collections.IList list = FindService.FindList("*", where.Replace("@code", "'" + (dto.Code ?? "").Replace("'", "''") + "'") + " order by code " + order);
            return list.Count == 0 ? dto : (TDTO)list[0];
        }
    }
}
