/*
 * Builds the field tree for a print-template designer page. The tree lists the fields a user can
 * place on a voucher or report print layout, and the page hands it to the browser through Ajax
 * methods. Page_Load only works out the voucher name from the query string. LoadTreeNodes is the
 * entry point: it returns the fixed root nodes first, and the client later asks for each root's
 * children by node value. Child nodes come from voucher metadata or report template metadata,
 * depending on printDirType. Saved design-field records are turned into comma-prefixed strings of
 * hidden and must-show field paths, and these decide which nodes a non-system user sees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Text;

using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;

using AjaxPro;
using Ufida.T.EAP.Print.Interface;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Print.DTO;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Print.Controller;
using Ufida.T.EAP.AppBase;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.CommonBasePage.Service;

/// <summary>
/// The page needs session state and exposes its public Ajax methods under this namespace. The
/// print, voucher and report services in the fields below are resolved when the page object is
/// built, so every method can call them.
/// </summary>
[AjaxNamespace("CommonPage_printservices_SetDataSource")]
public class CommonPage_printservices_SetDataSource : Page, System.Web.SessionState.IRequiresSessionState
{
    protected Panel pnlTreeBtns;
    protected HtmlForm form1;

    /// <summary>
    /// Hides the base Profile with a typed view, casting the context profile to DefaultProfile.
    /// </summary>
    protected new DefaultProfile Profile
    {
        get
        {
            return (DefaultProfile)Context.Profile;
        }
    }
    /// <summary>
    /// Hides the base member and returns the HttpApplication of the current context.
    /// </summary>
    protected new HttpApplication ApplicationInstance
    {
        get
        {
            return Context.ApplicationInstance;
        }
    }
    public string VoucherName { get { return this.voucherName; } set { this.voucherName = value; } }
    /// <summary>
    /// Runs only on the first request; postbacks do nothing here. It sets VoucherName, which the
    /// markup can read through the public property.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            ResourceHelper.RegisterHeadResource(Page, "Common", "Voucher");

            string TempleteID = Request.Params["templateid"];
            Utility.RegisterTypeForAjaxNonDefaultScript(typeof(CommonPage_printservices_SetDataSource));

            // The tree button panel is shown only in system setup mode, that is when the query
            // string has sys=1.
            pnlTreeBtns.Visible = this.isSystemSetup;
            Ufida.T.EAP.Print.DTO.PrintTemplateDTO templetDTO = null;

            string actionText = Request["action"],
                vouName = Request["vouchername"];
            // A non-empty templateid takes precedence, and the voucher name is looked up from the
            // template. vouchername is used only when templateid is missing or empty.
            if ((TempleteID ?? "") != "")
            {
                this.VoucherName = printService.GetVoucherNameByTemplateID(TempleteID);
            }
            else if ((vouName ?? "") != "")
            {
                try
                {
                    this.VoucherName = vouName;
                    // Also fetches the default template for the voucher so its ID can be read. A
                    // null result leaves TempleteID unset.
                    templetDTO = printService.GetDefaultTemplateByName(this.VoucherName);
                    if (templetDTO != null)
                    {
                        TempleteID = templetDTO.ID.ToString();
                    }
                }
                catch (Exception x)
                {
                    throw x;
                }
            }
        }
    }

    /// <summary>
    /// True only when the query string value sys is exactly "1"; any other value or no value gives
    /// false.
    /// </summary>
    private bool isSystemSetup
    {
        get { return Request.QueryString["sys"] == "1"; }
    }

    #region 初始化表尾打印区
    /// <summary>
    /// Maps a column's MustShow code to visibility. 0 defers to ShowSysField, -1 hides, 1 shows,
    /// and any other code shows because isSys starts as true. System setup mode shows everything.
    /// </summary>
    private bool isNodeShowInTree(int MustShow, bool ShowSysField)
    {
        bool isSys = true;
        if (isSystemSetup) { return true; }
        if (MustShow == 0)
            isSys = ShowSysField;
        else if (MustShow == -1)
            isSys = false;
        else if (MustShow == 1)
            isSys = true;
        return isSys;
    }

    /// <summary>
    /// Same mapping as the overload above, but the bypass comes from the caller's isSys flag
    /// instead of the query string, so Ajax calls can pass the mode explicitly.
    /// </summary>
    private bool isNodeShowInTree(int MustShow, bool ShowSysField, bool isSys)
    {
        if (isSys) { return true; }
        if (MustShow == 0)
            isSys = ShowSysField;
        else if (MustShow == -1)
            isSys = false;
        else if (MustShow == 1)
            isSys = true;
        return isSys;
    }
    #endregion
    /// <summary>
    /// 1 when the query string type is "report" or "1", otherwise 0.
    /// </summary>
    private int PrintDirType
    {
        get
        {
            return (Request.QueryString["type"] == "report" || Request.QueryString["type"] == "1") ? 1 : 0;
        }
    }

    #region 树功能
    /// <summary>
    /// 表头表尾打印项树
    /// </summary>
    List<TreeNodeInfo> InitMetaRegionByReportInfo(string nodeValue
        , string reptName
        , IList<PrintDesignFieldDTO> povs
        , string filterColumn
        , string strMustShowColumn
        , bool isSys
        )
    {
        // Builds one level of the report tree for the requested root. Head items come from
        // ReportItem, details become a single "Details" node, and special variables are delegated.
        // Any other nodeValue returns an empty list.
        List<TreeNodeInfo> lstNodeInfo = new List<TreeNodeInfo>();
        ReportPrintTemplate rptTemplateInfo = reportService.GetReportTemplateInfo(reptName);
        if (nodeValue == "headRootNode")
        {
            foreach (ReportPrintDataItem pi in rptTemplateInfo.ReportItem)
            {
                if (isSys)
                {
                    TreeNodeInfo tn = new TreeNodeInfo();
                    tn.Text = pi.ShowedName;
                    tn.Value = pi.Name;
                    tn.Attributes["Category"] = "HeadProp";
                    tn.Attributes["tableItem"] = "SearchItem";
                    tn.IsLeaf = true;
                    lstNodeInfo.Add(tn);

                }
                else
                {
                    // filterColumn holds hidden names, each prefixed with a comma, such as ",A,B".
                    // The check is a substring match, so a hidden ",CodeName" also hides a field
                    // named "Code".
                    if (!filterColumn.Contains("," + pi.Name))
                    {
                        TreeNodeInfo tn = new TreeNodeInfo();
                        tn.Text = pi.ShowedName;
                        tn.Value = pi.Name;
                        tn.Attributes["Category"] = "HeadProp";
                        tn.Attributes["tableItem"] = "SearchItem";
                        tn.IsLeaf = true;
                        lstNodeInfo.Add(tn);
                    }
                }
            }
        }
        else if (nodeValue == "DetailRootNode")
        {

            // The detail root has a single relation node whose children are all report columns.
            // Their paths start with "Details".
            TreeNodeInfo tn = new TreeNodeInfo();
            tn.Text = "明细";
            tn.Value = "Details";
            tn.Attributes["Category"] = "RelationProp";

            tn.Items = GetReportDetailsNodes(tn.Value.ToString(), rptTemplateInfo, filterColumn, strMustShowColumn, isSys);
            lstNodeInfo.Add(tn);
        }
        else if (nodeValue == "ReportVarRootNode")
        {
            // Special variables do not depend on the report template. Only the hidden-field string
            // matters.
            return ReportVarRootNode(filterColumn);
        }
        return lstNodeInfo;
    }

    /// <summary>
    /// Turns the report's top-level columns into tree nodes. Node values have the form
    /// path:DataType, for example "Details.Qty:Decimal". In system mode every column is shown.
    /// Otherwise must-show and hidden lists and CanDisplay decide.
    /// </summary>
    List<TreeNodeInfo> GetReportDetailsNodes(string nodeValue, ReportPrintTemplate rptTemplateInfo, string filterColumn, string strMustShowColumn, bool isSys)
    {
        List<TreeNodeInfo> lstNodeInfo = new List<TreeNodeInfo>();
        foreach (ReportColumnPrint pt in rptTemplateInfo.ReportCol)
        {
            if (isSys)
            {
                TreeNodeInfo tn = new TreeNodeInfo();
                if (pt.Children.Count > 0)
                {
                    TreeNodeInfo ptn = new TreeNodeInfo();
                    ptn.Text = pt.Title;
                    ptn.Attributes["Category"] = "DetailProp";
                    // Rewrites pt.Name on the template column itself, so the prefixed name is also
                    // what BindReportColumn gets as the base path for the children.
                    pt.Name = "Details." + pt.Name;
                    ptn.Value = pt.Name + ":" + pt.DataType;
                    BindReportColumn(ptn, pt.Children, isSys, pt.Name, filterColumn);
                    if (ptn.Items.Count == 0)
                    {
                        ptn.IsLeaf = true;
                    }
                    lstNodeInfo.Add(ptn);
                }
                else
                {
                    // Only columns without a parent receive the nodeValue prefix. A column that
                    // already has a parent keeps its name as it is.
                    if (pt.Parent == null)
                    {
                        pt.Name = nodeValue + "." + pt.Name;
                    }
                    tn.Text = pt.Title;
                    tn.Attributes["Category"] = "DetailProp";
                    tn.Value = pt.Name + ":" + pt.DataType;
                    tn.IsLeaf = true;
                    lstNodeInfo.Add(tn);
                }
            }
            else
            {
                TreeNodeInfo tn = new TreeNodeInfo();
                // Must-show is tested against the bare column name before any prefix is added. A
                // match adds a leaf with the unprefixed name and skips the CanDisplay, children
                // and hidden checks.
                if (strMustShowColumn.Contains("," + pt.Name))
                {
                    tn.Text = pt.Title;
                    tn.Attributes["Category"] = "DetailProp";
                    tn.Value = pt.Name + ":" + pt.DataType;
                    tn.IsLeaf = true;
                    lstNodeInfo.Add(tn);
                }
                else if (pt.Children.Count > 0)
                {
                    TreeNodeInfo ptn = new TreeNodeInfo();
                    ptn.Text = pt.Title;
                    ptn.Attributes["Category"] = "DetailProp";
                    pt.Name = "Details." + pt.Name;
                    ptn.Value = pt.Name + ":" + pt.DataType;
                    BindReportColumn(ptn, pt.Children, isSys, pt.Name, filterColumn);
                    if (ptn.Items.Count == 0)
                    {
                        ptn.IsLeaf = true;
                    }
                    lstNodeInfo.Add(ptn);
                }
                else
                {
                    if (pt.Parent == null)
                    {
                        pt.Name = nodeValue + "." + pt.Name;
                    }
                    // The hidden check uses the prefixed name, so a hidden entry must read
                    // ",Details.Qty" to drop the column Qty.
                    if (pt.CanDisplay && !filterColumn.Contains("," + pt.Name))
                    {
                        tn.Text = pt.Title;
                        tn.Attributes["Category"] = "DetailProp";
                       
                        tn.Value = pt.Name + ":" + pt.DataType;
                        tn.IsLeaf = true;
                        lstNodeInfo.Add(tn);
                    }

                }
            }
        }
        return lstNodeInfo;
    }

    /// <summary>
    /// 表尾打印区
    /// </summary>
    List<TreeNodeInfo> InitMetaRegionByVoucherInfo(string nodeValue
        , string vouName
        , IList<PrintDesignFieldDTO> povs
        , string filterColumn
        , string strMustShow
        , bool isSys)
    {
        // Builds one level of the voucher tree from voucher metadata. headRootNode lists label
        // controls, DetailRootNode lists detail tables and their child tables. Any other nodeValue
        // gives an empty list.
        List<TreeNodeInfo> lstNodeInfo = new List<TreeNodeInfo>();
        VoucherInfo vouInfo = vouService.getVoucherInfo(vouName);
        AppEventArgs eventArgs = new AppEventArgs(vouInfo);
        // Raises a per-voucher load event with the voucher info before any node is built, so
        // handlers can change the metadata first.
        AppManager.Web["Ufida.T.EAP.Print.LoadVoucherInfo/" + vouName].Invoke(this, eventArgs);
        if (nodeValue == "headRootNode")
        {

            foreach (LabelControlInfo li in vouInfo.LabelControls)
            {
                if (isSys)
                {
                    TreeNodeInfo tn = new TreeNodeInfo();
                    tn.Text = li.Title;
                    tn.Attributes["Category"] = "HeadProp";

                    // System mode picks the node path in this order: a reference link field gives
                    // RefLinkField.FieldName, a DTO or enum field with an enum or DTO name gives
                    // FieldName.Name, and anything else gives ControlID. Each is followed by
                    // :FieldType.
                    if ((li.RefLinkField ?? "") != "")
                    {
                        tn.Value = li.RefLinkField + "." + li.FieldName + ":" + li.FieldType;
                    }
                    else if ((li.FieldType.ToLower() == "dto" || li.FieldType.ToLower() == "enum")
                        && ((li.EnumName ?? "") != "" || (li.RefDTOName ?? "") != ""))
                    {
                        tn.Value = li.FieldName + ".Name:" + li.FieldType;
                    }
                    else
                        tn.Value = li.ControlID + ":" + li.FieldType;
                    tn.IsLeaf = true;
                    lstNodeInfo.Add(tn);
                }
                else
                {
                    // Outside system mode, labels with ShowSysField false never appear, even when
                    // they are listed as must-show.
                    if (li.ShowSysField)
                    {
                        string value = string.Empty;
                        // The reference-link form is used only when the control type is empty or
                        // does not start with "Prompt", ignoring case. Prompt controls fall
                        // through to the DTO or enum rule.
                        if ((li.RefLinkField ?? "") != ""
                            && (string.IsNullOrEmpty(li.ControlType) || !li.ControlType.StartsWith("Prompt", StringComparison.CurrentCultureIgnoreCase)))
                        {
                            value = li.RefLinkField + "." + li.FieldName + ":" + li.FieldType;
                        }
                        else if ((li.FieldType.ToLower() == "dto" || li.FieldType.ToLower() == "enum")
                            && ((li.EnumName ?? "") != "" || (li.RefDTOName ?? "") != ""))
                        {
                            value = li.FieldName + ".Name:" + li.FieldType;
                            // A Member field shown by Code gets the path Member.Code instead of
                            // Member.Name.
                            if (li.RefShowField == "Code" && li.FieldName == "Member")
                            {
                                value = li.FieldName + "." + li.RefShowField + ":" + li.FieldType;
                            }
                        }
                        else
                            value = li.ControlID + ":" + li.FieldType;

                        // The hidden key is the path before the colon, prefixed with
                        // ",headRootNode.". For example, "Dept.Name:DTO" is hidden by
                        // ",headRootNode.Dept.Name".
                        if (!filterColumn.Contains(",headRootNode." + value.Split(':')[0].ToString()))
                        {
                            TreeNodeInfo tn = new TreeNodeInfo();
                            tn.Text = li.Title;
                            tn.Attributes["Category"] = "HeadProp";
                            tn.IsLeaf = true;
                            tn.Value = value;
                            lstNodeInfo.Add(tn);
                        }
                    }
                }
            }
            // The Inventory voucher always gets an extra barcode leaf with the value
            // "Barcode:String", in both modes and without any filtering.
            if (vouName == "Inventory")
            {
                TreeNodeInfo tn = new TreeNodeInfo();
                tn.Text = "条形码";
                tn.Attributes["Category"] = "HeadProp";
                tn.IsLeaf = true;
                tn.Value = "Barcode:" + "String";
                lstNodeInfo.Add(tn);
            }

        }
        else if (nodeValue == "DetailRootNode")
        {

            foreach (TableInfo ptInfo in vouInfo.Tables)
            {
                // Only tables whose TableType is "Table" or empty become top-level detail nodes.
                // Their child tables are reached through the inner loop.
                if (ptInfo.TableType == "Table" || ptInfo.TableType == "")
                {
                    TreeNodeInfo thisNode = new TreeNodeInfo();
                    thisNode.Text = ptInfo.Title;
                    // A summary-detail table with no parent field uses its own Name as the node
                    // value. Every other table uses ParentFieldName, which later serves as the
                    // prefix in column filter keys.
                    if (ptInfo.IsSumDetail && ptInfo.ParentFieldName == "")
                    {
                        thisNode.Value = ptInfo.Name;
                    }
                    else
                    {
                        thisNode.Value = ptInfo.ParentFieldName;
                    }
                    thisNode.Attributes["Category"] = "RelationProp";

                    AddTableColumn(ptInfo, thisNode, povs, filterColumn, strMustShow, isSys);

                    // Each table whose ParentTable names this table becomes its own node in the
                    // flat result list, not a child of thisNode. If the parent value is "Entries"
                    // and the child's ParentFieldName is "Lots", the child's value is
                    // "Entries.Lots".
                    foreach (TableInfo tinfo in vouInfo.Tables)
                    {
                        if (tinfo.ParentTable == ptInfo.Name)
                        {
                            if (tinfo.SumFrom == "")
                            {
                                TreeNodeInfo node = new TreeNodeInfo();
                                node.Text = tinfo.Title;
                                node.Value = thisNode.Value + "." + tinfo.ParentFieldName;
                                node.Attributes["Category"] = "RelationProp";

                                AddTableColumn(tinfo, node, povs, filterColumn, strMustShow, isSys);

                                lstNodeInfo.Add(node);
                            }
                            else
                            {
                                TreeNodeInfo node = new TreeNodeInfo();
                                node.Text = tinfo.Title;
                                // A summarising child table gets "<parent>.<SumFrom>_Sum". With
                                // SumFrom "Lots" under "Entries", that gives "Entries.Lots_Sum".
                                node.Value = thisNode.Value + "." + tinfo.SumFrom + "_Sum";
                                node.Attributes["Category"] = "RelationProp";

                                AddTableColumn(tinfo, node, povs, filterColumn, strMustShow, isSys);

                                lstNodeInfo.Add(node);
                            }
                        }
                    }
                    // The parent node is appended after its child-table nodes, so in the returned
                    // list the children come before the parent.
                    lstNodeInfo.Add(thisNode);

                }
            }
        }
        return lstNodeInfo;
    }
    /// <summary>
    /// Returns false when fieldName appears anywhere in noShowFields. This is a plain substring
    /// test with no comma boundary.
    /// </summary>
    private bool IsShow(string fieldName, string noShowFields)
    {
        if (noShowFields.Contains(fieldName))
            return false;
        return true;
    }

    /// <summary>
    /// Builds the special-variable nodes. The first group holds six second-filter items and six
    /// value items. The second group holds up to five date and multi-column variables that are not
    /// listed as hidden.
    /// </summary>
    List<TreeNodeInfo> ReportVarRootNode(string filterColumn)
    {
        List<TreeNodeInfo> lstNodeInfo = new List<TreeNodeInfo>();
        TreeNodeInfo ptn = new TreeNodeInfo();
        ptn.Text = "表头";
        ptn.Value = "tableBodySpecialVar";
        lstNodeInfo.Add(ptn);
        // ix runs from 1 to 6, giving SecordFilterItem1 to SecordFilterItem6. The value variants
        // are marked notitle=1.
        for (int ix = 1; ix < 7; ix++)
        {
            TreeNodeInfo tn = new TreeNodeInfo();
            tn.Text = "二次过滤项" + ix.ToString();
            tn.Attributes["Category"] = "HeadProp";
            tn.Value = "SecordFilterItem" + ix.ToString();
            tn.IsLeaf = true;
            ptn.Items.Add(tn);
        }
        for (int ix = 1; ix < 7; ix++)
        {
            TreeNodeInfo tn = new TreeNodeInfo();
            tn.Text = "二次过滤项值" + ix.ToString();
            tn.Attributes["Category"] = "HeadProp";
            tn.Value = "SecordFilterItemValue" + ix.ToString();
            tn.Attributes["notitle"] = "1";
            tn.IsLeaf = true;
            ptn.Items.Add(tn);
        }
        // r counts how many of the five variables were hidden. Each is tested with IndexOf on the
        // full key "tableHeadSpecialVar.<name>".
        int r = 0;
        TreeNodeInfo ptn1 = new TreeNodeInfo();
        if (filterColumn.IndexOf("tableHeadSpecialVar.DynColumns") > -1)
        {
            r++;
        }
        else
        {
            TreeNodeInfo tn = new TreeNodeInfo();
            tn.Text = "多栏项";
            tn.Attributes["Category"] = "DetailProp";
            tn.Value = "DynColumns";
            tn.Attributes["BodyVar"] = "true";
            tn.IsLeaf = true;
            ptn1.Items.Add(tn);
        }

        if (filterColumn.IndexOf("tableHeadSpecialVar.VoucherDatePeriod") > -1)
        {
            r++;
        }
        else
        {
            TreeNodeInfo tn = new TreeNodeInfo();
            tn.Text = "期间";
            tn.Attributes["Category"] = "DetailProp";
            tn.Value = "VoucherDatePeriod";
            tn.Attributes["BodyVar"] = "true";
            tn.IsLeaf = true;
            ptn1.Items.Add(tn);
        }

        if (filterColumn.IndexOf("tableHeadSpecialVar.VoucherDateYear") > -1)
        {
            r++;
        }
        else
        {
            TreeNodeInfo tn = new TreeNodeInfo();
            tn.Text = "年";
            tn.Attributes["Category"] = "DetailProp";
            tn.Value = "VoucherDateYear";
            tn.Attributes["BodyVar"] = "true";
            tn.IsLeaf = true;
            ptn1.Items.Add(tn);
        }


        if (filterColumn.IndexOf("tableHeadSpecialVar.VoucherDateMonth") > -1)
        {
            r++;
        }
        else
        {
            TreeNodeInfo tn = new TreeNodeInfo();
            tn.Text = "月";
            tn.Attributes["Category"] = "DetailProp";
            tn.Value = "VoucherDateMonth";
            tn.Attributes["BodyVar"] = "true";
            tn.IsLeaf = true;
            ptn1.Items.Add(tn);
        }

        if (filterColumn.IndexOf("tableHeadSpecialVar.VoucherDateDay") > -1)
        {
            r++;
        }
        else
        {
            TreeNodeInfo tn = new TreeNodeInfo();
            tn.Text = "日";
            tn.Attributes["Category"] = "DetailProp";
            tn.Value = "VoucherDateDay";
            tn.Attributes["BodyVar"] = "true";
            tn.IsLeaf = true;
            ptn1.Items.Add(tn);
        }

        // The second group is added only when at least one of its five variables is left. If all
        // five are hidden (r == 5), the group is left out.
        if (r < 5)
        {
            ptn1.Text = "表体";
            ptn1.Value = "tableHeadSpecialVar";
            lstNodeInfo.Add(ptn1);
        }

        return lstNodeInfo;
    }

    /// <summary>
    /// Recursively adds report column children under rtn. Each node's path extends infoName, so a
    /// child "Tax" under "Details.Amount" becomes "Details.Amount.Tax:Decimal". Children of a
    /// skipped column are skipped along with it.
    /// </summary>
    private void BindReportColumn(TreeNodeInfo rtn, IList<ReportColumnPrint> c, bool isSystem, string infoName, string noShowFields)
    {
        foreach (ReportColumnPrint pt in c)
        {
            // The CanDisplay and hidden-list checks apply only outside system mode. The hidden key
            // is ",<full path>".
            if (!isSystem && !pt.CanDisplay)
            {
                continue;
            }
            else if (!isSystem && noShowFields.Contains("," + infoName + "." + pt.Name))
            {
                continue;
            }
            TreeNodeInfo ptn = new TreeNodeInfo();
            ptn.Text = pt.Title;
            ptn.Attributes["Category"] = "DetailProp";
            ptn.Value = infoName + "." + pt.Name + ":" + pt.DataType;
            if (pt.Children.Count > 0)
            {
                BindReportColumn(ptn, pt.Children, isSystem, infoName + "." + pt.Name, noShowFields);
            }
            else
            {
                ptn.IsLeaf = true;
            }
            rtn.Items.Add(ptn);
        }
    }
    /// <summary>
    /// Finds the first gridcombobox column whose DropDownPanelID matches childTableName, ignoring
    /// case, and returns that column's visibility from isNodeShowInTree. Returns false when no
    /// column matches.
    /// </summary>
    private bool isShowChildTable(TableInfo ptInfo, string childTableName)
    {
        bool isShow;
        foreach (TableColumnInfo tptInfo in ptInfo.Columns)
        {
            isShow = this.isNodeShowInTree(tptInfo.MustShow, tptInfo.ShowSysField);
            if (tptInfo.ColumnType.ToLower() == "gridcombobox" && tptInfo.DropDownPanelID.ToLower() == childTableName.ToLower())
                return isShow;
        }
        return false;
    }
    /// <summary>
    /// Same search as the overload above, but visibility comes from the overload that takes an
    /// explicit isSys.
    /// </summary>
    private bool isShowChildTable(TableInfo ptInfo, string childTableName, bool isSys)
    {
        bool isShow;
        foreach (TableColumnInfo tptInfo in ptInfo.Columns)
        {
            isShow = this.isNodeShowInTree(tptInfo.MustShow, tptInfo.ShowSysField, isSys);
            if (tptInfo.ColumnType.ToLower() == "gridcombobox" && tptInfo.DropDownPanelID.ToLower() == childTableName.ToLower())
                return isShow;
        }
        return false;
    }

    /// <summary>
    /// Fills rtn with one leaf for each column of tinfo and then the extra design fields for that
    /// table. Non-system mode applies the must-show and hidden rules, keyed on "&lt;table
    /// path&gt;.&lt;column path&gt;".
    /// </summary>
    private void AddTableColumn(TableInfo tinfo, TreeNodeInfo rtn, IList<PrintDesignFieldDTO> povs, string strFilterColumn, string strMustShow, bool isSys)
    {

        //默认添加_rowNo【行号】
        TreeNodeInfo coltn = new TreeNodeInfo();
        coltn.Text = "序号";
        coltn.Attributes["Category"] = "DetailProp";
        coltn.Value = "_rowNo";
        coltn.IsLeaf = true;
        // The row-number leaf is added before any filtering, so it appears under every table in
        // both modes.
        rtn.Items.Add(coltn);

        foreach (TableColumnInfo colInfo in tinfo.Columns)
        {
            if (isSys)
            {
                coltn = new TreeNodeInfo();
                coltn.Text = colInfo.Title;
                coltn.Attributes["Category"] = "DetailProp";
                coltn.IsLeaf = true;
                // The system-mode path rules are checked in order. Image columns take ColumnType
                // as their type. Bom always maps to Bom.Version. Enum or DTO fields whose type is
                // not string get .Name.
                if (colInfo.ColumnType == "ImageColumn")
                    coltn.Value = colInfo.RefLinkField + "." + colInfo.FieldName + ":" + colInfo.ColumnType;
                else if ((colInfo.RefLinkField ?? "") != "")
                    coltn.Value = colInfo.RefLinkField + "." + colInfo.FieldName + ":" + colInfo.FieldType;
                else if (colInfo.FieldName == "Bom")
                    coltn.Value = "Bom.Version:" + colInfo.FieldType;
                else if ((colInfo.EnumName ?? "") != "" && colInfo.FieldType.ToLower() != "string")
                    coltn.Value = colInfo.FieldName + ".Name:" + colInfo.FieldType;
                else if ((colInfo.RefDtoName ?? "") != "" && colInfo.FieldType.ToLower() != "string")
                    coltn.Value = colInfo.FieldName + ".Name:" + colInfo.FieldType;
                else
                    coltn.Value = colInfo.FieldName + ":" + colInfo.FieldType;

                rtn.Items.Add(coltn);
            }
            else
            {
                coltn = new TreeNodeInfo();
                coltn.Text = colInfo.Title;
                coltn.Attributes["Category"] = "DetailProp";
                coltn.IsLeaf = true;
                // The non-system rules differ from the system ones. A barcode column referring to
                // an invbarcodedto keeps its plain field path, Bom is matched on Name instead of
                // FieldName, and a reference-link path needs IsLinkField.
                if (colInfo.Title == "条形码" && colInfo.RefDtoName != null && colInfo.RefDtoName.ToLower() == "invbarcodedto" && colInfo.RefDtoName != "AssetDTO")
                {
                    coltn.Value = colInfo.FieldName + ":" + colInfo.FieldType;
                }
                else if (colInfo.Name == "Bom")
                {
                    coltn.Value = "Bom.Version:" + colInfo.FieldType;
                }
                else if (colInfo.ColumnType == "ImageColumn")
                {
                    coltn.Value = colInfo.RefLinkField + "." + colInfo.FieldName + ":" + colInfo.ColumnType;
                }
                else if ((colInfo.RefLinkField ?? "") != "" && colInfo.IsLinkField)
                {
                    coltn.Value = colInfo.RefLinkField + "." + colInfo.FieldName + ":" + colInfo.FieldType;
                }
                else if ((colInfo.EnumName ?? "") != "" && colInfo.FieldType.ToLower() != "string")
                {
                    coltn.Value = colInfo.FieldName + ".Name:" + colInfo.FieldType;
                }
                else if ((colInfo.RefDtoName ?? "") != "" && colInfo.FieldType.ToLower() != "string")
                {
                    coltn.Value = colInfo.FieldName + ".Name:" + colInfo.FieldType;
                    // Asset and Member fields shown by Code use .Code instead of .Name. For
                    // example, "Member.Code:DTO".
                    if (colInfo.RefShowField == "Code" && (colInfo.FieldName == "Asset" || colInfo.FieldName == "Member"))
                        coltn.Value = colInfo.FieldName + "." + colInfo.RefShowField + ":" + colInfo.FieldType;
                }
                else
                {
                    coltn.Value = colInfo.FieldName + ":" + colInfo.FieldType;

                }

                // The must-show key keeps the leading comma. For table "Entries" and column
                // "Warehouse.Name:DTO", the key is ",Entries.Warehouse.Name", and a match adds the
                // column even when ShowSysField is false or it is hidden.
                if (strMustShow.Contains("," + rtn.Value.Split(':')[0].ToString() + "." + coltn.Value.Split(':')[0].ToString()))
                {
                    rtn.Value = rtn.Value;
                }
                else
                {
                    // Columns that are not must-show appear only if ShowSysField is set.
                    if (!colInfo.ShowSysField)
                        continue;

                    // The hidden test here has no leading comma, so the key can match anywhere
                    // inside the hidden string.
                    if (strFilterColumn.Contains(rtn.Value.Split(':')[0].ToString() + "." + coltn.Value.Split(':')[0].ToString()))
                    {
                        continue;
                    }
                    else
                    {
                        rtn.Value = rtn.Value;
                    }
                }


                rtn.Items.Add(coltn);

            }

        }
        // Design-field records flagged as detail fields for this table are appended with the value
        // SourceFieldAttr + SourceFieldName. No visibility filtering is applied to them.
        foreach (PrintDesignFieldDTO pfInfo in povs)
        {
            if (pfInfo.IsDetailField && pfInfo.DetailName == tinfo.Name)
            {
                TreeNodeInfo pftn = new TreeNodeInfo();
                pftn.Text = pfInfo.SourceFieldTtitle;
                pftn.Attributes["Category"] = "DetailProp";
                pftn.Value = pfInfo.SourceFieldAttr + pfInfo.SourceFieldName;
                pftn.IsLeaf = true;
                rtn.Items.Add(pftn);
            }
        }
    }

    /// <summary>
    /// 更新树上必打属性
    /// </summary>
    [AjaxMethod]
    public int setMustShow(string printDirName, string fieldName, int mustShowCode)
    {
        // Only the part before the first colon is stored, so "Entries.Qty:Decimal" becomes
        // "Entries.Qty".
        if (fieldName.Split(':').Length > 0)
        {
            fieldName = fieldName.Split(':')[0].ToString();
        }
        // Code 0 deletes the design-field record. Any other code updates it, with the must-show
        // flag true only for 1, so -1 stores false. Both branches return 1.
        if (mustShowCode == 0)
        {
            printService.DeleteDesignField(printDirName, fieldName);
            return 1;
        }
        else
        {
            printService.UpdateDesignField(printDirName, fieldName, mustShowCode == 1);
            return 1;
        }
    }
    #endregion

    /// <summary>
    /// The services are resolved once for each page instance from the service factory. All tree
    /// builders and setMustShow go through them.
    /// </summary>
    private Ufida.T.EAP.Print.Interface.IPrintService printService = ServiceFactory.getService(typeof(IPrintService)) as IPrintService;
    private Ufida.T.EAP.Interface.IVoucherService vouService = ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;
    private Ufida.T.EAP.Report.Interface.IReportPrint reportService = ServiceFactory.getService(typeof(IReportPrint)) as IReportPrint;
    /// <summary>
    /// Backing store for VoucherName. It starts empty, so the property is never null unless set to
    /// null.
    /// </summary>
    private string voucherName = "";
    [AjaxMethod]
    public List<TreeNodeInfo> LoadTreeNodes(string nodeValue, string voucherName, string templetaID, string printDirType, bool isSys)
    {
        // Ajax entry point. "root" returns the fixed top-level nodes, and any other value returns
        // that node's children.
        if (nodeValue == "root")
        {
            return GetRootNode(voucherName, templetaID, printDirType, isSys);
        }
        else
        {
            return GetNodeItems(nodeValue, voucherName, templetaID, printDirType, isSys);
        }
    }

    /// <summary>
    /// Only sysRootNode, headRootNode and ReportVarRootNode are loaded on demand. Any other value,
    /// including DetailRootNode, returns null; DetailRootNode's items are filled in advance by
    /// GetRootNode.
    /// </summary>
    private List<TreeNodeInfo> GetNodeItems(string nodeValue, string voucherName, string templetaID, string printDirType, bool isSys)
    {
        switch (nodeValue)
        {
            case "sysRootNode":
                return GetSysNodeItems(nodeValue, voucherName, templetaID, printDirType);
            case "headRootNode":
            case "ReportVarRootNode":
                return GetHeadNodeItems(nodeValue, voucherName, templetaID, printDirType, isSys);
        }
        return null;
    }

    private List<TreeNodeInfo> GetHeadNodeItems(string nodeValue, string voucherName, string templetaID, string printDirType, bool isSys)
    {
        // Splits the saved design fields into two comma-prefixed strings: hidden records go to
        // noShowFields and visible ones to showFields. For example, hidden A and visible B give
        // ",A" and ",B". The builders receive these as filterColumn and the must-show list.
        IList<PrintDesignFieldDTO> povs = printService.GetPrintOtherVouchers(voucherName);
        StringBuilder noShowFields = new StringBuilder(),
            showFields = new StringBuilder();
        foreach (PrintDesignFieldDTO pofInfo in povs)
        {
            if (!pofInfo.Visible)
                noShowFields.Append("," + pofInfo.Name);
            else
                showFields.Append("," + pofInfo.Name);
        }
        // "1" selects report metadata. Any other value builds from voucher metadata.
        if (printDirType == "1")
        {
            return InitMetaRegionByReportInfo(nodeValue, voucherName, povs, noShowFields.ToString(), showFields.ToString(), isSys);
        }
        else
        {
            return InitMetaRegionByVoucherInfo(nodeValue, voucherName, povs, noShowFields.ToString(), showFields.ToString(), isSys);
        }
    }

    /// <summary>
    /// Lists the system print parameters as leaves. Report mode renames the first one, drops the
    /// sixth one, and appends the report-only parameters marked notitle=1.
    /// </summary>
    private List<TreeNodeInfo> GetSysNodeItems(string nodeValue, string voucherName, string templetaID, string printDirType)
    {
        List<TreeNodeInfo> lst = new List<TreeNodeInfo>();
        IList<SysPrintParameter> ptList = new List<SysPrintParameter>();
        // GetRange over the whole list gives a new list, so the loop does not depend on the shared
        // PrintHelper list.
        ptList = (PrintHelper.SysParameters as List<SysPrintParameter>).GetRange(0, PrintHelper.SysParameters.Count);
        TreeNodeInfo tn = null;
        foreach (SysPrintParameter spi in ptList)
        {
            tn = new TreeNodeInfo();
            tn.Text = spi.Title;
            tn.Value = spi.Name;
            tn.Attributes["Category"] = "HeadProp";
            tn.IsLeaf = true;
            lst.Add(tn);
        }
        if (!string.IsNullOrEmpty(printDirType) && printDirType == "1")
        {
            // These edits work by position: the list must hold at least six parameters, otherwise
            // RemoveAt(5) throws.
            lst[0].Text = "制单人";
            lst.RemoveAt(5);
            IList<SysPrintParameter> snpList = new List<SysPrintParameter>();
            snpList = (PrintHelper.ReportSysParameters as List<SysPrintParameter>).GetRange(0, PrintHelper.ReportSysParameters.Count);
            foreach (SysPrintParameter spi in snpList)
            {
                tn = new TreeNodeInfo();
                tn.Text = spi.Title;
                tn.Value = spi.Name;
                tn.Attributes["Category"] = "HeadProp";
                tn.Attributes["notitle"] = "1";
                tn.IsLeaf = true;
                lst.Add(tn);
            }
        }
        return lst;
    }

    /// <summary>
    /// Returns the fixed top-level nodes, all with Category "root". The default items and
    /// head/footer nodes are always present, and the detail and special-variable nodes depend on
    /// the voucher name and the print mode.
    /// </summary>
    private List<TreeNodeInfo> GetRootNode(string voucherName, string templateID, string printDirType, bool isSys)
    {
        List<TreeNodeInfo> lst = new List<TreeNodeInfo>();
        TreeNodeInfo tn = new TreeNodeInfo();
        tn.Text = "默认打印项";
        tn.Value = "sysRootNode";
        tn.Attributes["Category"] = "root";
        lst.Add(tn);
        tn = new TreeNodeInfo();
        tn.Text = "表头/表尾区域";
        tn.Value = "headRootNode";
        tn.Attributes["Category"] = "root";
        lst.Add(tn);
        // The Inventory voucher gets no detail region.
        if (voucherName != "Inventory")
        {
            tn = new TreeNodeInfo();
            tn.Text = "明细区域";
            tn.Value = "DetailRootNode";
            tn.Attributes["Category"] = "root";
            // The detail root's children are built now, in the same call, because GetNodeItems
            // does not handle DetailRootNode.
            tn.Items = GetHeadNodeItems("DetailRootNode", voucherName, templateID, printDirType, isSys);
            lst.Add(tn);
        }
        // The special-variable root appears only for "report" or "1". Its children are loaded
        // later through GetHeadNodeItems.
        if (printDirType == "report" || printDirType == "1")
        {
            tn = new TreeNodeInfo();
            tn.Text = "特殊变量";
            tn.Value = "ReportVarRootNode";
            tn.Attributes["Category"] = "root";
            lst.Add(tn);
        }
        return lst;
    }
}
