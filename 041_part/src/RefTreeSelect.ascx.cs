/*
 * Serves a popup tree for picking reference records. Page_Load reads the popup options from the
 * query string, checks the configured data source, and registers them as client-side JavaScript
 * arrays before scheduling initLeftTree. The browser then calls LoadTreeNodes or
 * LoadTreeNodesForMetaData through AjaxPro, once per level, passing the same options back. Each
 * call returns the children of one node, or the top level when the node value is "root".
 * LoadTreeNodes goes through GetNodesList to a builder for custom SQL, a single configured table
 * (with or without a level field) or a multi-table data set. The instance fields blnIsLelverDTO
 * and blnOnlyDisplayName are shared between the entry points and the builders.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Core;
using System.Web.Profile;
using System.Collections.Generic;
using AjaxPro;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Data;
/// <summary>
/// Exposes the [AjaxMethod] members of this class to client script under the namespace
/// CommonPage_RefTreeSelect, so the tree script calls LoadTreeNodes and LoadTreeNodesForMetaData
/// through that name.
/// </summary>
[AjaxPro.AjaxNamespace("CommonPage_RefTreeSelect")]
public class CommonPage_RefTreeSelect : System.Web.UI.UserControl
{
    /// <summary>
    /// Shown or hidden, and checked or unchecked, by Page_Load according to the refPopCover query
    /// value.
    /// </summary>
    protected CheckBox cbCover;
    /// <summary>
    /// Its ClientID is pushed into ClientButtonControl and DirectKeyControlButtons, and Page_Load
    /// gives it the initial focus.
    /// </summary>
    protected Button btnSelect;
    protected Button btnCancel;
    protected HtmlTable tbTreeSlect;

    #region 常量定义
    /// <summary>
    /// Both services are resolved once per control instance when the field initialisers run, before
    /// Page_Load or any Ajax method uses them.
    /// </summary>
    private IColumnSetService columnSetService = Ufida.T.EAP.Aop.ServiceFactory.getService<IColumnSetService>();
    private IRefSetService refSetService = Ufida.T.EAP.Aop.ServiceFactory.getService<IRefSetService>();
    /// <summary>
    /// Tab separator placed between a node's code and its name in the node text, and also sent as
    /// the fengefu node attribute so the client can split the two again.
    /// </summary>
    private string fengefu = "\t";
    private string strEndNodesIDs = string.Empty;

    /// <summary>
    /// Three-state flag set by Page_Load: true or false when refPopCover was given explicitly, null
    /// when it was absent or had any other value.
    /// </summary>
    private bool? blcover = null;
    /// <summary>
    /// Set to true by GetTreeNodelistByNoSqlData when the single-table result carries a filter path
    /// or the title contains "reporttype". The builders then read the isEndNode column. No shown
    /// code sets it back to false.
    /// </summary>
    private bool blnIsLelverDTO;
    /// <summary>
    /// Only Page_Load assigns this. NewGenerateTreeView, NewGenerateTreeViewWithoutLevel and the
    /// GetChildNodes methods read the field. GenerateTreeViewListWithLevel,
    /// GenerateTreeViewListWithOutLevel and ChangeDataRowToNode use the parameter passed down from
    /// the Ajax call instead.
    /// </summary>
    private bool blnOnlyDisplayName;
    #endregion
    #region 属性：插件化
    /// <summary>
    /// Casts the request profile to DefaultProfile; if the configured profile is another type, the
    /// cast throws InvalidCastException.
    /// </summary>
    protected new DefaultProfile Profile { get { return (DefaultProfile)Context.Profile; } }
    protected HttpApplication ApplicationInstance { get { return Context.ApplicationInstance; } }
    #endregion

    // 设置光标到指定的控件
    public static void setFocus(Control ctl)
    {
        // A control that is not yet placed on a page has no ClientScript manager, so nothing is
        // registered.
        if (ctl.Page != null)
        {
            string focusScript = @"document.getElementById('{0}').focus();";
            // The script key is the control's type plus "setfocus". Because ClientScriptManager
            // ignores a second registration with the same type and key, only the first control
            // focused this way during a request gets the focus call.
            ctl.Page.ClientScript.RegisterStartupScript(ctl.GetType(), "setfocus", string.Format(focusScript, ctl.ClientID), true);
        }
    }

    #region 控制器（事件方法）
    /// <summary>
    /// Reads every popup option from the query string (through PowerRequest) and turns it into
    /// client arrays. Everything runs inside one try, so a bad value ends the whole load in the
    /// page's exception handler.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            
            // Generates the AjaxPro client proxy for this type. Without it, the client tree cannot
            // call LoadTreeNodes.
            AjaxPro.Utility.RegisterTypeForAjaxNonDefaultScript(this.GetType());
            #region 参照配置参数处理................

            //是否显示可编辑复选框
            #region 是/否显示 可编辑复选框

            string blcoverstr = TQueryString("refPopCover").ToLower();
            // Comparison is done on the lower-cased value, so "True" also matches. "true" shows
            // the checkbox checked, "false" shows it unchecked, and any other value hides it.
            if (blcoverstr == "true")
            {
                blcover = true;
                this.cbCover.Style.Add("display", "");
                cbCover.Checked = true;
            }
            else if (blcoverstr == "false")
            {

                blcover = false;
                this.cbCover.Style.Add("display", "");
                cbCover.Checked = false;
            }
            else
            {
                blcover = null;
                this.cbCover.Style.Add("display", "none"); //停用
                cbCover.Checked = false;
            }
            #endregion

            // Receives the configured DataSourceName when the configuration is looked up below; it
            // is later used as the page title.
            string strRefDataSourceKey = string.Empty;
            #region 取页面QueryString参数值

            string strDataSourceKey = TQueryString("refDataSource");
            // Values arrive URL-encoded and are decoded before being written into client arrays or
            // used as keys.
            strDataSourceKey = Server.UrlDecode(strDataSourceKey);

            string strWhere = TQueryString("refWhere");
            strWhere = Server.UrlDecode(strWhere);

            string refText = TQueryString("refText");
            refText = Server.UrlDecode(refText);
            //弹出参照标题
            string strRefPopTitle = TQueryString("refRefPageTitle");
            strRefPopTitle = Server.UrlDecode(strRefPopTitle);

            //最大目录记录数，10000条以内
            string refMaxCount = TQueryString("refMaxCount");
            // Defaults to 10000. A positive refMaxCount replaces it: "500" gives 500, while "0" or
            // "-3" keep 10000. A non-numeric value makes int.Parse throw FormatException, which
            // goes to the outer catch.
            int intMaxCount = 10000;
            if (!string.IsNullOrEmpty(refMaxCount))
            {
                int intTempMaxCount = int.Parse(Server.UrlDecode(refMaxCount));
                if (intTempMaxCount > 0)
                {
                    intMaxCount = intTempMaxCount;
                }
            }
            //是否返回XML格式的带层级关系的树节点信息
            string blnPopXml = TQueryString("refPopXml");
            bool blBlnPopXml = false;
            // Appending string.Empty turns a null into "", so both a missing and an empty value
            // keep the default false. bool.Parse accepts only "true" or "false" in any case and
            // throws otherwise.
            if (blnPopXml + string.Empty != string.Empty)
            {
                blBlnPopXml = bool.Parse(blnPopXml);
            }

            //只返回最后一级
            string blnPopOnlySelectLastNode = TQueryString("refPopOnlySelectLastNode");
            bool blBlnPopOnlySelectLastNode = false;
            if (blnPopOnlySelectLastNode + string.Empty != string.Empty)
            {
                blBlnPopOnlySelectLastNode = bool.Parse(blnPopOnlySelectLastNode);
            }

            //字段显示只显示Name，不带Code值
            string strOnlyDisplayName = TQueryString("refPopOnlyDisplayName");
            if (!string.IsNullOrEmpty(strOnlyDisplayName))
            {
                blnOnlyDisplayName = bool.Parse(strOnlyDisplayName);
            }

            string strOnlyDisplayEndNode = TQueryString("refPopOnlyDisplayEndNode");
            if (strOnlyDisplayEndNode + string.Empty != string.Empty)
            {
                bool boolTmp = bool.Parse(strOnlyDisplayEndNode);
            }

            //自动关闭目录窗口
            string strPopAutoColse = TQueryString("refPopAutoClose");
            // Auto-close stays on unless the query explicitly passes a value that parses to false.
            bool blnPopAutoClose = true;
            if (strPopAutoColse + string.Empty != string.Empty)
            {
                blnPopAutoClose = bool.Parse(strPopAutoColse);
            }

            //是否多选
            string blnIsMultiSelect = TQueryString("refIsMultiMode");
            bool boolIsMulti = false;
            // The decoded raw string goes to IsTreeMultiMode, while its parsed form boolIsMulti
            // goes into ArrRefTreeSetData.
            blnIsMultiSelect = Server.UrlDecode(blnIsMultiSelect);
            if (blnIsMultiSelect + string.Empty != string.Empty)
            {
                boolIsMulti = bool.Parse(blnIsMultiSelect);
            }

            //查询场景处理
            string strRefCustomQueryLevel = TQueryString("refCustomQueryLevel");
            // Only a case-insensitive "true" sets the flag. Nothing is parsed here, so any other
            // value, including an empty one, gives false.
            bool bstrFlag = strRefCustomQueryLevel.ToLower() == "true" ? true : false;
            string refDataSourceSql = TQueryString("refDataSourceSql");
            bool IsCustomQueryDataSource = false;
            // Any non-empty refDataSourceSql switches the tree to the custom-query data source.
            // The flag is registered for the client below.
            if (refDataSourceSql + string.Empty != string.Empty)
            {
                IsCustomQueryDataSource = true;
            }
            #endregion

            UFTable Records;
            // The configuration is looked up only when neither custom SQL nor an explicit title
            // was supplied. In the other cases the data source key is not checked here; it is
            // first checked when LoadTreeNodes reaches GetTreeNodelistByNoSqlData.
            if (refDataSourceSql + string.Empty == string.Empty && strRefPopTitle == "")
            {
                Records = refSetService.GetRefSetTableByDataSourceKey(strDataSourceKey);
                //数据源的Key找不到，则提示
                if (Records == null || Records.DataTable == null || Records.DataTable.Rows.Count == 0)
                {
                    throw new Exception("请在Eap_RefSet表中配置参照树所需记录信息!");
                }
                // String.Concat maps a null or DBNull DataSourceName to "", so a blank column
                // leaves strRefDataSourceKey empty and the title unchanged.
                if (Records.DataTable.Rows[0]["DataSourceName"] + string.Empty != string.Empty)
                {
                    strRefDataSourceKey = Records.DataTable.Rows[0]["DataSourceName"].ToString();
                }
                else
                {
                    strRefDataSourceKey = "";
                }
            }

            //注册页面的JS需要的参数
            Page.ClientScript.RegisterArrayDeclaration("IsTreeMultiMode", "'" + blnIsMultiSelect + "'");
            // The select button then the cancel button, in that order, so their positions in
            // ClientButtonControl are 0 and 1.
            Page.ClientScript.RegisterArrayDeclaration("ClientButtonControl", "'" + btnSelect.ClientID + "'");
            Page.ClientScript.RegisterArrayDeclaration("ClientButtonControl", "'" + btnCancel.ClientID + "'");
            Page.ClientScript.RegisterArrayDeclaration("ArrRefTreeSetData", "'" + intMaxCount.ToString() + "'");

            //参照只显示末级
            Page.ClientScript.RegisterArrayDeclaration("ArrRefTreeSetData", "'" + blBlnPopOnlySelectLastNode.ToString() + "'");

            Page.ClientScript.RegisterArrayDeclaration("ArrRefTreeSetData", "'" + IsCustomQueryDataSource.ToString() + "'");

            //RefDataSource
            Page.ClientScript.RegisterArrayDeclaration("ArrRefTreeSetData", "'" + HttpUtility.JavaScriptStringEncode(strDataSourceKey.ToString()) + "'");
            //refWhere
            Page.ClientScript.RegisterArrayDeclaration("ArrRefTreeSetData", "'" + HttpUtility.JavaScriptStringEncode(strWhere.ToString().Replace("'", @"""")) + "'");
            Page.ClientScript.RegisterArrayDeclaration("ArrRefTreeSetData", "'" + HttpUtility.JavaScriptStringEncode(refText.ToString().Replace("'", @"""")) + "'");
            //RefOnlyDisplayName
            Page.ClientScript.RegisterArrayDeclaration("ArrRefTreeSetData", "'" + blnOnlyDisplayName.ToString() + "'");

            //接受从页面传递过来的查询场景是否带层级关系的标识
            Page.ClientScript.RegisterArrayDeclaration("ArrRefTreeSetData", "'" + bstrFlag.ToString() + "'");
            //ismultimode
            Page.ClientScript.RegisterArrayDeclaration("ArrRefTreeSetData", "'" + boolIsMulti.ToString() + "'");
            Page.ClientScript.RegisterArrayDeclaration("ArrRefTreeSetData", "'" + HttpUtility.JavaScriptStringEncode(refDataSourceSql.ToString().Replace("'", @"""")) + "'");

            // bool.ToString renders 'True' or 'False' with a capital letter. The Ajax methods
            // compare with ToLower() == "true", so the capital letter does no harm when these
            // values come back.
            Page.ClientScript.RegisterArrayDeclaration("IsReturnXmlFormat", "'" + blBlnPopXml.ToString() + "'");
            Page.ClientScript.RegisterArrayDeclaration("IsAutoClose", "'" + blnPopAutoClose.ToString() + "'");
            //DirectKeyControlButtons
            Page.ClientScript.RegisterArrayDeclaration("DirectKeyControlButtons", "'" + btnSelect.ClientID + "'");
            Page.ClientScript.RegisterArrayDeclaration("DirectKeyControlButtons", "'" + btnCancel.ClientID + "'");

            // An empty marker element that the client can test to see that this control's
            // registrations ran.
            Page.ClientScript.RegisterArrayDeclaration("TreeSelectUserControlLoadSuccess", "''");

            // When PowerRequest holds a request key for this page, its key and value strings are
            // registered together with IsSessionRequest = true, so the client has the same
            // parameters that TQueryString reads on the server.
            string strPowerRequestKey = PowerRequest.GetPowerRequestKey(this.Page);
            if (!string.IsNullOrEmpty(strPowerRequestKey))
            {
                Page.ClientScript.RegisterArrayDeclaration("IsSessionRequest", "true");
                Page.ClientScript.RegisterArrayDeclaration("SessionArrayURLKeys", PowerRequest.GetPowerRequestDicKeysString(this.Page));
                Page.ClientScript.RegisterArrayDeclaration("SessionArrayURLValues", PowerRequest.GetPowerRequestDicValuesString(this.Page));
            }
            #endregion

            // Schedules the client tree start-up once the page loads; it relies on the arrays
            // declared above being present.
            Page.ClientScript.RegisterStartupScript(this.GetType(), "initLeftTree", "initLeftTree();", true);

            //默认是“确认”按钮获取焦点，使得字段直接按Enter键可以确认
            setFocus(btnSelect);

            // The configured data source name becomes the window title.
            if (!string.IsNullOrEmpty(strRefDataSourceKey))
            {
                this.Page.Header.Title = strRefDataSourceKey;
            }

            // An explicit refRefPageTitle is assigned last, so it takes precedence. When a title
            // is given the configuration lookup is skipped anyway, and strRefDataSourceKey stays
            // empty.
            if (!string.IsNullOrEmpty(strRefPopTitle))
            {
                this.Page.Header.Title = strRefPopTitle;
            }

        }
        catch (Exception ex)
        {
            // Missing configuration, parse failures and service errors all end here and are
            // handled against this page instead of propagating.
            Ufida.T.LANVAVIA.Base.ExceptionHandler.ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(this.Page);
        }
    }
    #endregion
    #region  Ajax实现方法：--服务器方法
    /// <summary>
    /// Entry point for each tree expansion. The flags arrive as strings, and only a
    /// case-insensitive "true" counts. The node value loses any "Table:" prefix that
    /// GetLevelNodeInfo or GetTreeViewWithoutLevelMultleTree added, and "root" is mapped to "",
    /// which every builder treats as a request for the top level. The string arguments must not be
    /// null, because ToLower and IndexOf are called on them.
    /// </summary>
    [AjaxMethod]
    public List<TreeNodeInfo> LoadTreeNodes(string value, bool blnRunCustomQueryDataSource, string strRefDataSourceKey, string vWhere, string refText, string blnOnlyDisplayName, string blnPopOnlySelectLastNode, string sourcesql, string CustomQueryLevel)
    {
        bool blnOnlyDisplayNameValue = false;
        if (blnOnlyDisplayName.ToLower() == "true")
        {
            blnOnlyDisplayNameValue = true;
        }


        bool blnPopOnlySelectLastNodeValue = false;
        if (blnPopOnlySelectLastNode.ToLower() == "true")
        {
            blnPopOnlySelectLastNodeValue = true;
        }

        //EAP2.6的Ajax参数传递与VS2010不一致，替换参照过滤Where中的“，SQL中的“，否则参照过滤失效，数据空白
        if (vWhere != "") vWhere = vWhere.Replace("\"", "'");
        if (sourcesql != "") sourcesql = sourcesql.Replace("\"", "'");

        // Only a colon after the first character counts. "T1:42" becomes "42", while ":42" is left
        // unchanged because IndexOf returns 0.
        int ParentIndex = value.IndexOf(":");
        if (ParentIndex > 0)
        {
            // The substring starts at the colon, and TrimStart then removes it together with any
            // colons that follow: "T::5" becomes "5".
            value = value.Substring(ParentIndex, value.Length - ParentIndex);
            value = value.TrimStart(':');
        }

        if (value == "root")
        {
            return GetNodesList("", blnRunCustomQueryDataSource, strRefDataSourceKey, vWhere, refText, blnOnlyDisplayNameValue, blnPopOnlySelectLastNodeValue, sourcesql, CustomQueryLevel);
        }

        return GetNodesList(value, blnRunCustomQueryDataSource, strRefDataSourceKey, vWhere, refText, blnOnlyDisplayNameValue, blnPopOnlySelectLastNodeValue, sourcesql, CustomQueryLevel);
    }
    /// <summary>
    /// Same flag and value preparation as LoadTreeNodes, but for metadata trees. Only metaName
    /// "eap_dto" (any case) is handled: the top level runs rootSqlText, and a child level runs
    /// nodeSqlText with the node value substituted. Any other metaName returns null.
    /// </summary>
    [AjaxMethod]
    public List<TreeNodeInfo> LoadTreeNodesForMetaData(string value, bool blnRunCustomQueryDataSource, string strRefDataSourceKey,
     string vWhere, string refText, string blnOnlyDisplayName, string blnPopOnlySelectLastNode, string sourcesql, string CustomQueryLevel, string metaName, string rootSqlText, string nodeSqlText)
    {
        bool blnOnlyDisplayNameValue = false;
        if (blnOnlyDisplayName.ToLower() == "true")
        {
            blnOnlyDisplayNameValue = true;
        }


        bool blnPopOnlySelectLastNodeValue = false;
        if (blnPopOnlySelectLastNode.ToLower() == "true")
        {
            blnPopOnlySelectLastNodeValue = true;
        }

        //EAP2.6的Ajax参数传递与VS2010不一致，替换参照过滤Where中的“，SQL中的“，否则参照过滤失效，数据空白
        if (vWhere != "") vWhere = vWhere.Replace("\"", "'");
        if (sourcesql != "") sourcesql = sourcesql.Replace("\"", "'");

        int ParentIndex = value.IndexOf(":");
        if (ParentIndex > 0)
        {
            value = value.Substring(ParentIndex, value.Length - ParentIndex);
            value = value.TrimStart(':');
        }

        if (metaName.ToLower() == "eap_dto")
        {
            if (value == "root")
            {
                return GetMetaDataForDTO("",  rootSqlText);
            }

            return GetMetaDataForDTO(value, nodeSqlText);
        }

        return null;
    }

    /// <summary>
    /// Builds DTO metadata nodes. For the top level, each row of sqlText (columns title, id, name)
    /// becomes an expandable node with text "name&lt;tab&gt;title" and value id. For a child level,
    /// each property row becomes a node: DTO and DTO-collection properties are expandable, other
    /// properties are leaves.
    /// </summary>
    private List<TreeNodeInfo> GetMetaDataForDTO(string value,  string sqlText)
    {
        string Name = "";
        string isendnode = string.Empty;
        DataTable retTable = null;

        List<TreeNodeInfo> nodelist = new List<TreeNodeInfo>();

        //当沿着根节点一层一层下推的时候，采用下面代码
        if (value == "")
        {
            // The SQL is passed in the second argument position, which GetTreeNodelistByNoSqlData
            // fills with refText, with an empty data source key and empty filter.
            UFTable table = refSetService.GetRefSelectTreeTable("", sqlText,"",false);
            retTable = table.DataTable;
            string code = "";
            string text = "";
            string id = string.Empty;
            foreach (System.Data.DataRow dr in retTable.Rows)
            {
                // Concatenating with string.Empty turns DBNull into "", so a null title or id
                // gives an empty string rather than an exception.
                text = String.Concat(dr["title"], string.Empty) != string.Empty ? dr["title"].ToString() : "";
                code = String.Concat(dr["id"], string.Empty) != string.Empty ? dr["id"].ToString() : "";
                Name = dr["name"].ToString();
                isendnode = "False";
                // Looked up as "ID" while the same column is read as "id" above; DataRow lookup
                // ignores case when the name is unique, so both read the same value, which becomes
                // the ValueID attribute.
                id = dr["ID"].ToString();
                // Uses a literal tab, the same character as fengefu, so the client splits these
                // nodes just like coded nodes.
                text = Name + "\t" + text;
                TreeNodeInfo node = GetLevelNodeInfo(text, false, code, "", isendnode, id, Name);

                if (isendnode == string.Empty)
                {
                    node.IsLeaf = true;
                }
                if (null != node)
                {
                    nodelist.Add(node);
                }
            }
        }
        else
        {
            // nodeSqlText needs a {0} placeholder for the node value, and single quotes in the
            // value are doubled first: O'Neil is inserted as O''Neil. Any other brace in the
            // template makes string.Format throw FormatException.
            sqlText = string.Format(sqlText, value.Replace("'", "''"));
            UFTable table = refSetService.GetRefSelectTreeTable("", sqlText, "", false);
            // When the formatted SQL contains "--", the text after it is read as
            // "dtoName:assemblyName". If the first result row's dtoName matches (ignoring case), a
            // copy of that row is appended as an extra DTO-typed property pointing at the named
            // DTO. The text must contain a colon and the result must have at least one row, or
            // indexing throws.
            bool isDTOSchemeMetaData = sqlText.Contains("--");
            if (isDTOSchemeMetaData)
            {
                int index = sqlText.IndexOf("--");
                string dtoName = "";
                string defaultAssemblyName = "";
                string nodeText = sqlText.Substring(index + 2);
                dtoName = nodeText.Split(':')[0];
                defaultAssemblyName = nodeText.Split(':')[1];

                if (dtoName.ToLower() == table.DataTable.Rows[0]["dtoName"].ToString().ToLower())
                {
                    DataRow newRow = table.DataTable.NewRow();
                    foreach (DataColumn column in table.DataTable.Columns)
                    {
                        newRow[column] = table.DataTable.Rows[0][column].ToString();
                    }
                    //把新行添加到表中
                    table.DataTable.Rows.Add(newRow);

                    string newPropertyID = Guid.NewGuid().ToString();
                    string newPropertyName = defaultAssemblyName;
                    string newPropertyTitle = defaultAssemblyName;
                    string newPropertyType = "DTO";
                    string newRelationType = "0";

                    // The condition is true whenever "dto" appears anywhere in the name, and then
                    // the last three characters are removed: "OrderDto" gives the property name
                    // and title "Order".
                    if (defaultAssemblyName.ToLower().LastIndexOf("dto") != -1)
                    {
                        newPropertyName = newPropertyName.Substring(0, newPropertyName.Length - 3);
                        newPropertyTitle = newPropertyTitle.Substring(0, newPropertyTitle.Length - 3);
                    }

                    newRow["propertyID"] = newPropertyID;
                    newRow["propertyName"] = newPropertyName;
                    newRow["propertyTitle"] =newPropertyTitle;
                    newRow["propertyType"] =newPropertyType;
                    newRow["relationType"] = newRelationType;
                    newRow["name"] = defaultAssemblyName;

                    // Looks up the named DTO to fill idToDTO, Title and tableName on the appended
                    // row. Quotes are doubled, and at least one matching row must exist, because
                    // Rows[0] is read directly.
                    string dtosql = "select ID,Name,Title,TableName from eap_DTO where Name = '{0}'";
                    dtosql = string.Format(dtosql, defaultAssemblyName.Replace("'", "''"));

                    DataTable dataTable = refSetService.GetRefSelectTreeTable("", dtosql, "", false).DataTable;
                    string dtoID = dataTable.Rows[0]["id"].ToString();
                    string dtoTitle = dataTable.Rows[0]["title"].ToString();
                    string dtoTablename = dataTable.Rows[0]["tableName"].ToString();
                    newRow["idToDTO"] = dtoID;
                    newRow["Title"] = dtoTitle;
                    newRow["tableName"] = dtoTablename;
                }
            }
            retTable = table.DataTable;

            //当进行数据刷新的时候，采用下面代码
            string id = "";
            string propertyTitle = "";
            // Each property row becomes one node. DTO and DTO-collection types get a DTO-type
            // suffix and are expandable; every other type is an end node. The node value is
            // idToDTO, so expanding a DTO property later runs nodeSqlText with that id.
            foreach (System.Data.DataRow dr in retTable.Rows)
            {
                id = String.Concat(dr["idToDTO"], string.Empty) != string.Empty ? dr["idToDTO"].ToString() : "";
                propertyTitle = String.Concat(dr["propertyTitle"], string.Empty) != string.Empty ? dr["propertyTitle"].ToString() : "";
                Name = dr["propertyName"].ToString();
                string fieldType = dr["propertyType"].ToString().ToLower();

                if (fieldType == "dto" || fieldType == "dtocollection")
                {
                    isendnode = "False";
                }
                else
                {
                    isendnode = "True";
                }

                string pid = dr["propertyID"].ToString();
                if (fieldType == "dto" || fieldType == "dtocollection")
                {
                    propertyTitle = Name + "\t" + propertyTitle + "[DTO类型]";
                }
                else
                {
                    propertyTitle = Name + "\t" + propertyTitle;
                }

                // For properties that are not DTOs, idToDTO is usually empty, so the node value is
                // "" and the property ID travels only in the ValueID attribute.
                TreeNodeInfo node = GetLevelNodeInfo(propertyTitle, false, id, "", isendnode, pid, Name);
                if (fieldType == "dto" || fieldType == "dtocollection")
                {
                    node.IsLeaf = false;
                }
                else
                {
                    node.IsLeaf = true;
                }

                if (null != node)
                {
                    nodelist.Add(node);
                }
            }
        }

        return nodelist;
    }
    #endregion
    #region///////////////////////利用AJax实现层次树结构////////////////////////////////
    /// <summary>
    /// Chooses the data path. In custom-query mode, CustomQueryLevel must parse as a bool or
    /// bool.Parse throws; in the other mode it is ignored. The configured path always passes true
    /// for only-end-node.
    /// </summary>
    public List<TreeNodeInfo> GetNodesList(string value, bool blnRunCustomQueryDataSource, string strRefDataSourceKey, string vWhere, string refText, bool blnOnlyDisplayName, bool blnPopOnlySelectLastNode, string sourcsql, string CustomQueryLevel)
    {
        if (blnRunCustomQueryDataSource)
        {
            bool blnRefCustomQueryLevel;
            blnRefCustomQueryLevel = bool.Parse(CustomQueryLevel);
            return GetCustomQueryTreeNodesList(sourcsql, vWhere, value, blnRefCustomQueryLevel);
        }
        else
        {
            return GetTreeNodelistByNoSqlData(strRefDataSourceKey, refText, vWhere, true, blnOnlyDisplayName, blnPopOnlySelectLastNode, value);

        }

    }
    /// <summary>
    /// Runs the custom SQL clause with the filter, then renames ID to Value and NAME to Text, and
    /// copies Code into a new TCode column, so the rows fit the column names the builders expect.
    /// The result set must contain a Code column. With levels, parent-child links come from
    /// IdParent; without levels, the rows form a flat list.
    /// </summary>
    private List<TreeNodeInfo> GetCustomQueryTreeNodesList(string strDataSourceSqlClause, string strWhere, string value, bool blnRefCustomQueryLevel)
    {
        List<TreeNodeInfo> nodelist = new List<TreeNodeInfo>();

        UFTable Records = null;
        Records = refSetService.GetDataFromCustomQueryClause(strDataSourceSqlClause, null, strWhere, null, 0, 0, true, null);


        //修改查询场景DataTable中的列名，以符合树形展现的默认的列名要求
        foreach (System.Data.DataColumn dc in Records.DataTable.Columns)
        {
            // The comparison is done on the upper-cased name, so "id" or "Id" are renamed too.
            // Renaming a column does not change the collection, so it is allowed inside the
            // foreach.
            if (string.Compare(dc.ColumnName.ToUpper(), "ID") == 0)
            {
                dc.ColumnName = "Value";
            }
            if (string.Compare(dc.ColumnName.ToUpper(), "NAME") == 0)
            {
                dc.ColumnName = "Text";
            }
        }
        #region  如果只是级次关系，则不定义子节点，只是根节点，等需要加载子树时再手动查询

        DataTable dt = Records.DataTable;
        dt.Columns.Add("TCode", typeof(string));
        foreach (System.Data.DataRow row in dt.Rows)
        {
            row["TCode"] = row["Code"].ToString();
        }
        // Marks the copied TCode values as unchanged, so that row states reflect the loaded data
        // only.
        dt.AcceptChanges();

        if (blnRefCustomQueryLevel)
        {
            // Adding "ID" again works because the original ID column is now named Value. The copy
            // supplies the ValueID that NewGenerateTreeView reads from dr["ID"].
            dt.Columns.Add("ID", typeof(string));
            foreach (System.Data.DataRow row in dt.Rows)
            {
                row["ID"] = row["Value"].ToString();
            }
            return NewGenerateTreeView(Records.DataTable, "", value);
        }
        else
        {
            return NewGenerateTreeViewWithoutLevel(Records.DataTable, null, false, value);
        }
        #endregion

    }
    /// <summary>
    /// Flat builder. A top-level request turns every row into a node; a child request returns only
    /// rows whose IdParent equals the value, ignoring case. strisEndNode is declared outside the
    /// loop, so with blnIsLelverDTO false it stays "" and every top-level node is marked as a leaf.
    /// </summary>
    private List<TreeNodeInfo> NewGenerateTreeViewWithoutLevel(DataTable dt, string strTreeTitle, bool blnAddData, string value)
    {
        string strCode = "";
        string strisEndNode = string.Empty;
        List<TreeNodeInfo> nodelist = new List<TreeNodeInfo>();

        //当沿着根节点一层一层下推的时候，采用下面代码
        if (value == "")
        {
            string id = "";
            string strName = "";
            string TableName = string.Empty;
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                strName = String.Concat(dr["Text"], string.Empty) != string.Empty ? dr["Text"].ToString() : "";
                id = String.Concat(dr["Value"], string.Empty) != string.Empty ? dr["Value"].ToString() : "";
                strCode = dr["TCode"].ToString();
                if (blnIsLelverDTO)
                {
                    strisEndNode = dr["isEndNode"].ToString();

                    TableName = dr["ID"].ToString();
                }
                // The code is put in front of the name unless it is empty or only names are
                // wanted: TCode "01" with Text "Cash" gives "01<tab>Cash".
                if (!string.IsNullOrEmpty(strCode) && !blnOnlyDisplayName)
                {
                    strName = strCode + fengefu + strName;
                }
                TreeNodeInfo node = GetLevelNodeInfo(strName, false, id, "", strisEndNode, TableName, strCode);
                if (strisEndNode == string.Empty)
                {
                    node.IsLeaf = true;
                }
                if (null != node)
                {
                    nodelist.Add(node);
                }
            }
        }
        else
        {
            //当进行数据刷新的时候，采用下面代码
            string parentid = value;
            string id = "";
            string parent = "";
            string strName = "";
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                id = String.Concat(dr["Value"], string.Empty) != string.Empty ? dr["Value"].ToString() : "";
                parent = String.Concat(dr["IdParent"], string.Empty) != string.Empty ? dr["IdParent"].ToString() : "";
                // Rows with an empty IdParent are never returned as children, whatever the
                // requested value is.
                if (parent + string.Empty != string.Empty && string.Compare(parent, parentid, true) == 0)
                {
                    strName = String.Concat(dr["Text"], string.Empty) != string.Empty ? dr["Text"].ToString() : "";
                    strCode = dr["TCode"].ToString();
                    if (blnIsLelverDTO)
                    {
                        strisEndNode = dr["isEndNode"].ToString();
                    }
                    string TableName = dr["ID"].ToString();

                    if (!string.IsNullOrEmpty(strCode) && !blnOnlyDisplayName)
                    {
                        strName = strCode + fengefu + strName;
                    }
                    TreeNodeInfo node = GetLevelNodeInfo(strName, false, id, "", strisEndNode, TableName, strCode);
                    if (null != node)
                    {
                        nodelist.Add(node);
                    }
                }
            }
        }

        return nodelist;
    }
    /// <summary>
    /// Builds a tree from self-referencing rows. A top-level request returns rows with an empty
    /// IdParent; a child request returns rows whose IdParent equals the value, ignoring case. The
    /// node value is the Value column, so expanding a node sends that value back here as the parent
    /// to match.
    /// </summary>
    private List<TreeNodeInfo> NewGenerateTreeView(DataTable dt, string strTreeTitle, string value)
    {

        List<TreeNodeInfo> nodelist = new List<TreeNodeInfo>();
        string id = "";
        string Parentid = "";
        string strName = "";
        string strCode = "";
        string strisEndNode = string.Empty;
        //当沿着根节点一层一层下推的时候，采用下面代码
        if (value == "")
        {
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                Parentid = String.Concat(dr["IdParent"], string.Empty) != string.Empty ? dr["IdParent"].ToString() : "";
                if (Parentid + string.Empty == string.Empty)
                {
                    strName = String.Concat(dr["Text"], string.Empty) != string.Empty ? dr["Text"].ToString() : "";
                    id = String.Concat(dr["Value"], string.Empty) != string.Empty ? dr["Value"].ToString() : "";
                    strCode = dr["TCode"].ToString();
                    if (blnIsLelverDTO)
                    {
                        strisEndNode = dr["isEndNode"].ToString();
                    }
                    string strclientid = dr["ID"].ToString();
                    if (!string.IsNullOrEmpty(strCode) && !blnOnlyDisplayName)
                    {
                        strName = strCode + fengefu + strName;
                    }
                    TreeNodeInfo node = GetLevelNodeInfo(strName, false, id, "", strisEndNode, strclientid, strCode);
                    if (null != node)
                    {
                        nodelist.Add(node);
                    }
                }
            }
        }
        else
        {
            //当进行数据刷新的时候，采用下面代码
            string parentid = value;
            string id1 = "";
            string parent = "";
            string strName1 = "";
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                if (String.Concat(dr["Value"], string.Empty) != string.Empty)
                {
                    id1 = dr["Value"].ToString();
                }

                parent = String.Concat(dr["IdParent"], string.Empty) != string.Empty ? dr["IdParent"].ToString() : "";
                if (parent + string.Empty != string.Empty && string.Compare(parent, parentid, true) == 0)
                {
                    strName1 = String.Concat(dr["Text"], string.Empty) != string.Empty ? dr["Text"].ToString() : "";
                    id = String.Concat(dr["Value"], string.Empty) != string.Empty ? dr["Value"].ToString() : "";
                    strCode = dr["TCode"].ToString();
                    if (blnIsLelverDTO)
                    {
                        strisEndNode = dr["isEndNode"].ToString();
                    }
                    string strclientid = dr["ID"].ToString();

                    if (!string.IsNullOrEmpty(strCode) && !blnOnlyDisplayName)
                    {
                        strName1 = strCode + fengefu + strName1;
                    }
                    TreeNodeInfo node = GetLevelNodeInfo(strName1, false, id, "", strisEndNode, strclientid, strCode);
                    if (null != node)
                    {
                        nodelist.Add(node);
                    }
                }
            }
        }

        return nodelist;
    }
    /// <summary>
    /// 层次化的参照，层次关系不是自关联，而是用工具栏关联到基表中的Name或者Code字段的。（SQL查询场景的层次参照）
    /// 获得数据来源的数据集，与无层次关系的唯一区别，在于本方法中编写获得层次关系的子节点方法
    /// </summary>
    /// <param name="strRefDataSourceKey"></param>
    /// <param name="strWhere"></param>
    /// <param name="blnRefPopOnlyDisplayEndNode"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    private List<TreeNodeInfo> GetTreeNodelistByNoSqlData(string strRefDataSourceKey, string refText, string strWhere, bool blnRefPopOnlyDisplayEndNode, bool blnOnlyDisplayName, bool blnPopOnlySelectLastNode, string value)
    {

        // Reads the reference configuration again on every Ajax call and throws when the key has
        // no row. The first row decides the path: a non-empty CategoryData selects the multi-table
        // path, a non-empty TreeLevelGradeField selects level building, and DataSourceName
        // supplies the title.
        UFTable Records = refSetService.GetRefSetTableByDataSourceKey(strRefDataSourceKey);
        //数据源的Key找不到，则提示
        if (Records == null || Records.DataTable == null || Records.DataTable.Rows.Count == 0)
        {
            throw new Exception("请在Eap_RefSet表中配置参照树所需记录信息!");
        }

        object objIsMultiTreeTable = Records.DataTable.Rows[0]["CategoryData"];
        bool isMultiTreeTable = false;
        if (objIsMultiTreeTable + string.Empty != string.Empty)
        {
            isMultiTreeTable = true;
            string strisMultiTableName = objIsMultiTreeTable.ToString();
        }

        //早期参照创建使用字段TreeLevelGradeField，表示该参照用那个字段描述层级关系，后来新创建的参照都使用的RelationCodeField
        object objRefLevelField = Records.DataTable.Rows[0]["TreeLevelGradeField"];
        bool blIsLelverDefine = false;
        if (objRefLevelField + string.Empty != string.Empty)
        {
            blIsLelverDefine = true;
        }

        string TreeTitle = string.Empty;
        TreeTitle = String.Concat(Records.DataTable.Rows[0]["DataSourceName"], string.Empty) != string.Empty ? Records.DataTable.Rows[0]["DataSourceName"].ToString() : "";
        if (!isMultiTreeTable)
        {
            // Single-table path. The result table's Namespace carries the filter path that is
            // checked just below.
            UFTable dtTable = refSetService.GetRefSelectTreeTable(strRefDataSourceKey, refText, strWhere, blnRefPopOnlyDisplayEndNode);


            string strRefFilterpath = dtTable.DataTable.Namespace;
            string strCorporationFilter = "";


            //在此考虑参照中的过滤主路径
            #region  在此考虑参照中的过滤主路径

            //如果过滤主路径不为空
            if (!string.IsNullOrEmpty(strRefFilterpath) || TreeTitle.ToLower().IndexOf("reporttype") >= 0)
            {
                // Once set, this field also changes how the other builders on this instance treat
                // end nodes.
                blnIsLelverDTO = true;
            }

            #endregion
            if (blIsLelverDefine)
            {
                // strCorporationFilter is always "" at this point, so only the key is tested. For
                // that key it becomes the key itself and is passed as strTreeTitle, which switches
                // GenerateTreeViewListWithLevel into its special branch.
                if (strRefDataSourceKey == "MarketingOrganOnlyTree" && strCorporationFilter == "")
                {
                    strCorporationFilter = strRefDataSourceKey;
                }
                return GenerateTreeViewListWithLevel(dtTable.DataTable, strCorporationFilter, blnOnlyDisplayName, blnPopOnlySelectLastNode, value, blnIsLelverDTO);
            }
            else
            { //参照主表记录，没有层次树

                //树节点描述信息的构建
                return GenerateTreeViewListWithOutLevel(dtTable.DataTable, strCorporationFilter, blnOnlyDisplayName, blnPopOnlySelectLastNode, value);
            }
        }
        else
        { //参照多表的GetRefSelectTreeTable方法重载，主表名，多表名，主表的查询字符串，多表的查询字符串。
            // The data set tables are used by position: 0 holds the left (root) rows, 1 the child
            // rows, and 2 and 3 hold the allowed IDs that filter tables 0 and 1 respectively.
            DataSet dts = refSetService.GetRefSelectTreeDataSet(strRefDataSourceKey, refText, strWhere, blnRefPopOnlyDisplayEndNode);

            string parentid = value;
            if (parentid == "")
            { //多表跟节点仅仅仅显示多表的根节点
                // A top-level request shows only the root rows of table 0, each value prefixed
                // with that table's name.
                return GetTreeViewWithoutLevelMultleTree(dts.Tables[0], "", true, blnOnlyDisplayName, dts.Tables[2]);
            }
            else
            {
                if (blIsLelverDefine)
                {
                    // parentid has already had its "Table:" prefix removed by LoadTreeNodes, so it
                    // is the bare value of the clicked node.
                    return GetChildNodesListWithLevel(dts.Tables[1], dts.Tables[0].TableName, parentid, dts.Tables[3]);
                }
                else
                {
                    return GetChildNodesNoLevel(dts.Tables[1], dts.Tables[0].TableName, parentid, dts.Tables[3]);
                }
            }
        }
    }
    /// <summary>
    /// 多表后续参照服务器端请求方法
    /// </summary>
    /// <param name="dt"></param>
    /// <param name="tablename"></param>
    /// <param name="parentid"></param>
    /// <returns></returns>
    private List<TreeNodeInfo> GetChildNodesNoLevel(DataTable dt, string tablename, string parentid, DataTable turetable)
    {
        List<TreeNodeInfo> nodelist = new List<TreeNodeInfo>();
        string strCode = "";
        TreeNodeInfo node = null;

        int k;
        // Walks backwards so that removing row k does not shift a row that has not been checked
        // yet.
        for (k = dt.Rows.Count - 1; k >= 0; k--)
        {
            if (!(CheckRowInThisTable(dt.Rows[k], turetable)))
                dt.Rows.Remove(dt.Rows[k]);
        }
        if (dt.Rows.Count == 0) return nodelist;

        foreach (System.Data.DataRow dr in dt.Rows)
        {
            string strisEndNode;
            
                string id;
                string text;
                // Rows.Remove detaches rows, so this only skips rows that were already marked
                // Deleted in the data set that was passed in.
                if (dr.RowState != DataRowState.Deleted)
                {
                    if (String.Concat(dr["RelationCodeField"], string.Empty) != string.Empty)
                    {
                        // The second comparison strips braces from the row value: "{AB12}" matches
                        // a parentid of "ab12".
                        if (string.Compare(dr["RelationCodeField"].ToString().ToUpper(), parentid.ToUpper(), true) == 0 ||
                            string.Compare(dr["RelationCodeField"].ToString().Replace("{", "").Replace("}", "").ToUpper(), parentid.ToUpper(), true) == 0)
                        {
                            id = String.Concat(dr["Value"], string.Empty) != string.Empty ? dr["Value"].ToString() : "";
                            text = String.Concat(dr["Text"], string.Empty) != string.Empty ? dr["Text"].ToString() : "";
                            strCode = dr["TCode"].ToString();
                            strisEndNode = dr["isEndNode"].ToString();

                            string ClientID = dr["ID"].ToString();
                            if (!string.IsNullOrEmpty(strCode) && !blnOnlyDisplayName)
                            {
                                text = strCode + fengefu + text;
                            }
                            node = GetLevelNodeInfo(text, false, id, dt.TableName, strisEndNode, ClientID, strCode);

                            if (null != node)
                            {
                                node.Attributes.Add("IsRightTree", true);
                                nodelist.Add(node);
                            }
                        }
                    }
                }
        }

        return nodelist;

    }
    /// <summary>
    /// Two-stage lookup in the child table after the same ID filter. First, top-level child rows
    /// (empty IdParent) whose RelationCodeField matches parentid give the first level under a
    /// left-tree node. If none match, parentid is treated as a child-row value, and rows whose
    /// IdParent equals it are returned, which expands a node deeper in the right tree.
    /// </summary>
    private List<TreeNodeInfo> GetChildNodesListWithLevel(DataTable dt, string tablename, string parentid, DataTable turetable)
    {
        List<TreeNodeInfo> nodelist = new List<TreeNodeInfo>();
        string strCode = "";
        TreeNodeInfo node = null;

        int k;
        for (k = dt.Rows.Count - 1; k >= 0; k--)
        {
            if (!(CheckRowInThisTable(dt.Rows[k], turetable)))
                dt.Rows.Remove(dt.Rows[k]);
        }
        if (dt.Rows.Count == 0) return nodelist;

        foreach (System.Data.DataRow dr in dt.Rows)
        {
            
            string strisEndNode;
            
            string id;
            string text;
            if (dr.RowState != DataRowState.Deleted)
            {
                if (String.Concat(dr["RelationCodeField"], string.Empty) != string.Empty && String.Concat(dr["IdParent"], string.Empty) == string.Empty)
                {
                    if (parentid + string.Empty != string.Empty)
                    {

                        if (string.Compare(dr["RelationCodeField"].ToString().ToUpper(), parentid.ToUpper(), true) == 0 ||
                            string.Compare(dr["RelationCodeField"].ToString().Replace("{", "").Replace("}", "").ToUpper(), parentid.ToUpper(), true) == 0)
                        {
                            id = String.Concat(dr["Value"], string.Empty) != string.Empty ? dr["Value"].ToString() : "";
                            text = String.Concat(dr["Text"], string.Empty) != string.Empty ? dr["Text"].ToString() : "";
                            strCode = dr["TCode"].ToString();
                            strisEndNode = dr["isEndNode"].ToString();
                            string ClientID = dr["ID"].ToString();
                            if (!string.IsNullOrEmpty(strCode) && !blnOnlyDisplayName)
                            {

                                text = strCode + fengefu + text;
                            }
                            node = GetLevelNodeInfo(text, false, id, dt.TableName, strisEndNode, ClientID, strCode);
                            // Only isEndNode "1" makes a leaf; "0", an empty value or any other
                            // value leaves the node expandable.
                            if (strisEndNode == "1")
                            {
                                node.IsLeaf = true;
                            }
                            else
                            {
                                node.IsLeaf = false;
                            }

                            if (null != node)
                            {
                                node.Attributes.Add("IsRightTree",true);

                                nodelist.Add(node);
                            }
                        }

                    }
                    //循环完整个数据表，还没有构建相关的关系，则直接根据根路径描述直接构建结构
                   
                }
            
            }
        }
        // Reached when the clicked node is itself a child row, so no RelationCodeField matched.
        if (nodelist.Count == 0)
        {
            //当进行数据刷新的时候，采用下面代码
            string wheretable = parentid;
            string id = "";
            string parent = "";
            string text = "";

            foreach (System.Data.DataRow dr in dt.Rows)
            {
                id = String.Concat(dr["Value"], string.Empty) != string.Empty ? dr["Value"].ToString() : "";
                parent = String.Concat(dr["IdParent"], string.Empty) != string.Empty ? dr["IdParent"].ToString() : "";

                if (parent + string.Empty != string.Empty)
                    if (string.Compare(parent, parentid, true) == 0 || string.Compare(parent.Replace("{", "").Replace("}", ""), parentid, true) == 0)
                    {

                        text = String.Concat(dr["Text"], string.Empty) != string.Empty ? dr["Text"].ToString() : "";

                        strCode = dr["TCode"].ToString();
                        string strisEndNode = dr["isEndNode"].ToString();
                        string ClientID = dr["ID"].ToString();
                        if (!string.IsNullOrEmpty(strCode) && !blnOnlyDisplayName)
                        {
                            text = strCode + fengefu + text;
                        }
                        node = GetLevelNodeInfo(text, false, id, dt.TableName, strisEndNode, ClientID, strCode);

                        if (strisEndNode == "1")
                        {
                            node.IsLeaf = true;
                        }
                        else
                        {
                            node.IsLeaf = false;
                        }
                        // The indexer sets or overwrites the IsRightTree entry as the string
                        // "true".
                        node.Attributes["IsRightTree"] = "true";
                        nodelist.Add(node);
                    }
            }
        }
        return nodelist;

    }

    /// <summary>
    /// 构建指定节点ID的节点树信息，前台节点信息的内容与方法定义在：Scripts/umpTreeReference.js
    /// <param name="strCode">目录节点ID值信息</param>
    /// <param name="strTableName"></param>
    /// </summary>
    /// <returns></returns>
    private TreeNodeInfo GetLevelNodeInfo(string strName, bool expanded, string strCode,
                          string strTableName, string strIsEndNode, string strID, string strTCode)
    {
        // The node text is trimmed, and the value is the trimmed code. When a table name is given
        // the value becomes "Table:code": table "T1" with code "42" gives "T1:42", and
        // LoadTreeNodes strips "T1:" when that node is expanded. The untrimmed text, the end-node
        // flag, the row ID, the separator and the bare code go into attributes for the client.
        TreeNodeInfo node = new TreeNodeInfo();
        string displayValue = strName.Trim();
        node.Text = displayValue;
        node.Value = strCode.Trim();

        //如果是多表则生成如“TW_STATUS,TW_STATU【分隔符】,3:1111111111。C#中会被分离
        if (strTableName != "")
        {
            node.Value = strTableName + ":" + node.Value;
        }
        
        node.Attributes.Add("IsEndNode", strIsEndNode);
        node.Attributes.Add("ValueID",strID);
        node.Attributes.Add("fengefu", fengefu);
        node.Attributes.Add("strName", strName);
        node.Attributes.Add("TCode", strTCode);
        return node;

    }
    /// <summary>
    /// Builds a levelled single-table tree. Nodes are added only inside the blnIsLelverDTO branch,
    /// so with that flag false the list stays empty. For the top level, rows with an empty IdParent
    /// are candidates. End rows are always kept, while non-end rows are kept only if some
    /// descendant is an end row, so branches with nothing selectable are left out.
    /// </summary>
    private List<TreeNodeInfo> GenerateTreeViewListWithLevel(DataTable dt, string strTreeTitle, bool blnOnlyDisplayName, bool blnPopOnlySelectLastNode, string parentid, bool blnIsLelverDTO)
    {

        List<TreeNodeInfo> nodelist = new List<TreeNodeInfo>();
        string id = "";
        string strisendnode = string.Empty;
        
        TreeNodeInfo node = null;
        //当沿着根节点一层一层下推的时候，采用下面代码
        if (parentid == "")
        {
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                id = String.Concat(dr["IdParent"], string.Empty) != string.Empty ? dr["IdParent"].ToString() : "";
                // For the special organisation key, every row is treated as a top-level candidate;
                // MarketingOrgan_IsHaveChildNode then decides which of them are shown.
                if (parentid == "" && strTreeTitle == "MarketingOrganOnlyTree")
                {
                    id = "";
                }
                bool blnAdd = true;
                if (id == "")
                {
                    node = ChangeDataRowToNode(dr, blnOnlyDisplayName, blnPopOnlySelectLastNode);

                    blnAdd = true;
                    if (blnIsLelverDTO)
                    {
                        strisendnode = dr["isEndNode"].ToString();
                        if (strTreeTitle == "MarketingOrganOnlyTree")
                        {
                            if (strisendnode == "1")
                            {
                                node.IsLeaf = true;
                            }
                            else
                            {
                                node.IsLeaf = false;
                            }
                            blnAdd = MarketingOrgan_IsHaveChildNode(dr, dt, true);
                            if (null != node)
                            {
                                if (blnAdd)
                                    nodelist.Add(node);
                            }
                        }
                        else
                        {
                            if (strisendnode == "1")
                            {
                                node.IsLeaf = true;

                                nodelist.Add(node);
                            }
                            else
                            {
                                node.IsLeaf = false;
                                // Searches the descendants of this row for an end row. Example:
                                // A→B→C with C marked "1" keeps A; if no row under A is marked
                                // "1", A is dropped.
                                blnAdd = IsHaveChildNode(dr["id"], dt);
                                if (null != node)
                                {
                                    if (blnAdd)
                                        nodelist.Add(node);
                                }
                            }

                        }
                    }
                }
            }
        }
        if (parentid != "")
        {
            //当进行数据刷新的时候，采用下面代码
            string wheretable = parentid;
            id = "";
            string parent = "";

            foreach (System.Data.DataRow dr in dt.Rows)
            {
                parent = String.Concat(dr["IdParent"], string.Empty) != string.Empty ? dr["IdParent"].ToString() : "";

                // Both sides are trimmed and lower-cased, so " AB " matches "ab".
                if (wheretable.ToLower().Trim() == parent.Trim().ToLower())
                {
                    node = ChangeDataRowToNode(dr, blnOnlyDisplayName, blnPopOnlySelectLastNode);
                    if (blnIsLelverDTO)
                    {
                        bool blnAdd = true;

                        strisendnode = dr["isEndNode"].ToString();
                        // In this branch blnAdd is never recomputed, so every child of the special
                        // tree is added.
                        if (strTreeTitle == "MarketingOrganOnlyTree")
                        {
                            if (strisendnode == "1")
                            {
                                node.IsLeaf = true;
                            }
                            else
                            {
                                node.IsLeaf = false;
                            }

                            if (null != node)
                            {
                                if (blnAdd)
                                    nodelist.Add(node);
                            }
                        }
                        else
                        {
                            if (strisendnode == "1")
                            {
                                node.IsLeaf = true;
                                nodelist.Add(node);
                            }
                            else
                            {
                                node.IsLeaf = false;

                                blnAdd = IsHaveChildNode(dr["id"], dt);
                                if (blnAdd)
                                    nodelist.Add(node);
                            }
                        }
                    }
                }
            }
        }


        return nodelist;
    }
    /// <summary>
    /// Depth-first search: true when any descendant of nid has IsEndNode "1". Object.Equals
    /// requires the boxed IdParent and id values to have the same type. IdParent links must not
    /// form a cycle, otherwise the recursion never ends.
    /// </summary>
    private bool IsHaveChildNode(object nid, DataTable dt)
    {
        foreach (DataRow row in dt.Rows)
        {
            if (row["IdParent"] != null && row["IdParent"].Equals(nid))
            {
                if (row["IsEndNode"].ToString() == "1")
                    return true;

                if (IsHaveChildNode(row["id"], dt))
                    return true;
            }
        }
        return false;
    }
    /// <summary>
    /// True when the table has exactly one row. Otherwise it is true when some row has nid as its
    /// parent and, if IsCheckParent is set, nid's own parent is not in the table. In effect it
    /// keeps rows that head the returned set and have children. An empty table returns false.
    /// </summary>
    private bool MarketingOrgan_IsHaveChildNode(DataRow nid, DataTable dt, bool IsCheckParent)
    {
        foreach (DataRow row in dt.Rows)
        {
            if (dt.Rows.Count == 1)
                return true;
            if (row["IdParent"].Equals(nid["id"]))
            {
                if (IsCheckParent)
                {
                    if (MarketingOrgan_IsNoHaveParentNode(nid["IdParent"], dt))
                        return true;
                }
                else
                    return true;
            }

        }
        return false;
    }
    /// <summary>
    /// True when no row's Id equals nid. A DBNull parent matches no row, so a row without a parent
    /// counts as having no parent present.
    /// </summary>
    private bool MarketingOrgan_IsNoHaveParentNode(object nid, DataTable dt)
    {
        foreach (DataRow row in dt.Rows)
        {

            if (row["Id"].Equals(nid))
            {
                return false;
            }

        }
        return true;
    }
    /// <summary>
    /// Flat single-table list: an empty or null table returns null rather than an empty list. Only
    /// a top-level request produces nodes, all of them forced to be leaves; a child request returns
    /// an empty list.
    /// </summary>
    private List<TreeNodeInfo> GenerateTreeViewListWithOutLevel(DataTable dt, string strTreeTitle, bool blnOnlyDisplayName, bool blnPopOnlySelectLastNode, string parentid)
    {

        if (dt == null || dt.Rows.Count == 0)
        {
            return null;
        }
        List<TreeNodeInfo> nodelist = new List<TreeNodeInfo>();
        string strName = string.Empty;
        TreeNodeInfo node = null;

        if (parentid == "" && dt != null && dt.Rows.Count > 0)
        {
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                node = ChangeDataRowToNode(dr, blnOnlyDisplayName, blnPopOnlySelectLastNode);
                // Overrides ChangeDataRowToNode's only-last-node setting, so these nodes are
                // always leaves.
                node.IsLeaf = true;
                if (null != node)
                {
                    nodelist.Add(node);
                }
            }
        }



        return nodelist;
    }
    /// <summary>
    /// Unlike GetLevelNodeInfo, the node value here is the ID column, not the Value column, and no
    /// IsEndNode attribute is added. The node is a leaf only when only-last-node is requested.
    /// </summary>
    private TreeNodeInfo ChangeDataRowToNode(DataRow dr, bool blnOnlyDisplayName, bool blnPopOnlySelectLastNode)
    {
        if (dr == null) return null;
        string strName = "";
        string strCode = "";
        string strisEndNode = string.Empty;

        strName = String.Concat(dr["Text"], string.Empty) != string.Empty ? dr["Text"].ToString() : "";
        string id = String.Concat(dr["Value"], string.Empty) != string.Empty ? dr["Value"].ToString() : "";
        strCode = dr["TCode"].ToString();
        if (!string.IsNullOrEmpty(strCode) && !blnOnlyDisplayName)
        {
            strName = strCode + fengefu + strName;
        }
        string strID = dr["ID"].ToString();
        TreeNodeInfo node = new TreeNodeInfo();
        string displayValue = strName.Trim();
        node.Text = displayValue;
        node.Value = strID.Trim();
        if (!blnPopOnlySelectLastNode)
        {
            node.IsLeaf = false;
        }
        else
        {
            node.IsLeaf = true;
        }

        node.Attributes.Add("ValueID", strID);
        node.Attributes.Add("fengefu", fengefu);
        node.Attributes.Add("strName", strName);
        node.Attributes.Add("TCode", strCode);

        return node;
    }
    /// <summary>
    /// Left-tree roots for the multi-table path. Rows whose ID is missing from turetable are
    /// dropped first. Each remaining row becomes a non-leaf node marked IsLeftTree, with value
    /// "TableName:ID", which LoadTreeNodes later cuts back to the ID.
    /// </summary>
    private List<TreeNodeInfo> GetTreeViewWithoutLevelMultleTree(DataTable dt, string strTreeTitle, 
       bool blnAddData, bool blnOnlyDisplayName, DataTable turetable)
    {
        List<TreeNodeInfo> nodelist = new List<TreeNodeInfo>();


        for (int k = dt.Rows.Count - 1; k >= 0; k--)
        {
            if (!(CheckRowInThisTable(dt.Rows[k], turetable)))
                dt.Rows.Remove(dt.Rows[k]);
        }
        string strName = string.Empty;

        if (dt != null && dt.Rows.Count > 0)
        {
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                TreeNodeInfo node = ChangeDataRowToNode(dr, blnOnlyDisplayName, false);

                node.Attributes.Add("IsLeftTree", "true");
                // The table-name prefix lets the client tell which table a node came from. The
                // server strips it again before matching against RelationCodeField.
                node.Value = dt.TableName + ":" + node.Value;
                nodelist.Add(node);
            }
        }

        return nodelist;
    }
    /// <summary>
    /// Linear scan that is true when any row of dt has an ID equal to dr's ID. The comparison uses
    /// boxed Equals, so the two ID columns must have the same type. Called once per row, the
    /// filtering costs rows × allowed rows.
    /// </summary>
    private bool CheckRowInThisTable(DataRow dr, DataTable dt)
    {
        bool temp = false;
        foreach (DataRow dr1 in dt.Rows)
        {
            if (dr1["ID"].Equals(dr["ID"]))
            {
                temp = true;
            }
        }
        return temp;
    }
    #region////////////////没有根据参照表名称生成树结构////////////////////////
    /// <summary>
    /// SQL查询场景的无层次树形结构，是带权限认证的，因此与其他有层次树形结构不一样，所以单独提供了一个本方法
    /// </summary>
    /// <param name="strDataSourceSqlClause"></param>
    /// <returns></returns>
    private DataTable GetDataSourceSqlClause(string strDataSourceSqlClause, string strWhere, bool blnRefCustomQueryLevel)
    {
        // Same preparation as GetCustomQueryTreeNodesList: it runs the clause, renames ID and
        // NAME, copies Code to TCode and, for level trees, re-adds ID from Value. It returns the
        // prepared table instead of building nodes.
        UFTable Records = null;

        Records = refSetService.GetDataFromCustomQueryClause(strDataSourceSqlClause, null, strWhere, null, 0, 0, true, null);


        //修改查询场景DataTable中的列名，以符合树形展现的默认的列名要求
        foreach (System.Data.DataColumn dc in Records.DataTable.Columns)
        {
            if (string.Compare(dc.ColumnName.ToUpper(), "ID") == 0)
            {
                dc.ColumnName = "Value";
            }
            if (string.Compare(dc.ColumnName.ToUpper(), "NAME") == 0)
            {
                dc.ColumnName = "Text";
            }
        }

        DataTable dt = Records.DataTable;
        dt.Columns.Add("TCode", typeof(string));
        foreach (System.Data.DataRow row in dt.Rows)
        {
            row["TCode"] = row["Code"].ToString();
        }
        dt.AcceptChanges();

        if (blnRefCustomQueryLevel)
        {
            dt.Columns.Add("ID", typeof(string));
            foreach (System.Data.DataRow row in dt.Rows)
            {
                row["ID"] = row["Value"].ToString();
            }
        }

        return dt;
    }
    #endregion
    #endregion
    #region ////////////Util///////////////////////
    /// <summary>
    /// 获取URL传递过来的Key的值
    /// </summary>
    /// <param name="strQueryString"></param>
    /// <returns></returns>
    private string TQueryString(string strQueryString)
    {
        // Every option is read through PowerRequest with this page, so the values may come from
        // the URL or from the PowerRequest key store registered in Page_Load.
        return PowerRequest.QueryString(this.Page, strQueryString);
    }

    #endregion
}
