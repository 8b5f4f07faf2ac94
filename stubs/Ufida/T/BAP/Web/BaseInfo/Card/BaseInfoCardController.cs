// Stand-in for the platform's archive card controller (Ufida.T.BAP.Web.BaseInfo.Card.BaseInfoCardController<TService,TDTO>): the
// card's DTO (new from GetInstance(InitArgument), or the posted "dto"), its actions New / Load / Save (Create for a new DTO, else
// Update) / Delete, and the card steps the host runs around them (the platform's rendering of the card is absent).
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

        protected override bool RunAction(string action, AjaxActionContext ctx)
        {
            switch (action)
            {
                case "New":
                    SetDTO(GetInstance(InitArgument));
                    break;
                case "Load":
                    SetDTO(FindById(ctx.RequestData["ID"]));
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
                    return false;
            }
            ctx.ResponseData.Data = ViewDto;
            return true;
        }
    }
}
