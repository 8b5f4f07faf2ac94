/*
 * Builds the print template designer page: on load it writes the scripts that set up a grid cell
 * control, a drop-down menu and an image toolbar, then uses the request to decide which template
 * to open or which wizard result to build. Page_Load picks the template through the print service.
 * For the two wizard actions it reads a PrintWizzardSetting from session and builds a Cell layout
 * with GetCellByStepOne or GetCellByStepTwo, whose script PrintHelper writes into the response.
 * The AjaxPro methods serve browser callbacks: they look up voucher info, change field design
 * settings, log operations, and store client-chosen options in session or in an application-wide
 * list of broken templates. The query value type decides in both menus whether some detail and
 * special-sum entries are hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Print.Controller;
using Ufida.T.EAP.Print.DTO;
using Ufida.T.EAP.Print.Interface;
using Ufida.T.BAP.Web;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.ClientComponent;
using Ufida.T.EAP.AppStore.Interface;
using Ufida.T.EAP.CommonInterface;
using Ufida.T.EAP.CommonDTO;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.LANVAVIA.Base.UserProfile;
using Ufida.T.EAP.Utils;
using Ufida.T.SM.CommonInterface;
using AjaxPro;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.LANVAVIA;
using System.Web;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Voucher.Interface;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Domains;

public partial class PrintDesign : System.Web.UI.Page
{
    /// <summary>
    /// Each service is resolved once per page instance, when the field initializers run; an 'as'
    /// cast leaves the field null if the factory returns an object of another type.
    /// </summary>
    private Ufida.T.EAP.AppStore.Interface.ISecurity security = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.AppStore.Interface.ISecurity)) as Ufida.T.EAP.AppStore.Interface.ISecurity;
    private IPrintService printService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IPrintService)) as IPrintService;
    private Ufida.T.EAP.Interface.IVoucherService vouService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IVoucherService)) as Ufida.T.EAP.Interface.IVoucherService;
    private Ufida.T.EAP.Report.Interface.IReportPrint reportService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.Report.Interface.IReportPrint)) as Ufida.T.EAP.Report.Interface.IReportPrint;
    /// <summary>
    /// Unlike the fields above, this uses a direct cast, so a service of the wrong type throws
    /// during page construction instead of leaving null.
    /// </summary>
    private IOperationLogService oprtLog = (IOperationLogService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IOperationLogService));
    /// <summary>
    /// Both are set at the start of Page_Load, choosing one of two control class ids and cab paths
    /// by ServerConstants.isaddnop.
    /// </summary>
    public string _clsid,_codebase;
    /// <summary>
    /// Filled by Page_Load from the templateid or vouchername request value; FillHideRow reads it
    /// through VoucherName.
    /// </summary>
    private string voucherName="";
    /// <summary>
    /// Renders the image toolbar: each entry pairs a client action key with a tooltip read from the
    /// Voucher global resource, and the toolbar calls PrintImageToolbarClick on the client when
    /// clicked.
    /// </summary>
    private void setMenuTips() {
        ImageToolbar tb = new ImageToolbar(new PageClientComponentContainer(this));
        tb.ClickEvent = "PrintImageToolbarClick";
        tb.ImageUrl = "img/toolbar.png";
        tb.RenderTo = "imageToolbarContainer";

        // Keys are the action values the client click handler receives; values are resource keys,
        // resolved one by one in the loop below.
        Dictionary<string, string> list = new Dictionary<string, string>();
        list.Add("add","ClientTip_Voucher_MenuAdd");
        list.Add("save","ClientTip_Voucher_MenuSave");
        list.Add("saveAs","ClientTip_Voucher_MenuSaveAs");
        list.Add("printPreview","ClientTip_Voucher_MenuPrintView");
        list.Add("pageSetting", "ClientTip_Voucher_MenuSetup");
        list.Add("undo", "ClientTip_Voucher_MenuUndo");
        list.Add("redo", "ClientTip_Voucher_MenuRedo");
        list.Add("cellFormat", "ClientTip_Voucher_MenuCellFormat");
        list.Add("font", "ClientTip_Voucher_MenuFont");
        list.Add("bold", "ClientTip_Voucher_MenuBold");
        list.Add("italic", "ClientTip_Voucher_MenuIte");
        list.Add("leftAlign", "ClientTip_Voucher_MenuLeft");
        list.Add("centerAlign", "ClientTip_Voucher_MenuCenter");
        list.Add("rightAlign", "ClientTip_Voucher_MenuRight");
        list.Add("insertRow", "ClientTip_Voucher_MenuAddRow");
        list.Add("delRow", "ClientTip_Voucher_MenuDelRow");
        list.Add("insertCol", "ClientTip_Voucher_MenuAddCol");
        list.Add("delCol", "ClientTip_Voucher_MenuDelCol");
        list.Add("mergeCell", "ClientTip_Voucher_MenuMergin");
        list.Add("splitCell", "ClientTip_Voucher_MenuUnMergin");
        list.Add("mergeField", "ClientTip_Voucher_MenuMergeField");
        list.Add("cancelMergeField", "ClientTip_Voucher_MenuCancelMergeField");
        list.Add("addDetail", "ClientTip_Voucher_MenuAddDetail");
        list.Add("delDetail", "ClientTip_Voucher_MenuDelDetail");
        list.Add("insertImg", "ClientTip_Voucher_MenuAddIMG");
        list.Add("setSumCol", "ClientTip_Voucher_MenuSetSumCol");
        list.Add("setSpecSum", "ClientTip_Voucher_MenuSetSpecSum");
        list.Add("cancelSpecSum", "ClientTip_Voucher_MenuCancelSpecSum");
        list.Add("gridLine", "ClientTip_Voucher_MenuGridLine");
        list.Add("templatePrint", "ClientTip_Voucher_MenuTaoDa");
        list.Add("backgroundImg", "ClientTip_Voucher_MenuBackgroundImg");
        list.Add("detailSetting", "ClientTip_Voucher_MenuDetailSetting");
        list.Add("attachment", "ClientTip_Voucher_MenuAttachment");
        

       // Only these keys get EnableSelect set; all other buttons are added without it.
       string[] enableList = new string[]{"bold","italic","leftAlign","rightAlign","centerAlign","gridLine","templatePrint"};
        var enableListHs=new List<string>(enableList);
        foreach (KeyValuePair<string, string> each in list)
        {
            string tip = GetGlobalResourceObject("Voucher", each.Value).ToString();
            ImageToolbarItem item = new ImageToolbarItem(tip, each.Key, true);
            if (enableListHs.Contains(each.Key)) item.EnableSelect = true;
            tb.Items.Add(item);
        }

        // In report mode (type=report or type=1) four detail and special-sum buttons are still
        // built but made invisible, so item order and keys stay the same in both modes.
        if (PrintDirType == 1)
        {
            List<string> ToolBarList = new List<string>();
            ToolBarList.Add("setSpecSum");
            ToolBarList.Add("cancelSpecSum");
            ToolBarList.Add("detailSetting");
            ToolBarList.Add("attachment");
           foreach (ImageToolbarItem item in tb.Items)
            {
                if (ToolBarList.Contains(item.Value)) item.Visible = false;
            }
        }

        // Render must come after all Items changes, including the visibility pass above, or the
        // hidden state would not reach the page.
        tb.Render();
    }

    /// <summary>
    /// Returns 1 only when the query value type is exactly "report" or "1", and 0 otherwise,
    /// including when it is missing; PrintDirType applies the same test.
    /// </summary>
    private int GetPrintType()
    {
        if (Request.QueryString["type"] == "report" || Request.QueryString["type"] == "1")
        {
            return 1;
        }
        else
            return 0;
    }

    /// <summary>
    /// Builds the menu bar as a two-level tree: five top-level headings created with HasEvent
    /// false, each holding sub-entries created with HasEvent true. The tree is serialized to a
    /// script that is registered to run at page startup.
    /// </summary>
    private void InitMenu()
    {

        CustomItemUiFunction toolbarUiFunction = new CustomItemUiFunction();
        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo fileItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        fileItem.Enable = true;
        fileItem.HasEvent = false;
        fileItem.Id = "file";
        // Display texts for menus are fixed strings here, while the image toolbar takes its
        // tooltips from resources.
        fileItem.Text = "文件";
        fileItem.Visible = true;

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo editItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        editItem.Enable = true;
        editItem.HasEvent = false;
        editItem.Id = "edit";
        editItem.Text = "编辑";
        editItem.Visible = true;

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo formatItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        formatItem.Enable = true;
        formatItem.HasEvent = false;
        formatItem.Id = "format";
        formatItem.Text = "格式";
        formatItem.Visible = true;

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo detailItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        detailItem.Enable = true;
        detailItem.HasEvent = false;
        detailItem.Id = "detailSetting";
        detailItem.Text = "明细设置";
        detailItem.Visible = true;

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo specItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        specItem.Enable = true;
        specItem.HasEvent = false;
        specItem.Id = "specSetting";
        specItem.Text = "特定设置";
        specItem.Visible = true;

        toolbarUiFunction.AddItem(fileItem);
        toolbarUiFunction.AddItem(editItem);
        toolbarUiFunction.AddItem(formatItem);
        toolbarUiFunction.AddItem(detailItem);
        toolbarUiFunction.AddItem(specItem);

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo addItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        addItem.Enable = true;
        addItem.HasEvent = true;
        addItem.Id = "add";
        addItem.Text = "新增...";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo saveItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        saveItem.Enable = true;
        saveItem.HasEvent = true;
        saveItem.Id = "save";
        saveItem.Text = "保存";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo saveAsItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        saveAsItem.Enable = true;
        saveAsItem.HasEvent = true;
        saveAsItem.Id = "saveAs";
        saveAsItem.Text = "另存为...";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo printPreviewItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        printPreviewItem.Enable = true;
        printPreviewItem.HasEvent = true;
        printPreviewItem.Id = "printPreview";
        printPreviewItem.Text = "打印预览";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo pageSettingItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        pageSettingItem.Enable = true;
        pageSettingItem.HasEvent = true;
        pageSettingItem.Id = "pageSetting";
        pageSettingItem.Text = "页面设置...";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo backgroundImageItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        backgroundImageItem.Enable = true;
        backgroundImageItem.HasEvent = true;
        backgroundImageItem.Id = "backgroundImage";
        backgroundImageItem.Text = "背景图片...";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo exitItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        exitItem.Enable = true;
        exitItem.HasEvent = true;
        exitItem.Id = "exit";
        exitItem.Text = "退出";

        // Each heading's Items list is created just before its children are added; the loop then
        // sets Visible on all of them, which matters for the file entries since they were built
        // without it.
        fileItem.Items = new List<Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo>();
        fileItem.Items.Add(addItem);
        fileItem.Items.Add(saveItem);
        fileItem.Items.Add(saveAsItem);
        fileItem.Items.Add(printPreviewItem);
        fileItem.Items.Add(pageSettingItem);
        fileItem.Items.Add(backgroundImageItem);
        fileItem.Items.Add(exitItem);
        foreach (Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo item in fileItem.Items)
        {
            item.Visible = true;
        }

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo undoItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        undoItem.Enable = true;
        undoItem.HasEvent = true;
        undoItem.Id = "undo";
        undoItem.Text = "撤销";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo redoItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        redoItem.Enable = true;
        redoItem.HasEvent = true;
        redoItem.Id = "redo";
        redoItem.Text = "重做";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo insertRowItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        insertRowItem.Enable = true;
        insertRowItem.HasEvent = true;
        insertRowItem.Id = "insertRow";
        insertRowItem.Text = "插行";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo delRowItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        delRowItem.Enable = true;
        delRowItem.HasEvent = true;
        delRowItem.Id = "delRow";
        delRowItem.Text = "删行";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo insertColItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        insertColItem.Enable = true;
        insertColItem.HasEvent = true;
        insertColItem.Id = "insertCol";
        insertColItem.Text = "插列";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo delColItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        delColItem.Enable = true;
        delColItem.HasEvent = true;
        delColItem.Id = "delCol";
        delColItem.Text = "删列";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo mergeCellItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        mergeCellItem.Enable = true;
        mergeCellItem.HasEvent = true;
        mergeCellItem.Id = "mergeCell";
        mergeCellItem.Text = "合并单元格";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo splitCellItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        splitCellItem.Enable = true;
        splitCellItem.HasEvent = true;
        splitCellItem.Id = "splitCell";
        splitCellItem.Text = "拆分单元格";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo setCellStyle = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        setCellStyle.Enable = true;
        setCellStyle.HasEvent = true;
        setCellStyle.Id = "setCellStyle";
        setCellStyle.Text = "设置单元格样式...";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo displayGridLine = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        displayGridLine.Enable = true;
        displayGridLine.HasEvent = true;
        displayGridLine.Id = "gridLine";
        displayGridLine.Text = "显示隐藏网格线";

        // Menu ids do not always match the image toolbar keys for the same action, e.g. template
        // here against templatePrint in setMenuTips, so the two client handlers see different
        // values.
        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo setPrintTemplate = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        setPrintTemplate.Enable = true;
        setPrintTemplate.HasEvent = true;
        setPrintTemplate.Id = "template";
        setPrintTemplate.Text = "套打模板";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo insertImgItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        insertImgItem.Enable = true;
        insertImgItem.HasEvent = true;
        insertImgItem.Id = "insertImg";
        insertImgItem.Text = "插入图片";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo SetRowHeightPrt = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        SetRowHeightPrt.Enable = true;
        SetRowHeightPrt.HasEvent = true;
        SetRowHeightPrt.Id = "SetRowHeight";
        SetRowHeightPrt.Text = "设置行高自适应";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo CancelRowHeightPrt = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        CancelRowHeightPrt.Enable = true;
        CancelRowHeightPrt.HasEvent = true;
        CancelRowHeightPrt.Id = "CancelRowHeight";
        CancelRowHeightPrt.Text = "取消行高自适应";
        
        editItem.Items = new List<Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo>();
        editItem.Items.Add(undoItem);
        editItem.Items.Add(redoItem);
        editItem.Items.Add(insertRowItem);
        editItem.Items.Add(delRowItem);
        editItem.Items.Add(insertColItem);
        editItem.Items.Add(delColItem);

        foreach (Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo item in editItem.Items)
        {
            item.Visible = true;
        }

        formatItem.Items = new List<Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo>();
        formatItem.Items.Add(mergeCellItem);
        formatItem.Items.Add(splitCellItem);
        formatItem.Items.Add(setCellStyle);
        formatItem.Items.Add(displayGridLine);
        formatItem.Items.Add(setPrintTemplate);
        formatItem.Items.Add(insertImgItem);
        formatItem.Items.Add(SetRowHeightPrt);
        formatItem.Items.Add(CancelRowHeightPrt);

        foreach (Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo item in formatItem.Items)
        {
            item.Visible = true;
        }
        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo AddDetailItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        AddDetailItem.Enable = true;
        AddDetailItem.HasEvent = true;
        AddDetailItem.Id = "AddDetail";
        AddDetailItem.Text = "加明细";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo DeleteDetailItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        DeleteDetailItem.Enable = true;
        DeleteDetailItem.HasEvent = true;
        DeleteDetailItem.Id = "DeleteDetail";
        DeleteDetailItem.Text = "删明细";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo realDetailSettingItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        realDetailSettingItem.Enable = true;
        realDetailSettingItem.HasEvent = true;
        realDetailSettingItem.Id = "realDetailSetting";
        realDetailSettingItem.Text = "明细设置...";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo setSumItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        setSumItem.Enable = true;
        setSumItem.HasEvent = true;
        setSumItem.Id = "setSum";
        setSumItem.Text = "设置合计";

        detailItem.Items = new List<Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo>();
        detailItem.Items.Add(AddDetailItem);
        detailItem.Items.Add(DeleteDetailItem);
        detailItem.Items.Add(realDetailSettingItem);
        detailItem.Items.Add(setSumItem);
        foreach (Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo item in detailItem.Items)
        {
            item.Visible = true;
        }

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo mergeFieldItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        mergeFieldItem.Enable = true;
        mergeFieldItem.HasEvent = true;
        mergeFieldItem.Id = "mergeField";
        mergeFieldItem.Text = "字段合并打印...";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo cancelmergeFieldItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        cancelmergeFieldItem.Enable = true;
        cancelmergeFieldItem.HasEvent = true;
        cancelmergeFieldItem.Id = "cancelMergeField";
        cancelmergeFieldItem.Text = "取消合并字段";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo setSpecSumItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        setSpecSumItem.Enable = true;
        setSpecSumItem.HasEvent = true;
        setSpecSumItem.Id = "setSpecSum";
        setSpecSumItem.Text = "特定合计设置...";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo cancelSpecSumItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        cancelSpecSumItem.Enable = true;
        cancelSpecSumItem.HasEvent = true;
        cancelSpecSumItem.Id = "cancelSpecSum";
        cancelSpecSumItem.Text = "取消特定合计";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo printMultiVouPrtItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        printMultiVouPrtItem.Enable = true;
        printMultiVouPrtItem.HasEvent = true;
        printMultiVouPrtItem.Id = "MultiVouPrt";
        printMultiVouPrtItem.Text = "多单连续打印设置";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo cancelprintMultiVouPrtItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        cancelprintMultiVouPrtItem.Enable = true;
        cancelprintMultiVouPrtItem.HasEvent = true;
        cancelprintMultiVouPrtItem.Id = "CancelMultiVouPrt";
        cancelprintMultiVouPrtItem.Text = "取消多单连续打印";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo OverStopPrtitem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        OverStopPrtitem.Enable = true;
        OverStopPrtitem.HasEvent = true;
        OverStopPrtitem.Id = "OverStop";
        OverStopPrtitem.Text = "即打即停";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo CanceOverStoptemPrtitem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        CanceOverStoptemPrtitem.Enable = true;
        CanceOverStoptemPrtitem.HasEvent = true;
        CanceOverStoptemPrtitem.Id = "CancelOverStop";
        CanceOverStoptemPrtitem.Text = "取消即打即停";

        Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo attachmentItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
        attachmentItem.Enable = true;
        attachmentItem.HasEvent = true;
        attachmentItem.Id = "attachment";
        attachmentItem.Text = "表体附单据数设置...";

        specItem.Items = new List<Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo>();
        specItem.Items.Add(mergeFieldItem);
        specItem.Items.Add(cancelmergeFieldItem);
        specItem.Items.Add(setSpecSumItem);
        specItem.Items.Add(cancelSpecSumItem);
        specItem.Items.Add(printMultiVouPrtItem);
        specItem.Items.Add(cancelprintMultiVouPrtItem);
        specItem.Items.Add(OverStopPrtitem);
        specItem.Items.Add(CanceOverStoptemPrtitem);
        specItem.Items.Add(attachmentItem);


        foreach (Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo item in specItem.Items)
        {
            item.Visible = true;
        }

        // Mirrors the report-mode hiding in setMenuTips, but under the menu ids, so
        // realDetailSetting stands in for the toolbar's detailSetting.
        if (Request.QueryString["type"] != null && GetPrintType() == 1)
        {
            realDetailSettingItem.Visible = false;
            setSpecSumItem.Visible = false; 
            cancelSpecSumItem.Visible = false;
            attachmentItem.Visible = false;

        }

        // GetScript must run after every Visible change, since the returned text is inserted into
        // the Create call as its third argument.
        string scriptStr = toolbarUiFunction.GetScript();
        {
            string initStr = "$T.Bap.UI.Toolbar.Create('toolbarContainer','PrintMenuClicked',{0});";
            initStr = string.Format(initStr, scriptStr);
            // The key __toolbar registers the script once per page type; a second registration
            // under the same key would be ignored.
            this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "__toolbar", initStr, true);

        }

    } 
    /// <summary>
    /// 单据名称
    /// </summary>
    public string VoucherName {
        get { return voucherName; }
        set { voucherName = value; }
    }

    /// <summary>
    /// Runs the whole page setup in order: control ids, no-cache headers, styles, menus, resources
    /// and Ajax types, then template resolution and the action branch. A template id has priority
    /// over a voucher name. The wizard actions return early and leave session intact, and only the
    /// no-action path clears it.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e) {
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
        // ClearCache sets headers on the response, so it runs before anything is written with
        // Response.Write.
        ClearCache();
        Ufida.T.EAP.BasePage page = new Ufida.T.EAP.BasePage();
        page.RegCtlCss(this);
        InitMenu();
        setMenuTips();
        ResourceHelper.RegisterHeadResource(this.Page, "Common", "Voucher");
        // Registers the page and VoucherInfo with AjaxPro so the browser can call the AjaxMethod
        // members below and get VoucherInfo results back.
        AjaxPro.Utility.RegisterTypeForAjaxNonDefaultScript(typeof(PrintDesign));
        AjaxPro.Utility.RegisterTypeForAjaxNonDefaultScript(typeof(VoucherInfo));
        // The root path comes from resolving ~, e.g. "/app/" for an application mounted at /app.
        Response.Write(" <script>RootPath='" + this.Page.ResolveUrl("~") + "';</script>");
        string templateid = Request.Params["templateid"];
        PrintTemplateDTO ptDto=null;
        string action = Request["action"];

        string vouchername = Request["vouchername"];
        // A non-empty templateid wins: the voucher name is looked up from the template, overriding
        // any vouchername in the request, and the template type is sent to the client.
        if ((templateid??"")!="")
        {
            vouchername = printService.GetVoucherNameByTemplateID(templateid);
            voucherName = vouchername; 
            ptDto=printService.GetPrintTemplateInfoByID(templateid);
            // The voucher name is escaped for a JavaScript string before it is placed between
            // quotes in the startup script.
            this.Page.ClientScript.RegisterStartupScript(typeof(string), "voucherName", "voucherName='" + HttpUtility.JavaScriptStringEncode(voucherName) + "'", true);
            Response.Write(" <script>_templatetype='" + ptDto.TemplateType.ToString() + "';</script>");
        }
        else if ((vouchername??"")!="")
        {
            try {
                 
                voucherName = vouchername;
                ptDto = printService.GetDefaultTemplateByName(voucherName);
                if (ptDto != null) {
                    templateid = ptDto.ID.ToString();
                }
                
            } catch (Exception e1) {
                throw e1;
            }
        }

        string ttype = Request.Params["ttype"];

        // With an action given, only the two wizard values produce output; any other value writes
        // nothing more and leaves session as it is.
        if(action!=null){
            if("onestepfinished".Equals(action,StringComparison.CurrentCultureIgnoreCase)){
			    // The wizard setting must already be in session; without it the method returns
			    // after the common setup, with no template script written.
			    PrintWizzardSetting pws = Session["PrintWizzardSetting"] as PrintWizzardSetting;
                if (pws != null)
                {
                    vouchername = pws.VoucherName;
                }
                if (pws == null)
                {
                    return;
                }
					Cell cell=GetCellByStepOne(pws);
			    // A Routing print type is passed as template type 0 and any other type as 1.
			    Response.Write(PrintHelper.getPrintInfoScript(templateid, vouchername,(pws.printType==Ufida.T.EAP.Print.Controller.PrintType.Routing)?0:1, ttype));
			    Response.Write(PrintHelper.getCellOperateScript(cell.ToString()));
			    return;
		    }else if("twostepfinished".Equals(action,StringComparison.CurrentCultureIgnoreCase)){
			    PrintWizzardSetting pws = Session["PrintWizzardSetting"] as PrintWizzardSetting;
			  
                if (pws != null) {
                    vouchername = pws.VoucherName;
                }
                if (pws == null)
                {
                    return;
                }
			    Cell cell=GetCellByStepTwo(pws);
			    Response.Write(PrintHelper.getPrintInfoScript(templateid, vouchername,(pws.printType==Ufida.T.EAP.Print.Controller.PrintType.Routing)?0:1, ttype));
			    Response.Write(PrintHelper.getCellOperateScript(cell.ToString()));
			    return;
            }
        }
        else
        {
		    // With no action, an existing template is opened by download, or an empty designer is
		    // started; either way the wizard session keys are cleared afterwards.
		    Cell cell=new Cell("cell");
		    int templateType=0;
		    if(templateid!=null && templateid!=String.Empty){
                PrintHelper.GetAppUrlPath("");
				string webpath = "/commonpage/printservices/CellDownLoad.aspx?templateid="+Server.UrlEncode(templateid);
				// ptDto is only null here when the template came from the vouchername path and
				// could not be found, or when templateid was given but no action-free lookup ran
				// yet, so it is fetched by id.
				if(ptDto==null){
					ptDto=printService.GetTemplateByID(templateid);
				}

                // IsDynTemplate becomes 1 only when the template title is exactly [IsDynTemplate];
                // IsBackup is written as a lowercase JavaScript boolean.
                Response.Write("<script type='text/javascript'>var IsBackup=" + ptDto.IsBackup.ToString().ToLower() + ";var IsDynTemplate='" + (ptDto.Title=="[IsDynTemplate]"?1:0) + "'</script>");

			    templateType=ptDto.TemplateType;
                cell.addScript(" OpenCellFile(cell, top.location.href.split('/').slice(0,4).join('/') + \"" + webpath + "\",false)");
                Response.Write(PrintHelper.getPrintInfoScript(templateid, vouchername, templateType, ttype));
			    Response.Write(PrintHelper.getCellOperateScript(cell.ToString()));
		    } else {
			    // Template type 0 and an empty cell script give the client a blank designer.
			    Response.Write(PrintHelper.getPrintInfoScript(templateid,vouchername, 0,ttype));
			    Response.Write(PrintHelper.getCellOperateScript(""));
		    }
            ClearSession();
        }
    }

    /// <summary>
    /// Removes the wizard's session keys so a later plain visit does not reuse an old wizard
    /// result.
    /// </summary>
    private void ClearSession()
    {
        Session["newTemplateid"] = null; 
        Session["PrintWizzardSetting"] = null;
    }

    /// <summary>
    /// Lays out a new template from the wizard's second step: a title row, head fields three per
    /// row, then one six-row block per detail region, and a closing saveAsDo call that saves the
    /// result under the wizard name.
    /// </summary>
    public Cell GetCellByStepTwo(PrintWizzardSetting pws)
    {
        Cell cell = new Cell("cell");
        int rightsHeadField = pws.selectHeadFields.Count;//表头右显示区数量
        // Width is at least 8 columns and grows to the largest detail field count, so every detail
        // field gets its own column; e.g. details with 5 and 10 fields give 10.
        int maxCol = 8;
        foreach (KeyValuePair<string, object> kvp in pws.detailNames)
        {
            IList<KeyValuePair<string, object>> list = pws.detailFieldsHs[kvp.Key];
            maxCol = Math.Max(maxCol, list.Count);
        }

        // Row budget, e.g. 7 head fields and 2 detail regions: 1 title + (7/3 = 2, plus 1 for the
        // remainder) 3 head rows + 12 detail rows + 2 = 18 rows.
        int totalRow = 1; //大标题
        totalRow += rightsHeadField / 3 + (rightsHeadField % 3 == 0 ? 0 : 1);
        totalRow += 6 * pws.detailNames.Count;
        totalRow += 2;
        cell.SetCols(maxCol, 0);
        cell.SetRows(totalRow, 0);

        // 生成打印标题
        int curRow = 1;
        // The title spans the full width in row 1 and gets the wizard's template title.
        cell.MergeCells(1, curRow, maxCol, 1);
        cell.SetCellString(1, curRow, 0, pws.templateTitle);
        cell.SetCellAlign(1, curRow, 0, 36);
        cell.SetRowHeight(0, 100, curRow, 0);
        cell.SetCellFontStyle(1, curRow, 0, 2);
        cell.SetCellFont(1, curRow, 0, 22);
        curRow++;

        // 生成右显示区
        {
            int rightCc = 0;
            foreach(KeyValuePair<string, object> kvp in pws.selectHeadFields)
            {
                // After three fields the layout moves to the next row; each field takes two
                // columns, label then value, so fields sit at columns 1, 3 and 5.
                if (rightCc > 2)
                {
                    curRow++;
                    rightCc = 0;
                }
                createCellHeadField(cell, kvp, rightCc * 2 + 1, curRow);
                rightCc++;
            }
            // Leaves one blank row after the last head row before the first detail region, e.g.
            // head rows 2 to 4 put the first region at row 6; with no head fields, rows 2 and 3
            // stay empty.
            curRow += 2;
        }

        // 生成明细区
        foreach (KeyValuePair<string, object> kvp in pws.detailNames)
        {
            IList<KeyValuePair<string, object>> detailFields = pws.detailFieldsHs[kvp.Key];
            createCellDetailRegion(cell, kvp.Value.ToString(), detailFields, curRow, maxCol);
            // Each region uses five rows (start marker, labels, values, a third grid row, end
            // marker), so the sixth row stays blank as a gap.
            curRow += 6;
        }
        
        // Names and titles are escaped for JavaScript strings because they are placed between
        // quotes in the generated call.
        cell.addScript("saveAsDo('" + HttpUtility.JavaScriptStringEncode(pws.name) + "','" + HttpUtility.JavaScriptStringEncode(pws.templateTitle) + "',false)");
        return cell;
    }

    /// <summary>
    /// Writes the field label at col and a $-wrapped placeholder for its value at col + 1, e.g. a
    /// value Code becomes $Code$.
    /// </summary>
    private void createCellHeadField(Cell cell, KeyValuePair<string, object> kvp, int col, int row)
    {
        cell.SetCellString(col, row, 0, kvp.Key);
        cell.SetCellString(col + 1, row, 0, "$" + kvp.Value.ToString() + "$");
    }

    /// <summary>
    /// Writes one detail region starting at row: a merged start marker row naming the region, a
    /// three-row gridded block whose first row holds labels and second row holds $-wrapped
    /// placeholders, then a merged end marker row at row + 4.
    /// </summary>
    private void createCellDetailRegion(Cell cell, string detailName, IList<KeyValuePair<string, object>> detailFields, int row, int totalCol)
    {
        cell.MergeCells(1, row, totalCol, row);
        cell.SetCellString(1, row, 0, "明细区开始 " + detailName);
        cell.SetCellInput(1, row, 0, 5);
        row++;
        // The grid covers columns 1 to totalCol and the three rows below the start marker, even if
        // fewer fields than columns are written.
        cell.DrawGridLine(1, row, totalCol, row + 2, 0, 2, -1);

        int curCol = 1;
        foreach (KeyValuePair<string, object> kvp in detailFields)
        {
            cell.SetCellString(curCol, row, 0, kvp.Key);
            cell.SetCellString(curCol, row + 1, 0, "$" + kvp.Value + "$");
            curCol++;
        }
        row+=3;

        cell.MergeCells(1, row, totalCol, row);
        cell.SetCellString(1, row, 0, "明细区结束 " + detailName);
        cell.SetCellInput(1, row, 0, 5);
    }

    /// <summary>
    /// True only when the query value sys is exactly "1", the same test GetCellByStepOne makes
    /// inline.
    /// </summary>
    private bool isSystemSetup
    {
        get {
            return Request.QueryString["sys"] == "1";
        }
    }

    /// <summary>
    /// Same rule as GetPrintType: 1 for type=report or type=1, otherwise 0; setMenuTips uses it to
    /// hide report-mode buttons.
    /// </summary>
    private int PrintDirType
    {
        get
        {
            if (Request.QueryString["type"] == "report" || Request.QueryString["type"] == "1")
            {
                return 1;
            }
            else
            return 0;
        }
    }
    /// <summary>
    /// Passes the voucher name to the voucher service and returns its VoucherInfo unchanged to the
    /// browser.
    /// </summary>
    [AjaxMethod]
    public VoucherInfo getVoucher(string voucherName) {
	    VoucherInfo vou = vouService.getVoucherInfo(voucherName);
	    return vou;
    }

    /// <summary>
    /// Changes a field's must-show design setting: code 0 removes the field's design entry, code 1
    /// stores true, and any other code stores false. Always returns 1.
    /// </summary>
    [AjaxMethod]
    public int setMustShow(string printDirName, string fieldName, int mustShowCode)
    {
        // Keeps only the text before the first colon, e.g. Amount:Sum becomes Amount; a name
        // without a colon is kept whole.
        if (fieldName.Split(':').Length > 0)
        {
            fieldName = fieldName.Split(':')[0].ToString();
        }

        if (mustShowCode == 0)
        {
            printService.DeleteDesignField(printDirName, fieldName);
        }
        else
        {
            printService.UpdateDesignField(printDirName, fieldName, mustShowCode==1);
        }
        return 1;
    }

    /// <summary>
    /// Adds one row right after the last laid-out row and hides it, so the voucher name can be
    /// stored in the sheet without being seen; totalcol is not used.
    /// </summary>
    private void SetHideRow(Cell cell,int totalcol,int totalrow)
    {
        //增加一个隐藏行，保存VoucherName在当前设计器中；
        int hideRow = totalrow+1;
        cell.InsertCleanRow(hideRow,2,0);
        //设置隐藏行属性
        cell.SetRowHidden(hideRow,hideRow);
    }

    /// <summary>
    /// Writes the voucher name as a small XML element into column 1 of the hidden row that
    /// SetHideRow added at totalrow + 1, so the two calls must use the same totalrow.
    /// </summary>
    private void FillHideRow(Cell cell,int totalrow) {
       
        // Takes VoucherName from the field filled in Page_Load from the request, not from the
        // wizard setting.
        string VouNameXml = "<VoucherInfo VoucherName='" + VoucherName + "'/>";
        cell.SetCellString(1, totalrow + 1, 0, VouNameXml);
        cell.SetCellInput(1, totalrow + 1, 0, 5);
    }

    /// <summary>
    /// Builds the script for the wizard's first step: unless the template is a quick template, it
    /// tries to download the voucher's backup template, and only if that does not return 1 sets up
    /// an 8 by 12 sheet with the hidden voucher-name row. Both cases end by calling saveAsDo with
    /// the voucher name and template title.
    /// </summary>
    public Cell GetCellByStepOne(PrintWizzardSetting pws)
    {
        Cell cell = new Cell("cell");

        bool isQuickTemplate = false;
        

        // A quick template is marked by the wizard code being exactly [IsDynTemplate]; it skips
        // the download and the sheet setup entirely.
        isQuickTemplate=pws.code=="[IsDynTemplate]";
        if(!isQuickTemplate){
            
            PrintHelper.GetAppUrlPath("");
            // The download address uses the application path and the URL-encoded voucher name with
            // isbackup=1.
            string downUrl = Request.ApplicationPath + "/commonpage/printservices/CellDownLoad.aspx?isbackup=1&vouchername=" + Server.UrlEncode(pws.VoucherName);
			cell.addScript("var status=OpenCellFile(cell,\"" + downUrl + "\",false)");
			// Opens a client-side block on the download status; the closing brace is added after
			// the hidden-row setup below.
			cell.addScript("if(status!=1){");
			    //先设置列和行的高宽，以方便设定隐藏行;
			    int totalcol = 8;
			    int totalrow = 12;
			    cell.SetCols(totalcol, 0);
			    cell.SetRows(totalrow, 0);
			    //设定隐藏行
			    SetHideRow(cell,totalcol,totalrow);
			    //为保存打印方案时做保存时使用，设置当前设计器VoucherName.
			    FillHideRow(cell,totalrow);
		    cell.addScript("}");
        }
        string title = pws.name;
        string templateTitle = pws.templateTitle;
        title = HttpUtility.JavaScriptStringEncode(title);
        templateTitle = HttpUtility.JavaScriptStringEncode(templateTitle);
        // Both branches below emit the same saveAsDo call with the escaped voucher name and
        // template title, whatever the sys value.
        string scriptVoucherName = HttpUtility.JavaScriptStringEncode(pws.VoucherName);
        if (Request.QueryString["sys"] != "1")
        {
            cell.addScript("saveAsDo('" + scriptVoucherName + "','" + templateTitle + "',false)");
        }
        else
        {
            cell.addScript("saveAsDo('" + scriptVoucherName + "','" + templateTitle + "',false)");
        }
        return cell;
    }

    /// <summary>
    /// Stores the client's template text in session under PrintTemplateXml; ReadWrite session
    /// access lets this AjaxPro call write session.
    /// </summary>
    [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public void setPrintTemplateXml(string printTemplateInfo) {
        Session["PrintTemplateXml"] = printTemplateInfo;
    }
    
    /// <summary>
    /// 记录损坏的打印模板，已记录过时返回true
    /// </summary>
    /// <param name="printTemplateName"></param>
    /// <returns></returns>
    [AjaxMethod]
    public bool AsserBadTemplate(string printTemplateName)
    {
        // The list is a comma-delimited string in application state, shared by all users;
        // concatenating with "" turns a missing entry into an empty string.
        string badTemplates = HttpContext.Current.Application["badTemplates"] + "";
        if (badTemplates == "") { badTemplates = ","; }
        // Names are matched with commas on both sides so one name cannot match inside another,
        // e.g. ",A,B," contains ",A," but not ",AB,". A new name is appended, so "" becomes ",A,"
        // and then ",A,B,".
        if (badTemplates.IndexOf("," + printTemplateName + ",") != -1)
        {
            return true;
        }
        HttpContext.Current.Application["badTemplates"] = badTemplates + printTemplateName + ",";
        return false;
    }

    /// <summary>
    /// 清除损坏打印模板的记录
    /// </summary>
    /// <param name="printTemplateName"></param>
    [AjaxMethod]
    public void ClearAsserBadTemplate(string printTemplateName)
    {
        // Removing A from ",A,B," replaces ",A," with a single comma, giving ",B,". An empty or
        // comma-only list is left untouched.
        string badTemplates = HttpContext.Current.Application["badTemplates"] + "";
        if (badTemplates == "" || badTemplates==",") { return; }
        badTemplates=badTemplates.Replace("," + printTemplateName + ",", ",");
        HttpContext.Current.Application["badTemplates"] = badTemplates;
    }
    /// <summary>
    /// Keeps the client's template DTO in session under PrintDesign_TempateInfo for later requests.
    /// </summary>
    [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public void setTemplateFieldInfo(PrintTemplateDTO templateDto) {
        Session["PrintDesign_TempateInfo"] = templateDto;
    }
    
    /// <summary>
    /// Marks the response as already expired and not to be cached or stored, so every visit to the
    /// designer produces a new page instead of showing a stored copy.
    /// </summary>
    private void ClearCache(){
        Response.Buffer = true;
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Cache.SetExpires(DateTime.Now.AddDays(-1d));
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
        Response.Cache.SetNoStore();
    }

     /// <summary>
     /// Stores the multi-voucher continuous print status string in session; this page does not read
     /// it back.
     /// </summary>
     [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public void SetPrintMultiVouPrt(string status)
    {

        Session["SetPrintMultiVouPrt"] = status;
    }

     /// <summary>
     /// Stores the automatic row height status string in session under SetRowHeightPrt.
     /// </summary>
     [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
     public void SetRowHeightPrt(string status)
     {
         Session["SetRowHeightPrt"] = status;
     }

     /// <summary>
     /// Stores the print-and-stop status string in session under SetOverStop.
     /// </summary>
     [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
     public void SetOverStop(string status)
     {
         Session["SetOverStop"] = status;
     }

    /// <summary>
    /// Picks the install tip resource by the same isaddnop flag that chooses the control in
    /// Page_Load, so the tip matches the control variant; adding "" turns a missing resource into
    /// an empty string.
    /// </summary>
    [AjaxMethod]
	public string getClientTip_Voucher_PrintInstallCellJS() {
		if (ServerConstants.isaddnop)
		{
			return GetGlobalResourceObject("Voucher", "ClientTip_Voucher_PrintInstallCellUnicode")+"";
		}
		else
		{
			return GetGlobalResourceObject("Voucher", "ClientTip_Voucher_PrintInstallCell") + "";
		}
	}
    //检查电子戳的有效性
    [AjaxMethod]
    public string CheckQualifyingPeriod(string ActiveXName) {
        // Returns the error code only when opening the named control raises a BusinessException
        // with code SysManage_DemoEdition. A successful open or any other business error code
        // gives null, and other exception types pass through to the caller.
        string Result = null;
        try {
            security.Open(ActiveXName);
        } catch (Ufida.T.EAP.ErrorInfo.BusinessException e) {
            string code = e.ErrorCode;
            if (code == "SysManage_DemoEdition") {
                Result = code;
            }
        }
        return Result;

    }

    /// <summary>
    /// Resolves the menu code and module name from the voucher name, then writes a general log
    /// entry with normal status, the operation name and the description.
    /// </summary>
    [AjaxMethod]
    public void writeOptLog(string optName, string Description,string vouchername) {
        string menucode = printService.GetMenuCodeByVoucherName(vouchername);
        string moduleName = printService.GetModuleNameByVoucherName(vouchername);
        oprtLog.AddLog(BringType.GeneralBringType, moduleName, menucode, optName, Status.Normal, "", Description);
    }
}
