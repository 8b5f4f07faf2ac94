/*
 * Code-behind for the left-hand pane of the print/report template designer, which lists the
 * templates of a voucher type as a tree and manages them. Page_Load writes page-level script
 * variables (system flag, voucher name, directory title and report type) and renders the toolbar.
 * It then runs any template action requested in the query string through the print service. The
 * tree and the toolbar actions are served by Ajax methods that client script calls after the page
 * loads. Every method shares the two service instances held in fields, which are created when the
 * page object is built.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using AjaxPro;
using System.Collections.Generic;
using Ufida.T.BAP.Web.Base;
using System.Data.SqlClient;
using Ufida.T.BAP.Web.UICommon;
using Ufida.T.EAP.Print.Interface;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.Print.DTO;
using Ufida.T.EAP.Util;
using Ufida.T.EAP.Data;
using Ufida.T.SM.CommonInterface;
using Ufida.T.EAP.CommonDTO;
using Ufida.T.EAP.Domains.KnownTypes;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.AppBase;
using Ufida.T.BAP.Web.ClientComponent;

/// <summary>
/// leftdesign 
/// </summary>
[AjaxNamespace("LeftDesign")]
public partial class LeftDesign : System.Web.UI.Page
{
    //打印接口定义
    private IPrintService printService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IPrintService)) as IPrintService;
    /// <summary>
    /// Used only by writeOptLog.
    /// </summary>
    private IOperationLogService oprtLog = (IOperationLogService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IOperationLogService));
    /// <summary>
    /// Public fields filled on every load by Page_Load, choosing between two fixed identifier and
    /// codebase pairs; nothing else in this class reads them.
    /// </summary>
    public string _clsid;
    public string _codebase;

    protected void Page_Load(object sender, EventArgs e)
    {
        // The server-wide flag alone decides which pair is used; request parameters have no effect
        // on it.
        if (ServerConstants.isaddnop)
        {
            _clsid = "clsid:6F3FA5E9-B735-46B5-81F9-FA97AEC95AFA";
            _codebase = "ocx/Cellunicode/CellWeb5.CAB#version=5,3,9,15";
        }
        else
        {
            _clsid = "clsid:3F166327-8030-4881-8BD2-EA25350E574A";
            _codebase = "ocx/CellWeb5.CAB#version=5,3,9,15";
        }

        // Exposes this class's [AjaxMethod] members to client script under the "LeftDesign"
        // namespace, so the tree and toolbar callbacks below can be invoked.
        Utility.RegisterTypeForAjaxNonDefaultScript(typeof(LeftDesign));
        ResourceHelper.RegisterHeadResource(this.Page, "Common", "Voucher");
        string action = Request.Params["action"];
        string templateId = Request.Params["templateid"];
        string action2 = Request.Params["action2"];
        string templateId2 = Request.Params["templateid2"];
        string sys = string.Empty;
        sys = Request.Params["sys"];
        // The value is JavaScript-string-encoded so that a quote or backslash in the query value
        // cannot end the literal early.
        Response.Write("<script language='javascript'>var issys='" + HttpUtility.JavaScriptStringEncode(sys) + "';</script>");
        InitImageToolbar();

        //传入单据名称
        string vouchername = Request.QueryString["vouchername"];
        ClientScript.RegisterClientScriptBlock(GetType(), "__voucherName", "var _voucherName='" + HttpUtility.JavaScriptStringEncode(vouchername) + "';", true);

        
        //获取单据大类名称
        UFTable dirs;
        // An empty or missing name lists every directory instead of filtering by voucher name.
        if (vouchername != null && vouchername != "")
        {
            dirs = printService.GetDirs(Server.UrlDecode(vouchername));
        }
        else
        {
            dirs = printService.GetDirs();
        }

        // When the named lookup returns no rows, this retries with no filter so that row 0 can
        // still be read below.
        if (dirs.Count == 0)
        {
            dirs = printService.GetDirs();
        }

        PrintDirDTO dirDTO = (PrintDirDTO)dirs.getDTO(new PrintDirDTO(), 0, 2);
        string voucherTitle = dirDTO.Title;
        ClientScript.RegisterClientScriptBlock(GetType(), "__voucherTitle", "var _voucherTitle='" + HttpUtility.JavaScriptStringEncode(voucherTitle) + "';", true);

        //判断的报表还是打印类型
        int reportType = PrintDirType;
        // reportType is always 0 or 1 (see PrintDirType), so no encoding is needed here.
        ClientScript.RegisterClientScriptBlock(GetType(), "__reportType", "var _reportType='" + reportType.ToString() + "';", true);

        //设置默认模板
        if ("setDefault".Equals(action2, StringComparison.CurrentCultureIgnoreCase))
        {
            printService.SetDefaultTemplateChangeSys(templateId2);
        }
        //删除模板
        if ("delete".Equals(action, StringComparison.CurrentCultureIgnoreCase))
        {
            DeleteTemplate(templateId,vouchername);
            if (Request.QueryString["newSysTemplateId"]!=null)
            {
                SetDefaultTemplate(Request.QueryString["newSysTemplateId"].ToString());
            }
            //判断是否修改默认模版
            if (templateId2 != null && templateId2 + string.Empty != string.Empty)
            {
                printService.SetDefaultTemplateChangeSys(templateId2);
            }
            
        }
        //设置默认
        else if ("setDefault".Equals(action, StringComparison.CurrentCultureIgnoreCase))
        {
            SetDefaultTemplate(templateId);
        }
        //另存为模板
        else if ("saveAs".Equals(action, StringComparison.CurrentCultureIgnoreCase))
        {

        }
        else if ("importcll".Equals(action, StringComparison.CurrentCultureIgnoreCase))
        { 
        //导入模板
        SetDefaultTemplate(templateId);
        }
        string selectedtemplateid = Request.QueryString["selectedtemplateid"];
    }
    
    private void InitImageToolbar()
    {
        // Clicks are dispatched to the client function LeftDesignToolbarClick, and the toolbar is
        // drawn into the element with id imageToolbarContainer.
        Ufida.T.BAP.Web.ClientComponent.ImageToolbar toolbar = new Ufida.T.BAP.Web.ClientComponent.ImageToolbar(new PageClientComponentContainer(this.Page));
        toolbar.ClickEvent = "LeftDesignToolbarClick";
        toolbar.ImageUrl = "img/tree-toolbar.png";
        toolbar.RenderTo = "imageToolbarContainer";

        ImageToolbarItem setDef = new ImageToolbarItem(GetGlobalResourceObject("Voucher", "ClientTip_Voucher_PrintLeftsetDef").ToString(), "rtSetDefault",true);
        ImageToolbarItem rename = new ImageToolbarItem(GetGlobalResourceObject("Common", "CommonRename").ToString(), "rtRename", true);
        ImageToolbarItem delete = new ImageToolbarItem(GetGlobalResourceObject("Common", "CommonDelete").ToString(), "rtDelete", true);
        ImageToolbarItem input = new ImageToolbarItem("导入模板", "rtInput", true);
        ImageToolbarItem output = new ImageToolbarItem("导出模板", "rtOutput", true);
        ImageToolbarItem select = new ImageToolbarItem("选择模版", "rtSelect", true);
        ImageToolbarItem pOptS = new ImageToolbarItem("打印选项设置", "rtPrintOptionSetup", false);
        ImageToolbarItem os = new ImageToolbarItem("导出SQL脚本", "rtOutputTemSql", false);

        // In system setup, import and select are hidden, SQL export is shown, and print options
        // appear only for the report type. Outside system setup every item keeps the visibility
        // given by its constructor.
        if (IsSystemSetup)
        {
            input.Visible = false;
            select.Visible = false;
            os.Visible = true;
            if (PrintDirType == 1)
            {
                pOptS.Visible = true;
            }
            else
            {
                pOptS.Visible = false;
            }
        }

        // Items are added in a fixed order, which is the order they appear on the toolbar.
        toolbar.Items.Add(setDef);
        toolbar.Items.Add(rename);
        toolbar.Items.Add(delete);
        toolbar.Items.Add(input);
        toolbar.Items.Add(output);
        toolbar.Items.Add(select);
        toolbar.Items.Add(pOptS);
        toolbar.Items.Add(os);
        toolbar.Render();
    }
        
    /// <summary>
    /// 当前页面属性类型
    /// 0-打印类型，1-报表类型
    /// </summary>
    private int PrintDirType
    {
        get
        {
            // Only "report" or "1" give 1; any other value, including a missing type, gives 0.
            if (Request.QueryString["type"] == "report" || Request.QueryString["type"] == "1")
                return 1;
            return 0;
        }
    }

    /// <summary>
    /// 是否系统方案设置
    /// </summary>
    private bool IsSystemSetup
    {
        get
        {
            // Only the exact string "1" counts; a missing sys parameter is false.
            return Request.QueryString["sys"] == "1";
        }
    }

    [AjaxMethod]
    public List<TreeNodeInfo> LoadTreeNodes(string voucherName, string actionPara, string issys)
    {
        UFTable dirs = null;
        string vname = voucherName;
        if (vname == null || vname + string.Empty == string.Empty)
        {
            dirs = printService.GetDirs();
        }
        else
        {
            dirs = printService.GetDirs(Server.UrlDecode(vname));
        }

        List<TreeNodeInfo> list = new List<TreeNodeInfo>();
        if (dirs != null)
        {
            // Each directory is processed in two passes: the first may change the server-side
            // default, and the second reads the list again to build nodes.
            for (int i = 0; i < dirs.Count; i++)
            {
                PrintDirDTO dirDTO = (PrintDirDTO)dirs.getDTO(new PrintDirDTO(), i, 2);
                IList<PrintTemplateDTO> tempSelectAnother = this.printService.GetSelectTemplateList(dirDTO.Name);
                foreach (PrintTemplateDTO temp in tempSelectAnother)
                {
                    // Only on a "saveas" call when exactly one selected user template exists, the
                    // first non-backup template is made the default on the server and the pass
                    // stops. Backup templates met before it are only marked non-default in memory.
                    if (IsExistedUserTemplate(vname) == 1 && actionPara + string.Empty != string.Empty && actionPara.ToString().ToLower() == "saveas")
                    {
                        if (!temp.IsBackup)
                        {
                            printService.SetDefaultTemplateChangeSys(temp.ID.ToString());
                            temp.IsDefault = true;
                            break;
                        }
                        else
                            temp.IsDefault = false;
                    }
                }
                // cnt counts default user templates already met in this directory. Example:
                // [default user A, default backup B] gives A "default_usernode" (cnt becomes 1),
                // then B "backupnode"; with B first, B gives "default_backupnode".
                int cnt = 0;
                // The list is fetched again, so node flags come from this second result rather
                // than from the objects changed in the first pass.
                foreach (PrintTemplateDTO template in this.printService.GetSelectTemplateList(dirDTO.Name))
                {
                    if (template.IsSelect)
                    {
                        TreeNodeInfo node = new TreeNodeInfo();
                        if (template.IsDefault)
                        {
                            node.Attributes["Category"] = "defaultnode";
                            node.ImageUrl = "img/tvDefault.gif";

                            if (template.IsBackup)
                            {
                                if (cnt > 0)
                                {
                                    node.Attributes["Category"] = "backupnode";
                                    node.ImageUrl = "img/tvSys.gif";
                                }
                                else
                                {
                                    node.Attributes["Category"] = "default_backupnode";
                                    node.ImageUrl = "img/tvSysDefault.gif";
                                    string defBackupId = template.ID.ToString();
                                }
                            }
                            else
                            {
                                node.Attributes["Category"] = "default_usernode";
                                node.ImageUrl = "img/tvUserDefault.gif";
                                string defNodeId = template.ID.ToString();
                                cnt = cnt + 1;
                            } 
                        }
                        else if (template.IsBackup)
                        {
                            node.Attributes["Category"] = "backupnode";
                            node.ImageUrl = "img/tvSys.gif";
                        }
                        else
                        {
                            node.Attributes["Category"] = "node";
                            node.ImageUrl = "img/tvUser.gif";
                        }
                        node.Text = template.Title;
                        node.Value = template.ID.ToString();
                        node.IsLeaf = true;
                        // DataItem carries the template's Ts value to the client along with the
                        // node.
                        node.Attributes["DataItem"] = template.Ts;

                        // When issys is "1", only backup templates are listed; otherwise every
                        // selected template is listed.
                        if (issys == "1")
                        {
                            if (template.IsBackup)
                            {
                                list.Add(node);
                            }
                        }
                        else
                            list.Add(node);
                    }
                }
            }


        }
        return list;
    }

    //返回用户模版的数目
    protected int IsExistedUserTemplate(string voucherName)
    {
        int cnt = 0;
        IList<PrintTemplateDTO> templateSelect =
            this.printService.GetSelectTemplateList(voucherName);
        foreach (PrintTemplateDTO template in templateSelect)
        {
            if (template.IsSelect)
            {
                if (!template.IsBackup)
                {
                    cnt++; //判断是否有用户选择模板
                }
            }
        }
        return cnt;
    }

    /// <summary>
    /// 删除指定模板
    /// </summary>
    /// <param name="id">模板id</param>
    private void DeleteTemplate(string id,string vchName)
    {
        try
        {
            printService.DeleteTemplate(id, vchName);
        }
        catch (Exception)
        {
            //对于不合法的单据类型，不作任何处理
        }
    }

    /// <summary>
    /// 设置默认模板
    /// </summary>
    /// <param name="id">模板id</param>
    private void SetDefaultTemplate(string id)
    {
        // Errors are swallowed for the same reason as in DeleteTemplate.
        try
        {
            printService.SetDefaultTemplateChangeSys(id);
        }
        catch (Exception)
        {
            //对于不合法的单据类型，不作任何处理
        }        
    }

    /// <summary>
    /// 导出模板
    /// </summary>
    /// <param name="templateId"></param>
    [AjaxMethod()]
    public string ExportTemplate(string templateId)
    {
        string AbsUrl = "";
        if (templateId != null && templateId != string.Empty)
        {
            string DownLoadAspxUrl = "/commonpage/printservices/CellDownLoad.aspx?templateid=" + templateId;
            AbsUrl = "window.open(top.location.href.split('/').slice(0,4).join('/') + '" + DownLoadAspxUrl + "');";
        }
        return AbsUrl;

    }

    [AjaxMethod()]
    public void setSysDefaultTemplate(string templateId)
    {
        // Calls SetDefaultTemplate, whereas Page_Load and LoadTreeNodes use
        // SetDefaultTemplateChangeSys.
        printService.SetDefaultTemplate(templateId);
    }

    [AjaxMethod()]
    public bool notExistTemplateTitle(string voucherName,string title)
    {
        // Passes the service's answer through unchanged.
        bool flag = printService.HasTheTemplateByTitle(voucherName, title);
        return flag;
    }

    [AjaxMethod()]
    public bool renameNodeTemplateTitle(string nodeId, string newText)
    {

        bool flag = true;
        try
        {
            // Single quotes in the new title are doubled before it is passed on. Any exception,
            // including a null newText, returns false instead of propagating.
            printService.UpdateTemplateTitle(nodeId,newText.Replace("'","''"));
        }
        catch (Exception)
        {
            flag = false;
        }

        return flag;
    }

    [AjaxMethod()]
    public  string DeleteTemplateBefore(string templateId,string vouchername)
    {
        string tips = "";
        // The dictionary is shared with the event handler, which can overwrite AllowDelete; its
        // initial value is false.
        Dictionary<string, object> data = new Dictionary<string, object>();
        bool allowDelete = false;
        data.Add("PrintTemplateID", templateId);
        data.Add("AllowDelete",allowDelete);

        AppEventArgs en = new AppEventArgs(data);

        // The handler is looked up under a key ending in the voucher name, so each voucher type
        // can register its own check.
        AppManager.Web["Ufida.T.EAP.Print.DeletePrintTemplate/" + vouchername].Invoke(this, en);
        
        // When the handler leaves AllowDelete as true, the fixed warning text is returned;
        // otherwise the result is an empty string.
        if (bool.Parse(data["AllowDelete"].ToString()))
        {
            tips = "消息发送使用该打印模板，不允许删除！";
        }
        return tips;
    }

    [AjaxMethod()]
    public void writeOptLog(string optName, string Description,string vouchername)
    {
        // Menu code and module name are both resolved from the voucher name, and the entry is
        // always written with status Success.
        string menuCode = printService.GetMenuCodeByVoucherName(vouchername);
        string moduelName = printService.GetModuleNameByVoucherName(vouchername);
        oprtLog.AddLog(BringType.ProcessData, moduelName, menuCode, optName, Status.Success, "", Description);
     }

}
