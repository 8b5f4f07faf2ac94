// Stand-in for the platform's base of the archive (base info) card and list controllers (Ufida.T.BAP.Web.BaseInfo): the entity
// service (the TService ServiceFactory hands out), the script files, the ajax call the page's script sends (Action + RequestData,
// the card's "dto" given as the TDTO, a list's "dtos" as TDTOs), the steps the host runs and the voucher template the card or list shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using Newtonsoft.Json.Linq;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.SystemObject;

namespace Ufida.T.BAP.Web.BaseInfo
{
    public class BaseInfoController<TService, TDTO> : Page where TService : class where TDTO : Ufida.T.EAP.Domains.DTO
    {
        public BaseInfoController()
        {
            JsFiles = new List<string>();
            VoucherInfo = new VoucherInfo();
            AjaxActionContext = new AjaxActionContext();
            ControllerConfigFolder = "~/IDE/Controller/";
        }

        public List<string> JsFiles { get; private set; }
        public VoucherInfo VoucherInfo { get; set; }
        public AjaxActionContext AjaxActionContext { get; set; }
        public string Action { get; set; }
        public string ControllerConfigFolder { get; set; }
        public object InitArgument { get; set; }
        public string BusinessCode { get; set; }
        public string SearchSql { get; set; } = "";
        public List<string> JsRender { get; private set; } = new List<string>();
        public bool IsModalDialog { get; set; }
        public bool HasHelpLink { get; set; }

        /// <summary>The request, also when the ajaxpro handler made the controller outside a page request.</summary>
        public new HttpRequest Request
        {
            get { return HttpContext.Current.Request; }
        }

        /// <summary>The page the controller drives.</summary>
        public Page View
        {
            get { return this; }
        }

        public string RawUrl
        {
            get { return System.Web.HttpContext.Current == null ? "" : System.Web.HttpContext.Current.Request.RawUrl; }
        }

        /// <summary>The signed-in user.</summary>
        public Ufida.T.EAP.DataStruct.Context.UserInfo UserInfo
        {
            get { return BusinessContext.Current.UserInfo; }
        }

        /// <summary>The voucher template of the page: its name in the query string ("name"), else the client object's name.</summary>
        protected string GetTemplateId()
        {
            string name = GetQueryString("name");
            if (!string.IsNullOrEmpty(name))
                return name;
            var client = (Ufida.T.BAP.Web.Base.Attribute.ClientObjectAttribute)System.Attribute.GetCustomAttribute(GetType(), typeof(Ufida.T.BAP.Web.Base.Attribute.ClientObjectAttribute));
            return client == null ? GetType().Name : client.ClientObjectName.Substring(client.ClientObjectName.LastIndexOf('.') + 1);
        }

        protected Guid[] GetNewGuid(int count)
        {
            var ids = new Guid[count];
            for (int i = 0; i < count; i++)
                ids[i] = Guid.NewGuid();
            return ids;
        }

        /// <summary>The entity service, as ServiceFactory hands it out.</summary>
        public TService CurrentService
        {
            get { return ServiceFactory.getService(typeof(TService)) as TService; }
        }

        protected IEntityService<TDTO> EntityService { get { return (IEntityService<TDTO>)CurrentService; } }
        protected IEntityFindService<TDTO> FindService { get { return (IEntityFindService<TDTO>)CurrentService; } }

        protected void AddJsFile(string path)
        {
            JsFiles.Add(path);
        }

        protected string GetQueryString(string name)
        {
            return System.Web.HttpContext.Current == null ? null : System.Web.HttpContext.Current.Request.QueryString[name];
        }

        protected virtual void ImportJsFile()
        {
        }

        protected virtual void InitTemplateInfo()
        {
        }

        protected virtual void RegisterClientEvent()
        {
        }

        protected virtual void InitStaticVoucherTemplate()
        {
        }

        protected virtual void InitCulture()
        {
        }

        protected virtual void InitAjaxProcess(Dictionary<string, object> data)
        {
        }

        /// <summary>The actions of the page's tree (a controller that is an ITree): "GetTreeData" (the nodes under "value" at
        /// "level"), "DeleteTreeNode" and "TreeNodeClick" (the controller's AjaxClickEvent with the request data).</summary>
        protected virtual void ExecuteAjaxAction(AjaxActionContext ctx)
        {
            if (this is Ufida.T.BAP.Web.Base.ITree)
                Ufida.T.BAP.Web.Base.TreeAction.Run((Ufida.T.BAP.Web.Base.ITree)this, Action, ctx);
        }

