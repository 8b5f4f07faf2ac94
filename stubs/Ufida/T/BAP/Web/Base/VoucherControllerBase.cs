// Stand-in for the platform's voucher (card) page controller (Ufida.T.BAP.Web.Base.VoucherControllerBase<TService,TDTO>): the card's DTO and
// service, the steps the host runs (Init, InitTemplateInfo, CollectControls, InitStaticVoucherTemplate, InitCulture, ImportJsFile,
// RegisterClientEvent, the Set*State steps), the client script it renders, and the ajax actions ("<Action>Action" methods marked
// [AjaxAction], else ExecuteAjaxAction) the page's script sends. Execute runs the steps over the view's controls, with the voucher
// template its view set names, and puts the scripts on the view, with the controller's ajaxpro proxy and, for a controller that is an
// ITree, the tree the view shows beside the card; the platform's own card model is absent.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web.UI;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.SystemObject;

namespace Ufida.T.BAP.Web.Base
{
    public class VoucherControllerBase<TService, TDTO> : Page, IController where TService : class where TDTO : Ufida.T.EAP.Domains.DTO
    {
        public VoucherControllerBase()
        {
            JsRender = new List<string>();
            JsFiles = new List<string>();
            VoucherInfo = new VoucherInfo();
            PrivilegeManager = new Ufida.T.LANVAVIA.Privilege.PrivilegeManager(null);
            UiFunction = new UiFunction();
        }

        /// <summary>The ajax action being run.</summary>
        public string Action { get; set; }
        /// <summary>The DTO the card shows.</summary>
        public TDTO DTO { get; private set; }
        public List<string> JsRender { get; private set; }
        public List<string> JsFiles { get; private set; }
        public VoucherInfo VoucherInfo { get; set; }
        public Ufida.T.LANVAVIA.Privilege.PrivilegeManager PrivilegeManager { get; set; }
        public UiFunction UiFunction { get; set; }
        public ControllerContext ControllerContext { get; private set; }
        public bool IsModalDialog { get; set; }
        public bool HasHelpLink { get; set; }
        public bool IsUseDefaultProcess { get; set; }

        /// <summary>The card's service, as ServiceFactory hands it out.</summary>
        public TService CurrentService
        {
            get { return ServiceFactory.getService(typeof(TService)) as TService; }
        }

        protected void SetDTO(TDTO dto)
        {
            DTO = dto;
        }

        protected void AddJsFile(string path)
        {
            JsFiles.Add(path);
        }

        protected string GetQueryString(string name)
        {
            return System.Web.HttpContext.Current == null ? null : System.Web.HttpContext.Current.Request.QueryString[name];
        }

        /// <summary>Runs the ajax action the page's script sends: the page's "[AjaxAction] <action>Action(AjaxActionContext)" method, else
        /// ExecuteAjaxAction. The answer is what the action set, else the DTO the card shows.</summary>
        [AjaxPro.AjaxMethod]
        public ResponseData ExecuteAjaxActionInternal(string action, Dictionary<string, object> data)
        {
            Action = action;
            var ctx = new AjaxActionContext { RequestData = data ?? new Dictionary<string, object>() };
            MethodInfo method = GetType().GetMethod(action + "Action", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (method != null && method.IsDefined(typeof(AjaxActionAttribute), true))
                method.Invoke(this, new object[] { ctx });
            else
                ExecuteAjaxAction(ctx);
            if (ctx.ResponseData.Data == null)
                ctx.ResponseData.Data = DTO;
            return ctx.ResponseData;
        }

        protected virtual void Init(ControllerContext context)
        {
            ControllerContext = context;
        }

        /// <summary>Runs the card's steps over the view, then puts its script files and scripts on the view.</summary>
        public void Execute(ControllerContext context)
        {
            Init(context);
            InitTemplateInfo();
            CollectControls(context.ViewControls);
            InitStaticVoucherTemplate();
            InitCulture();
            ImportJsFile();
            RegisterClientEvent();
            SetRegisterClientObjectParam(new Dictionary<string, string>());
            SetVoucherState();
            SetVoucherControlState();
            SetToolbarState();
            AjaxPro.Utility.RegisterTypeForAjax(GetType(), context.View);
            foreach (string file in JsFiles)
                context.View.ClientScript.RegisterClientScriptInclude(file, Ufida.T.BAP.Web.Util.UrlInfo.GetRelationPath() + file);
            context.View.ClientScript.RegisterStartupScript(GetType(), "controller", string.Join("\n", JsRender.ToArray()), true);
            ITree tree = this as ITree;
            if (tree != null && tree.Visible)
                (context.View.Form ?? (Control)context.View).Controls.AddAt(0, new LiteralControl(TreeAction.Draw(tree)));
        }

        /// <summary>The actions of the page's tree, for a controller that is an ITree (TreeAction).</summary>
        protected virtual void ExecuteAjaxAction(AjaxActionContext ctx)
        {
            if (this is ITree)
                TreeAction.Run((ITree)this, Action, ctx);
        }

        protected virtual void SetRegisterClientObjectParam(Dictionary<string, string> param)
        {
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

        protected virtual void InitStaticVoucherTemplate()
        {
        }

        protected virtual void CollectControls(Dictionary<string, Control> viewControls)
        {
        }

        protected virtual void ImportJsFile()
        {
        }

        /// <summary>The voucher template that the view set names.</summary>
        protected virtual void InitTemplateInfo()
        {
            string name;
            if (ControllerContext != null && ControllerContext.Parameters.TryGetValue(ControllerContext.VoucherNameParameter, out name))
                VoucherInfo = ((Ufida.T.EAP.Interface.IVoucherService)ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IVoucherService))).getVoucherInfo(name) ?? VoucherInfo;
        }

        protected virtual void InitCulture()
        {
        }

        protected virtual void RegisterClientEvent()
        {
        }
    }
}
