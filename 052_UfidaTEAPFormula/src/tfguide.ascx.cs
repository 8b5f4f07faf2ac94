/*
 * Implements an ASP.NET user control for browsing, looking up and checking report formulas.
 * Page_Load sets up the formula lookup combo box from the cached drop-down column settings and
 * fills captions from resources. It then registers the control with AjaxPro, so script can call
 * LoadTreeNodes for the category tree and GetFormula for one formula's details.
 * GetFuncDefinitionList turns host-supplied formula XML into list items and a JSON copy through
 * CXmlToDataSet, XmlToJson and DtToJSON. For client callbacks, RaiseCallbackEvent first stores a
 * "type:query" argument in two fields, and GetCallbackResult then uses the type to call one of
 * three events that the host attaches.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using Ufida.T.EAP.FormReport.DTO;
using System.Xml;
using System.IO;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.WebController;
using Ufida.T.EAP.FormReport.Interface;
using Ufida.T.EAP.FormReport.UI;
using Ufida.T.BAP.Web.Base;
using Ufida.T.LANVAVIA.Base;
using Ufida.T.LANVAVIA.Base.ExceptionHandler;

namespace Ufida.T.EAP.Formula
{
    /// <summary>
    /// 呼叫方式
    /// </summary>
    public enum CallType
    {
        /// <summary>
        /// 函数类型
        /// </summary>
        FuncType = 1,
        /// <summary>
        /// 查找
        /// </summary>
        Search = 2,
        /// <summary>
        /// 校验
        /// </summary>
        Verify = 3
    }

    /// <summary>
    /// 函数查找事件
    /// </summary>
    /// <param name="nameOrTitile">函数名（参数ID）,标题或描述</param>
    /// <returns>函数列表</returns>
    public delegate string[] Formula_FuncSearchEventHandler(string nameOrTitile);
    /// <summary>
    /// 公式校验事件
    /// </summary>
    /// <param name="formula">公式</param>
    /// <returns>校验结果</returns>
    public delegate string Formula_VerifyFormulaEventHandler(string formula);
    /// <summary>
    /// 选择分类产生的事件
    /// </summary>
    /// <param name="id">分类KEY</param>
    /// <returns>函数列表</returns>
    public delegate string Formula_ClickFuncTypeEventHandler(object id);

    /// <summary>
    /// Once InitAjax registers the type, the AjaxMethod members are reachable from script under the
    /// TFGuide namespace; the class also handles ASP.NET client callbacks, so it serves both kinds
    /// of request.
    /// </summary>
    [AjaxPro.AjaxNamespace("TFGuide")]
    public class Formula_Guide : System.Web.UI.UserControl, System.Web.UI.ICallbackEventHandler
    {
        /// <summary>
        /// Page_Load sets this up to look up formulas through the ReportFormulaOtherDTO reference
        /// object, with its drop-down shown in the panel whose client ID is Guider_rcbAccountList.
        /// </summary>
        protected RefComboBox txtInputOrSelectCode;

        /// <summary>
        /// Receives the de-duplicated list of drop-down column field names that Page_Load builds.
        /// </summary>
        protected DropDownGrid rcbAccountList;

        protected Panel Panel1;

        /// <summary>
        /// GetFuncDefinitionList fills this list; its client change and double-click events both
        /// call the script function Show, with a different mode string for each.
        /// </summary>
        protected ListBox funcDefinitionList;

        /// <summary>
        /// Holds the formula being edited; FormulaText and CurrentFormulaTextId expose its value
        /// and client ID.
        /// </summary>
        protected HtmlTextArea formulaBox;

        /// <summary>
        /// Page_Load sets the text of this caption and the two below from resource strings; if a
        /// lookup throws first, they keep their markup text.
        /// </summary>
        protected Label txtFunc;

        protected Label txtFuncFormat;

        protected Label txtDes;

        /// <summary>
        /// GetFuncDefinitionList fills these from the func, format, description and Example columns
        /// of the formula row marked as selected.
        /// </summary>
        protected string lblFunc = "";

        protected string lblFuncFormat = "";

        protected string lblDes = "";

        protected string lblHelp = "";

        protected string lblExample = "";

        /// <summary>
        /// Page_Load reads these captions from the FormReport global resources in the order listed
        /// there; if one lookup throws, it and every caption after it stay empty.
        /// </summary>
        protected string title97 = "";
        protected string title1004 = "";
        protected string title98 = "";
        protected string title99 = "";
        protected string title100 = "";
        protected string title101 = "";
        protected string title102 = "";

        protected string visibleSet = "";

        /// <summary>
        /// 自动带入函数
        /// </summary>
        protected string __DefalutSelFormula = "";

        /// <summary>
        /// 节点列表
        /// </summary>
        protected string _NodeList = "";

        /// <summary>
        /// The cast throws InvalidCastException if the context profile is not a DefaultProfile.
        /// </summary>
        protected new System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return (System.Web.Profile.DefaultProfile)this.Context.Profile;
            }
        }

        protected new System.Web.HttpApplication ApplicationInstance
        {
            get
            {
                return this.Context.ApplicationInstance;
            }
        }

        /// <summary>
        /// 函数查找事件
        /// </summary>
        public event Formula_FuncSearchEventHandler funcSearchEventHandler;

        /// <summary>
        /// 公式校验事件
        /// </summary>
        public event Formula_VerifyFormulaEventHandler verifyFormulaEventHandler;

        /// <summary>
        /// 选择分类产生的事件
        /// </summary>
        public event Formula_ClickFuncTypeEventHandler clickFuncTypeEventHandler;

        /// <summary>
        /// Stays null until GetFuncDefinitionList or the Search callback branch stores formula JSON
        /// here.
        /// </summary>
        protected string funcListJson = null;

        /// <summary>
        /// This field hides the inherited ClientScript; Page_Load copies the page's manager into it
        /// before anything else runs.
        /// </summary>
        protected new System.Web.UI.ClientScriptManager ClientScript;

        protected new void Page_Load(object sender, System.EventArgs e)
        {
            this.ClientScript = this.Page.ClientScript;

            this.funcDefinitionList.Attributes["onchange"] = "Show(this,'click')";
            this.funcDefinitionList.Attributes["ondblclick"] = "Show(this,'dbclick')";
            // Sets the no-cache headers before the rest of the control is configured.
            this.InitForm();

            this.txtInputOrSelectCode.RefDataSource = "RefReportFormulaOtherDTO";
            this.txtInputOrSelectCode.ShowComboButton = true;
            this.txtInputOrSelectCode.ShowRefButton = false;

            this.txtInputOrSelectCode.RenderInitScript = true;

            this.txtInputOrSelectCode.RefObject = "ReportFormulaOtherDTO";

            this.txtInputOrSelectCode.AllowAdd = false;
            this.txtInputOrSelectCode.AutoLoadData = true;

            this.txtInputOrSelectCode.AddExtendAttribute("fieldType", "DTO");
            this.txtInputOrSelectCode.DropDownPanelID = "Guider_rcbAccountList";
            this.txtInputOrSelectCode.DropDownStyle = EnumDropDownStyle.SearchButton;

                // The width and the fields the search button matches on (formula name and title)
                // go to the client as extended attributes.
                this.txtInputOrSelectCode.AddExtendAttribute("RefDropDownGridWidth", "425");
                this.txtInputOrSelectCode.AddExtendAttribute("RefSearchField", "FormulaName,FormulaTitle");
                //新增下拉列头取值
                string refKey = ("DropDownGrid_" + this.txtInputOrSelectCode.RefObject).ToLower();
                // Fills the column caches before the dictionary lookups below read them.
                VoucherHelper.InitDropDownGridColumns();
                //下拉列头定义
                Dictionary<string, string> dropDownColumns = null;
                //下拉列头取数据时的匹配方式
                Dictionary<string, string> RefDropDownMatchModes = null;
                dropDownColumns = Ufida.T.EAP.DataStruct.DataCache.DropDownColumnSetCache.RefDropDownColumns;
                RefDropDownMatchModes = Ufida.T.EAP.DataStruct.DataCache.DropDownColumnSetCache.RefDropDownMatchModes;
                // If no column set is cached, RefDropDownFields keeps the value the control
                // already had.
                if (dropDownColumns.ContainsKey(refKey))
                {
                    this.txtInputOrSelectCode.RefDropDownFields = dropDownColumns[refKey];
                }
                //赋值刷新匹配方式
                if (RefDropDownMatchModes.ContainsKey(refKey))
                {
                    // A cached match mode of "2" is not sent to the client; any other cached value
                    // is added as an attribute.
                    if (RefDropDownMatchModes[refKey] != "2")
                        this.txtInputOrSelectCode.AddExtendAttribute("dropDownGridMatchMode", RefDropDownMatchModes[refKey]);

                }
                //新增获取全部参照下拉列头列定义
                string sAllRefDropDownFields = txtInputOrSelectCode.RefDropDownFields;
                // Each entry may be "field:extra"; only the text before the first colon is kept,
                // each name followed by a comma, and a name already present after a comma is
                // skipped, e.g. "code:80,name:120,name:60" gives "code,name,".
                string sRefDropDownNoRepeatedFields = "";
                //内存化后取参照所有的下拉列头字段以逗号隔开("code,name")
                if (!string.IsNullOrEmpty(sAllRefDropDownFields))
                {
                    string sRefField;
                    foreach (string strGridField in sAllRefDropDownFields.Split(','))
                    {
                        sRefField = strGridField.Split(':')[0] + ",";
                        if (sRefDropDownNoRepeatedFields.IndexOf("," + sRefField) < 0)
                        {
                            sRefDropDownNoRepeatedFields += sRefField;
                        }
                    }
                }
                this.rcbAccountList.AllRefDropDownFields = sRefDropDownNoRepeatedFields;

                //新增排序字段
                Dictionary<string, string> sortFields = Ufida.T.EAP.DataStruct.DataCache.DropDownColumnSetCache.RefSortFields;
                // The sort field attribute is added only when the cache has one for this key.
                if (sortFields.ContainsKey(refKey))
                {
                    this.txtInputOrSelectCode.AddExtendAttribute("RefSortField", sortFields[refKey]);
                }

                // GetGlobalResourceObject returns null for a missing key, so ToString throws; the
                // empty catch leaves the labels at their markup text.
                try
                {
                    title97 = this.GetGlobalResourceObject("FormReport", "FP0097").ToString();
                    title98 = this.GetGlobalResourceObject("FormReport", "FP0098").ToString();
                    title99 = this.GetGlobalResourceObject("FormReport", "FP0099").ToString();
                    title100 = this.GetGlobalResourceObject("FormReport", "FP0100").ToString();
                    title101 = this.GetGlobalResourceObject("FormReport", "FP0101").ToString();
                    title102 = this.GetGlobalResourceObject("FormReport", "FP0102").ToString();
                    title1004 = this.GetGlobalResourceObject("FormReport", "FPTool0004").ToString();

                    txtFunc.Text = title98;
                    txtFuncFormat.Text = title99;
                    txtDes.Text = title100;

                }
                catch (Exception)
                {
                }

                // Registers the type last, after all the controls are set up.
                this.InitAjax();
        }

        protected void InitForm()
        {
            // Expires is in minutes, so -1, together with an absolute expiry one second in the
            // past and no-cache, makes the browser fetch the guide again on every request.
            Response.Expires = -1;
            Response.ExpiresAbsolute = System.DateTime.Now.AddSeconds(-1);
            Response.CacheControl = "no-cache";

        }

        protected void InitAjax()
        { 
            try
            {
                // Needed before script can call LoadTreeNodes or GetFormula.
                AjaxPro.Utility.RegisterTypeForAjax(typeof(Formula_Guide)); 
            }
            catch (Exception ex)
            {
                // A registration failure is passed to the handler chosen for that exception
                // against the page, so it does not propagate out of Page_Load.
                ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(this.Page);
            }
             
            
        }

        /// <summary>
        /// 函数类型列表
        /// </summary>
        public void GetFuncTypeList()
        {
            // With no type XML set, nothing is built.
            if (string.IsNullOrEmpty(this.FuncTypeXML))
            {
                return;
            }
            else
            {
                // The XML must produce a table named formulaType with name, id and select columns;
                // name becomes the item text and id the value.
                DataSet funcTypeSet = CXmlToDataSet(this.FuncTypeXML);
                DataTable funcTypeTable = funcTypeSet.Tables["formulaType"];
                for (int i = 0; i < funcTypeTable.Rows.Count; i++)
                {
                    ListItem listItem = new ListItem(funcTypeTable.Rows[i]["name"].ToString(), funcTypeTable.Rows[i]["id"].ToString());
                    if (funcTypeTable.Rows[i]["select"] != null && !string.IsNullOrEmpty(funcTypeTable.Rows[i]["select"].ToString()))
                    {
                        listItem.Selected = true; 
                    }
                }

            }

        }

        /// <summary>
        /// 函数列表
        /// </summary>
        public void GetFuncDefinitionList()
        {
            // Returns early when no XML is set, leaving the current items and funcListJson
            // untouched.
            if (string.IsNullOrEmpty(this.FuncDefinitionXML))
            {
                return;
            }

            // Clears the list before refilling it, so repeated calls do not add duplicates.
            this.funcDefinitionList.Items.Clear();

            DataSet funcDefinitionSet = CXmlToDataSet(this.FuncDefinitionXML);
            // CXmlToDataSet returns an empty DataSet when parsing throws, so malformed XML leaves
            // the list empty.
            if (funcDefinitionSet.Tables.Count == 0)
            {
                return;
            }
            DataTable funcDefinitionTable = funcDefinitionSet.Tables["formula"];
            string sDisplayStr = "";
            for (int i = 0; i < funcDefinitionTable.Rows.Count; i++)
            {
                // The display text is "title[name]", e.g. title "Sum" and name "SUM" give
                // "Sum[SUM]"; the row's id becomes the item value.
                sDisplayStr = funcDefinitionTable.Rows[i]["title"].ToString() + "[" + funcDefinitionTable.Rows[i]["name"].ToString() + "]";
                ListItem listItem = new ListItem(sDisplayStr, funcDefinitionTable.Rows[i]["id"].ToString());
                this.funcDefinitionList.Items.Add(listItem);
                // If more than one row has a non-empty select, the labels end up with the last
                // one; CreateXml marks only the first formula.
                if (funcDefinitionTable.Rows[i]["select"] != null && !string.IsNullOrEmpty(funcDefinitionTable.Rows[i]["select"].ToString()))
                {
                    listItem.Selected = true;
                    lblFunc = funcDefinitionTable.Rows[i]["func"].ToString();
                    lblFuncFormat = funcDefinitionTable.Rows[i]["format"].ToString();
                    lblDes = funcDefinitionTable.Rows[i]["description"].ToString();
                    lblExample = funcDefinitionTable.Rows[i]["Example"].ToString();
                }
            }

            // Parses the same XML again to build the JSON that client script reads.
            this.funcListJson = XmlToJson(this.FuncDefinitionXML);
        }

        public DataSet CXmlToDataSet(string xmlStr)
        {
                // Returns null for null or empty input, an empty DataSet when reading throws, and
                // otherwise a DataSet with one table per repeated element name.
                if (!string.IsNullOrEmpty(xmlStr))
                {
                    StringReader stream = null;
                    XmlTextReader reader = null;
                    try
                    {
                        DataSet xmlDS = new DataSet();
                        stream = new StringReader(xmlStr);
                        //XmlTextReader对象获取数据   
                        reader = new XmlTextReader(stream);
                        // With no resolver, the reader does not fetch DTDs or other external
                        // resources that the XML refers to.
                        reader.XmlResolver = null;
                        xmlDS.ReadXml(reader);
                        return xmlDS;
                    }
                    catch (Exception)
                    {
                        return new DataSet();
                    }
                    finally
                    {
                        // Closes the reader and the string reader it wraps once the DataSet has
                        // been read or reading has failed.
                        if (reader != null)
                        {
                            reader.Close();
                            stream.Close();
                            stream.Dispose();
                        }
                    }
                }
                return null;
        }

        public string XmlToJson(string funcXml)
        {
            string json = null;
            // Null or empty XML returns null; if the XML has no formula table, DtToJSON receives
            // null and returns an empty string.
            if (string.IsNullOrEmpty(funcXml))
            {
                return json;
            }
            var funcSet = CXmlToDataSet(funcXml);
            DataTable funcTable = funcSet.Tables["formula"];

            json = DtToJSON(funcTable);

            return json;
        }


        //这是Data协助结合Json字符串的函数
        public string DtToJSON(DataTable dt)
        {
            // Produces {"tableName":[{"col":"value",...},...]} with every value as a string; each
            // value is HTML-encoded first and then has backslash, CR, LF and tab escaped, so a"b\c
            // is written as a&quot;b\\c.
            string value = "";
            if (dt == null)
                return string.Empty;
            StringBuilder JsonString = new StringBuilder();
            JsonString.Append("{\"");
            JsonString.Append(dt.TableName.ToString());
            JsonString.Append("\":[");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                JsonString.Append("{");
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    JsonString.Append("\"");
                    JsonString.Append(dt.Columns[j].ColumnName);
                    JsonString.Append("\":\"");
                    value = dt.Rows[i][j].ToString(); ;
                    value = Server.HtmlEncode(value);
                    value = value.Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n").Replace("\t", "\\t");
                    JsonString.Append(value);

                    JsonString.Append("\",");
                }
                // Removes the comma after the row's last field before closing the object.
                JsonString.Remove(JsonString.Length - 1, 1);
                JsonString.Append("},");
            }

            // Removes the comma after the last row object before closing the array.
            JsonString.Remove(JsonString.Length - 1, 1);
            JsonString.Append("]");
            JsonString.Append("}");

            return JsonString.ToString();

        }


        /// <summary>
        /// ajax方式加载分类节点
        /// </summary>
        /// <param name="value">节点类型</param>
        /// <param name="data">已加载的节点（在清理函数缓存后取新的函数和公式时，在返回值里放置公式和函数的分类树）</param>
        /// <param name="subSys">子系统ID</param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod()]
        public List<TreeNodeInfo> LoadTreeNodes(string value, string data, string subSys)
        {
            // All three services come from the service factory on every call.
            IReportFormulaExtend formulaExtend = Aop.ServiceFactory.getService(typeof(IReportFormulaExtend)) as IReportFormulaExtend;
            IReportFormulaType formulaType = Aop.ServiceFactory.getService(typeof(IReportFormulaType)) as IReportFormulaType;
            IReportFormula formulaService = Aop.ServiceFactory.getService(typeof(IReportFormula)) as IReportFormula;

            // Starts from the enum's zero value; the real subsystem is parsed below.
            ReportSubSysDTO report = 0;
            List<ReportFormulaTypeDTO> listTree = new List<ReportFormulaTypeDTO>();

            // A null data argument is treated as empty, so the tree is built below.
            if (data == null)
            {
                data = "";
            }

            // The tree is built only when no nodes were passed in and a subsystem is named;
            // otherwise listTree stays empty and the method returns an empty list.
            if (data.Length==0  &&  subSys.Length>0)
            {

                List<string> typeList = new List<string>();

                try
                {
                    // Accepts an enum member name or a number; text that cannot be parsed falls
                    // back to Voucher.
                    report = (ReportSubSysDTO)Enum.Parse(typeof(ReportSubSysDTO), subSys);
                }
                catch (Exception)
                {
                    report = ReportSubSysDTO.Voucher;
                }

                listTree = formulaType.GetFormulaTypeBySubSysID(report);

                //增加外部注册的分类体系

                var extenList = formulaExtend.GetFormulaExtendBySubSys(report); 

                // Registered extensions add categories from other places to this subsystem's tree.
                if (extenList != null && extenList.Count > 0)
                {

                    foreach (var extend in extenList)
                    {
                        // A Model extension names another subsystem in PointId, parsed ignoring
                        // case, and adds only that subsystem's own categories.
                        if (extend.ExtendType == ReportFormulaExtendDTO.FormulaExtendType.Model)//模块
                        {
                            var exTreeList = formulaType.GetFormulaTypeOnlyBySubSysID((ReportSubSysDTO)Enum.Parse(typeof(ReportSubSysDTO), extend.PointId, true));

                            if (exTreeList != null)
                            { 
                                foreach (var exTree in exTreeList)
                                {
                                    // Skips categories that the DTO's equality says are already in
                                    // the list.
                                    if (!listTree.Contains(exTree))
                                    {
                                        listTree.Add(exTree);
                                    }
 
                                }
                            }
                        }
                        else if (extend.ExtendType == ReportFormulaExtendDTO.FormulaExtendType.Statement)//报表
                        {
                            // A Statement extension adds one category, fetched by the GUID in
                            // PointId; a PointId that is not a GUID is ignored.
                            if (PageCommon.IsGuidValidate(extend.PointId))
                            {
                                var exTree = formulaType.GetFormulaTypeByID((new Guid(extend.PointId)));

                                if (exTree != null)
                                {
                                    if (!listTree.Contains(exTree))
                                    {
                                        listTree.Add(exTree);
                                    }
                                }
                            }
                        }


                    }
                }
                // Type IDs are lower-cased and trimmed so that the formula match below ignores
                // case and surrounding spaces.
                foreach (ReportFormulaTypeDTO tree in listTree)
                {
                    typeList.Add(tree.TypeID.ToString().ToLower().Trim());
                }

                //增加函数到体系中去
                var formulaList = formulaService.GetAllFormula();
                // Each formula in a collected category becomes an end node, e.g. formula F1 in
                // type T1 gets ID "F1#T1#", parent "T1" and text "title(name)".
                foreach (var formula in formulaList)
                {
                    if (typeList.Contains(formula.TypeID.ToLower().Trim()))
                    {
                        var tree = new ReportFormulaTypeDTO();
                        tree.TypeID = (formula.FormulaId + "#" + formula.TypeID + "#");
                        tree.IdParent = (formula.TypeID);
                        tree.TypeName = formula.FormulaTitle + "(" + formula.FormulaName + ")";
                        tree.IsEndNode = 1;
                        listTree.Add(tree);
                    }

                }
            }

            List<TreeNodeInfo> nodeList = new List<TreeNodeInfo>();
            TreeNodeInfo input;



            // "root" requests the top level.
            if (value == "root")
            {
                value = "";
            }


            foreach (ReportFormulaTypeDTO tree in listTree)
            {
                if (value == "")
                {
                    // At the top level only category nodes (IsEndNode 0) at TypeLevel 1 or below
                    // are returned, so formula nodes never show there.
                    if (tree.IsEndNode == 0 && (tree.TypeLevel<=1)) //默认加载公式和函数分类前两层
                    {
                        input = new TreeNodeInfo();
                        input.Text = tree.TypeName;
                        input.Value = tree.TypeID;
                        // IsLeafNode queries the full type list again for every node added.
                        input.IsLeaf = IsLeafNode(tree.TypeID);
                        nodeList.Add(input);
                    }
                }
                else
                {
                    // Children are matched on an exact, case-sensitive IdParent, so a formula node
                    // appears under its type only if the casing matches.
                    if (tree.IdParent == value)
                    {
                        input = new TreeNodeInfo();
                        input.Text = tree.TypeName;
                        input.Value = tree.TypeID;
                        input.IsLeaf = IsLeafNode(tree.TypeID);
                        nodeList.Add(input);
                    }
                }


            }

            return nodeList;
        }


        /// <summary>
        /// 获取函数
        /// </summary>
        /// <param name="formulaId">函数ID</param>
        /// <returns>函数对像</returns>
        [AjaxPro.AjaxMethod()]
        public Formula GetFormula(string formulaId)
        {
            IReportFormula formulaService = Aop.ServiceFactory.getService(typeof(IReportFormula)) as IReportFormula;

            

            // formulaId must be GUID text, or the Guid constructor throws FormatException.
            ReportFormulaDTO formulaDP = formulaService.GetFormulaByID((new Guid(formulaId)));
            

            // Copies each DTO field into the nested Formula type that is returned to the caller.
            Formula formula = new Formula();
            formula.Example = formulaDP.Example;
            formula.FormulaCode = formulaDP.FormulaCode;
            formula.FormulaDescription = formulaDP.FormulaDescription;
            formula.FormulaFormat = formulaDP.FormulaFormat;
            formula.FormulaHelp = formulaDP.FormulaHelp;
            formula.FormulaId = formulaDP.FormulaId;
            formula.FormulaName = formulaDP.FormulaName;
            formula.FormulaTitle = formulaDP.FormulaTitle;
            formula.IsHasReference = formulaDP.IsHasReference;
            formula.ReferenceUrl = formulaDP.ReferenceUrl;
            formula.ShowIndex = formulaDP.ShowIndex;
            formula.TypeID = formulaDP.TypeID;
            
            return formula;
        }



        private string CreateXml(List<ReportFormulaDTO> formulaList)
        {
            StringBuilder result = new StringBuilder();
            result.Append("<formulas>");
            // Each formula fills the placeholders in this one-element template.
            string node = "<formula id='$id$' name='$name$' code='$code$' title='$title$' func='$func$' format='$format$' description='$description$'  select='$sel$' referenceurl='$referenceurl$' Example='$Example$' ></formula>";
            string formulaNode = "";
            int index = 0;
            foreach (ReportFormulaDTO formula in formulaList)
            {
                formulaNode = node.Replace("$id$", formula.FormulaId);
                formulaNode = formulaNode.Replace("$name$", formula.FormulaName);
                formulaNode = formulaNode.Replace("$code$", formula.FormulaCode);
                formulaNode = formulaNode.Replace("$title$", formula.FormulaTitle);
                formulaNode = formulaNode.Replace("$format$", formula.FormulaFormat);
                formulaNode = formulaNode.Replace("$description$", formula.FormulaDescription);
                // The func attribute takes FormulaHelp, which GetFuncDefinitionList shows as
                // lblFunc.
                formulaNode = formulaNode.Replace("$func$", formula.FormulaHelp);
                formulaNode = formulaNode.Replace("$Example$", formula.Example);
                // Only the first formula gets select='1', which GetFuncDefinitionList reads to
                // preselect that row.
                if (index == 0)
                {
                    formulaNode = formulaNode.Replace("$sel$", "1");
                }
                else
                {
                    formulaNode = formulaNode.Replace("$sel$", "");
                }
                // A reference URL is written only when the formula has a reference; otherwise the
                // attribute is empty.
                if (formula.IsHasReference)
                {
                    formulaNode = formulaNode.Replace("$referenceurl$", formula.ReferenceUrl);
                }
                else
                {
                    formulaNode = formulaNode.Replace("$referenceurl$", "");
                }
                result.Append(formulaNode);
                index++;
            }

            result.Append("</formulas>");

            return result.ToString();

        }






        private bool IsLeafNode(string typeID)
        {
            // Returns false when typeID matches the TypeID of any formula type, ignoring case, so
            // categories can be expanded; a composite formula ID such as "F1#T1#" matches no type
            // and comes out as a leaf.
            bool isLeaf = true;

            var service = Aop.ServiceFactory.getService(typeof(IReportFormulaType)) as IReportFormulaType;

            // Fetches the whole type list on every call and stops at the first match.
            var list = service.GetAllFormulaType();
            foreach (ReportFormulaTypeDTO typeDTO in list)
            {
                if (String.Compare(typeDTO.TypeID, typeID, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    isLeaf = false;
                    break;
                }
            }

            return isLeaf;
        }

        private bool IsTemplateNode(string typeId)
        {
            // An empty ID returns false without calling the service; otherwise it returns true
            // only when a Voucher template has exactly that TemplateID, compared with case.
            bool isTemplate = false;

            if (typeId == "") {
                return isTemplate;
            }

            var service = Aop.ServiceFactory.getService(typeof(ITemplateInterface)) as ITemplateInterface;

            var list = service.GetTemplateBasicByTable(ReportSubSysDTO.Voucher);
            foreach (ReportTemplateBasicDTO typeDTO in list)
            {
                if (typeDTO.TemplateID == typeId)
                {
                    isTemplate = true;
                    break;
                }
            }

            return isTemplate;
        }


        /// <summary>
        /// 函数类型XML
        /// </summary>
        public string FuncTypeXML
        {
            // GetFuncTypeList reads this value.
            get { return this._funcTypeXML; }
            set { this._funcTypeXML = value; }
        }


        /// <summary>
        /// 函数定义XML
        /// </summary>
        public string FuncDefinitionXML
        {
            // GetFuncDefinitionList reads this value; the host sets it before that call.
            get { return this._funcDefinitionXML; }
            set { this._funcDefinitionXML = value; }
        }
        private string _funcTypeXML;
        private string _funcDefinitionXML;

        /// <summary>
        /// 异步列出节点列表
        /// </summary>
        public string GetNodeList
        {
            // Backs the _NodeList field.
            get { return this._NodeList; }
            set { this._NodeList = value; }
        }
        /// <summary>
        /// 当前编辑框ID
        /// </summary>
        public string CurrentFormulaTextId
        {
            get
            {
                // The client ID lets script find the editing box.
                return this.formulaBox.ClientID;
            }
        }

        /// <summary>
        /// 当前编辑框文本值
        /// </summary>
        public string FormulaText
        {
            get { return this.formulaBox.Value; }
            set { this.formulaBox.Value = value; }
        }
        /// <summary>
        /// 自动选择函数
        /// </summary>
        public string DefalutSelFormula
        {
            // Backs __DefalutSelFormula.
            get { return this.__DefalutSelFormula; }
            set { this.__DefalutSelFormula = value; }
        }




        /// <summary>
        /// 按回调方式返回数据
        /// </summary>
        /// <returns>回调数据</returns>
        public string GetCallbackResult()
        {


            // eventType comes from RaiseCallbackEvent and is compared, ignoring case, with the
            // enum names, so "search:abc" takes the Search branch; each branch needs its event
            // attached by the host.
            if (String.Compare(this.eventType, CallType.FuncType.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {



                // The host returns formula XML for the chosen category key, and the client gets it
                // as JSON.
                return XmlToJson(this.clickFuncTypeEventHandler(this.queryString));

            }
            else if (String.Compare(this.eventType, CallType.Search.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Only element 1 of the returned array is used, and it must hold formula XML; the
                // JSON is also kept in funcListJson.
                string[] sRresult = this.funcSearchEventHandler(this.queryString);
                funcListJson = XmlToJson(sRresult[1]);
                return XmlToJson(sRresult[1]);
            }
            else if (String.Compare(this.eventType, CallType.Verify.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                string funcListXml = this.verifyFormulaEventHandler(this.queryString);
                // An empty string from the verify handler means the formula passed and is reported
                // as "true"; any other text is returned to the client as it is.
                if (funcListXml.Length < 1)
                {
                    return "true";
                }
                else
                {
                    return funcListXml;
                }
            }

            
            else
            {
                // With no recognised type, including when no argument with a colon has arrived,
                // the client receives null.
                return null;
            }
        }

        /// <summary>
        /// 客户端回调
        /// </summary>
        /// <param name="eventArgument">参数</param>
        public void RaiseCallbackEvent(string eventArgument)
        {
            //判断是不是为空（添加公式的话则不为空）    
            if (eventArgument != "" && eventArgument.IndexOf(":") != -1)
            {
                // Splits at the first colon only, so "Verify:a:b" gives type "Verify" and query
                // "a:b"; an argument that is empty or has no colon leaves both fields unchanged.
                this.eventType = eventArgument.Substring(0, eventArgument.IndexOf(":"));
                this.queryString = eventArgument.Substring(eventArgument.IndexOf(":") + 1);
            }
        }
        /// <summary>
        /// These fields hold the callback's type and query between RaiseCallbackEvent and
        /// GetCallbackResult.
        /// </summary>
        private string eventType;
        private string queryString;

        /// <summary>
        /// 函数对像
        /// </summary>
        public class Formula
        {
            /// <summary>
            /// GetFormula returns this plain field copy of a formula DTO; the string fields default
            /// to empty.
            /// </summary>
            public bool IsHasReference;
            public int ShowIndex;
            public string Example = "";
            public string FormulaCode = "";
            public string FormulaDescription = "";
            public string FormulaFormat = "";
            public string FormulaHelp = "";
            public string FormulaId = "";
            public string FormulaName = "";
            public string FormulaTitle = "";
            public string ReferenceUrl = "";
            public string TypeID = "";
        }
    }
}