        /// <summary>The ajax call of the page's script: sets Action and the request data (a posted "dto" becomes the TDTO), runs
        /// InitAjaxProcess, then the page's ExecuteAjaxAction (the card's and list's own actions are in their bases').</summary>
        [AjaxPro.AjaxMethod]
        public virtual ResponseData ExecuteAjaxActionInternal(string action, Dictionary<string, object> data)
        {
            data = data ?? new Dictionary<string, object>();
            foreach (string key in new List<string>(data.Keys))
            {
                if (data[key] is JObject && string.Equals(key, "dto", StringComparison.OrdinalIgnoreCase))
                    data[key] = ((JObject)data[key]).ToObject<TDTO>();
                else if (data[key] is JArray && string.Equals(key, "dtos", StringComparison.OrdinalIgnoreCase))
                    data[key] = ((JArray)data[key]).ToObject<List<TDTO>>();
                else if (data[key] is JToken)
                    data[key] = ((JToken)data[key]).ToObject<object>();
            }
            Action = action;
            data["Action"] = action;
            AjaxActionContext = new AjaxActionContext { RequestData = data };
            InitAjaxProcess(data);
            ExecuteAjaxAction(AjaxActionContext);
            if (AjaxActionContext.Message.Count > 0)
                AjaxActionContext.ResponseData.Message = AjaxActionContext.Message;
            return AjaxActionContext.ResponseData;
        }

        public virtual TDTO FindById(object id)
        {
            return FindService.FindById(id);
        }

        public virtual TDTO GetInstance(object args)
        {
            return EntityService.GetInstance(args);
        }

        public virtual void Create(TDTO dto)
        {
            EntityService.Create(dto);
        }

        public virtual void Update(TDTO dto)
        {
            EntityService.Update(dto);
        }

        public virtual void Delete(TDTO dto)
        {
            EntityService.Delete(dto);
        }

        public Ufida.T.BAP.Web.Base.UiFunction UiFunction { get; set; } = new Ufida.T.BAP.Web.Base.UiFunction();
        public Ufida.T.BAP.Web.Base.ControllerContext ControllerContext { get; private set; }

        /// <summary>Gives each of the comma-separated toolbar functions the state.</summary>
        protected void SetFunctionState(string names, Ufida.T.BAP.Web.Base.FunctionState state)
        {
            foreach (string name in names.Split(','))
                UiFunction.SetFunction(name.Trim(), state);
        }

        protected virtual void Init(Ufida.T.BAP.Web.Base.ControllerContext context)
        {
            ControllerContext = context;
        }

        protected virtual void InitFunction()
        {
        }

        protected virtual void LoadRef()
        {
        }

        protected virtual void SetState()
        {
        }

        protected virtual void RegisterAjaxMethod()
        {
        }

        /// <summary>The card's or list's own part of the page's steps (the DTO it shows, its rows).</summary>
        protected virtual void LoadView()
        {
        }

        /// <summary>What the page shows besides the controller's states: the card's DTO, the list's rows.</summary>
        protected virtual object ViewData
        {
            get { return null; }
        }

        /// <summary>The page's steps when a BAPView page runs the controller: the voucher template (the template id's, through
        /// IVoucherService) and the controller's steps around LoadView.</summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Init(new Ufida.T.BAP.Web.Base.ControllerContext());
            InitCulture();
            ImportJsFile();
            InitTemplateInfo();
            var vouchers = ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IVoucherService)) as Ufida.T.EAP.Interface.IVoucherService;
            VoucherInfo = (vouchers == null ? null : vouchers.getVoucherInfo(GetTemplateId())) ?? VoucherInfo;
            InitStaticVoucherTemplate();
            InitFunction();
            LoadRef();
            LoadView();
            SetState();
            RegisterClientEvent();
            RegisterAjaxMethod();
        }

        /// <summary>The page (BAPView/BaseInfoPage.Write): client object, template and its dynamic fields (as the controller set them), data,
        /// toolbar states, tree and scripts to run.</summary>
        protected override void Render(HtmlTextWriter writer)
        {
            Ufida.T.BAP.Web.Base.ITree tree = this as Ufida.T.BAP.Web.Base.ITree;
            Ufida.T.BAP.Web.BAPView.BaseInfoPage.Write(writer, GetType(), JsFiles, VoucherInfo.Title, new Dictionary<string, object>
            {
                { "ClientObject", Ufida.T.BAP.Web.BAPView.BaseInfoPage.ClientObject(GetType()) }, { "Template", GetTemplateId() }, { "Data", ViewData },
                { "TemplateFields", Enumerable.Range(0, VoucherInfo.DynamicPropertyKeys.Count).ToDictionary(i => (string)VoucherInfo.DynamicPropertyKeys[i],
                    i => VoucherInfo.DynamicPropertyValues[i]) },
                { "Functions", UiFunction.States }, { "Tree", tree == null || !tree.Visible ? null : tree.GetData("root", 0) }, { "Script", JsRender }
            });
        }
    }
}
