/*
 * Builds SmartGrid columns from a column-set definition fetched through a shared column-set
 * service, and wraps that service's other column-set calls (widths, order, sort clauses, sums,
 * display and precision settings). Almost every public method first runs the session check, which
 * redirects to the login page when no user info is in session, and then delegates to the service.
 * The grid builders clear the grid, turn each definition row into one column with its type, width,
 * alignment, format, visibility and frozen state, and add the columns in row order. The Format
 * methods rework an already fetched data table using the same definitions: they round values to a
 * preset precision, then replace boolean values with configured text.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Data;
using System.Web;
using System.Data;
using Smart.Web.UI.WebControls;
using System.Web.UI.WebControls;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using System.Collections.Specialized;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.AppBase;
using Ufida.T.EAP.WebControls.Grid;


public class ColumnSetHelp
{
    public ColumnSetHelp()
    {
    }

    /// <summary>
    /// Both service instances are fetched once, when the type is first used, and are then shared by
    /// every request and thread that calls these static methods.
    /// </summary>
    private static IColumnSetService columnSetService = (IColumnSetService)ServiceFactory.getService(typeof(IColumnSetService));
    private static IRefSetService refSetService = (IRefSetService)ServiceFactory.getService(typeof(IRefSetService));

    /// <summary>
    /// 得到DropDownGrid中所有列
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, string> GetDropDownGridAllColumns()
    {
        IsSessionExpireLogic();
        return columnSetService.GetDropDownGridAllColumns();
    }

    /// <summary>
    /// 得到DropDownGrid所有查询模式
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, string> GetDropDownGridAllMatchModes()
    {
        IsSessionExpireLogic();
        return columnSetService.GetDropDownGridAllMatchModes();
    }

    /// <summary>
    /// 设置SmartGrid
    /// </summary>
    /// <param name="smartGrid"></param>
    /// <param name="strUserId">不能为NULL</param>
    /// <param name="strCategoryData">有栏目分配控制才用,没有默认取DataSourceKey或ColumnKey</param>
    /// <param name="strColumnSetSolutionName">一般取DataSourceKey</param>
    /// <param name="strMustShowField">必须显示或必须输入的字段列表</param>
    /// <param name="strDBAccount">不用赋值</param>
    /// <param name="strBussCode">业务类型编码,业务应用模块配置使用</param>
    public static bool SetGridColumns(SmartGrid smartGrid, string strUserId, string strCategoryData, string strColumnSetSolutionName, string strMustShowField, string strDBAccount, string strBussCode)
    {
        IsSessionExpireLogic();//若session过期则跳转到登陆界面

        // If this throws, the grid is left untouched, because the columns are only cleared after
        // both arguments pass.
        if (smartGrid == null || string.IsNullOrEmpty(strUserId))
        {
            throw new Exception("参数 smartGrid/strUserId 不能为NULL! 可能是Session过期导致,请重新登录!");
        }

        // Both collections are emptied first, so calling the method again rebuilds the grid
        // instead of appending to it.
        smartGrid.Columns.Clear();
        smartGrid.FrozenColumns.Clear();

        UFTable ut = columnSetService.GetGridValidFieldsInfor(strCategoryData, strUserId, strColumnSetSolutionName, strMustShowField, strDBAccount, strBussCode, false);

        // Returns false when the service gives no table or no rows, which leaves the grid with no
        // columns since both lists were already cleared.
        if (ut == null || ut.DataTable == null || ut.DataTable.Rows.Count == 0) return false;

        DataTable dt = ut.DataTable;


        #region 取合同框内在默认栏目 替换的内容
        // Rows that name a parent through idParent are merged with that parent. The parent row is
        // hidden and its caption is appended to the child's. For example, a child captioned Amount
        // whose parent is captioned Contract becomes AmountContract, and the parent then builds a
        // hidden column unless MustSelect is set on it.
        object parentId;
        string idNew;
        DataRow[] drs;
        foreach (DataRow dr in dt.Rows)
        {
            parentId = dr["idParent"];
            if (parentId != DBNull.Value && parentId != null && !string.IsNullOrWhiteSpace(parentId.ToString()))
            {
                idNew = parentId.ToString();
                // Single quotes in the id are doubled so the value stays one literal inside the
                // DataTable.Select filter expression.
                drs = dt.Select("id='" + idNew.Replace("'", "''") + "'");
                if (drs != null && drs.Length > 0)
                {
                    //Display 设置为false;  Caption 加上自身的caption
                    drs[0]["display"] = false;
                    // Only the first matching parent row is used. The caption change is made on
                    // the definition table itself, so the column loop below and the load event
                    // both see the merged caption.
                    dr["caption"] = dr["caption"].ToString() + drs[0]["caption"].ToString();
                }
            }
        }
        #endregion


        // One column is built per definition row, in row order, so row order decides the column
        // order within the normal and frozen collections.
        foreach (DataRow dr in ut.DataTable.Rows)
        {
            string strField = "";
            // Appending String.Empty turns DBNull and null into an empty string, so this test
            // treats missing and blank cells alike; the same idiom guards each optional cell
            // below.
            if ((dr["Field"] + String.Empty) != string.Empty)
            {
                strField = dr["Field"].ToString();
                // Dots become underscores, so a field Customer.Name yields the column name
                // Customer_Name, which is the same mapping the Format methods use to find data
                // columns.
                strField = strField.Replace(".", "_");
            }

            string strCaption = "";
            if ((dr["Caption"] + String.Empty) != string.Empty)
            {
                strCaption = dr["Caption"].ToString();
            }

            // The column is created with the underscore name and the caption, which may already
            // carry a parent caption from the merge above.
            SmartGridColumn sgrclm = new SmartGridColumn(strField, strCaption);

            // A blank width falls back to 90 pixels; a non-numeric width makes int.Parse throw and
            // aborts the whole build.
            int intWidth = 90;
            if ((dr["Width"] + String.Empty) != string.Empty)
            {
                intWidth = int.Parse(dr["Width"].ToString());
            }
            sgrclm.Width = Unit.Pixel(intWidth);

            // A blank or unrecognised alignment code ends up centred, through both the default
            // value and the default branch.
            string strAlign = "2";
            if ((dr["Align"] + String.Empty) != string.Empty)
            {
                strAlign = dr["Align"].ToString();
            }
            switch (strAlign)
            {
                case "2"://temp value : _Center
                    sgrclm.HorizontalAlign = HorizontalAlign.Center;
                    break;
                case "0"://temp value : _Left
                    sgrclm.HorizontalAlign = HorizontalAlign.Left;
                    break;
                case "1"://temp value : _Right
                    sgrclm.HorizontalAlign = HorizontalAlign.Right;
                    break;
                default:
                    sgrclm.HorizontalAlign = HorizontalAlign.Center;
                    break;
            }

            // Fixed is read here but only applied when the column is added at the end of the loop.
            string strFixed = "0";
            if ((dr["Fixed"] + String.Empty) != string.Empty)
            {
                strFixed = dr["Fixed"].ToString();
            }

            // A precision value must be all digits, so -1 or 2.0 raise the preset-data error,
            // while a value above 32767 passes the digit check but overflows short.Parse. A valid
            // value such as 2 makes the column a double with precision and scale both set to 2.
            if ((dr["Precision"] + string.Empty) != string.Empty)
            {
                string strPrecision = dr["Precision"].ToString();
                if (!JudgeFigure(strPrecision))
                {
                    throw new Exception("栏目表的[Precision]字段预置数据错误!");
                }

                short intPrecision = short.Parse(strPrecision);

                    sgrclm.DataType = "System.Double";
                    sgrclm.Precision = intPrecision;
                    sgrclm.Scale = intPrecision;
            }


          

            // The format string is handled after precision, so it can override the data type
            // chosen above, for example turning the column into a date.
            if ((dr["ColumnFormatString"] + String.Empty) != string.Empty)
            {
                string strColumnFormatString = dr["ColumnFormatString"] + string.Empty;//格式字符串
                    // Any mm or MM marks a date format. The two braced date patterns are
                    // normalised to yyyy-MM-dd, and any other date pattern is kept exactly as
                    // stored, braces included.
                    if (strColumnFormatString.IndexOf("mm") != -1 || strColumnFormatString.IndexOf("MM") != -1)
                    {
                        sgrclm.DataType = "System.DateTime";
                        if (strColumnFormatString == "{yyyy/MM/dd}" || strColumnFormatString == "{yyyy-MM-dd}")
                            strColumnFormatString = "yyyy-MM-dd";
                        sgrclm.Format = strColumnFormatString;
                    }
                    else
                    {
                        // Otherwise a leading # marks a numeric format, and one pair of outer
                        // braces is stripped: {#,##0.00} becomes #,##0.00, and {0.00%} becomes
                        // 0.00% and then the Percent format.
                        if (strColumnFormatString.StartsWith("{#") || strColumnFormatString.StartsWith("#"))
                        {
                            sgrclm.DataType = "System.Double";
                        }
                        if (strColumnFormatString.StartsWith("{") && strColumnFormatString.EndsWith("}"))
                        {
                            strColumnFormatString = strColumnFormatString.Substring(1);
                            strColumnFormatString = strColumnFormatString.Substring(0, strColumnFormatString.Length - 1);
                        }
                        sgrclm.Format = strColumnFormatString;
                        if (strColumnFormatString.EndsWith("%"))//得到百分数
                        {
                            sgrclm.Format = "Percent";
                        }
                    }
            }
            // Columns start hidden and without totals, and only non-system rows can turn these on,
            // so a row with IsSystem true stays hidden even when Display or MustSelect is set.
            sgrclm.AllowTotal = false;
            sgrclm.Visible = false;

            // bool.Parse accepts only true or false text in any letter case, so a cell holding 1
            // or 0 in IsSystem, IsTotal, Display, MustSelect or NeedReSetBooleanTxt throws a
            // FormatException.
            if ((dr["IsSystem"] + string.Empty) == string.Empty || !bool.Parse(dr["IsSystem"].ToString()))
            {
                if ((dr["IsTotal"] + string.Empty) != string.Empty && bool.Parse(dr["IsTotal"].ToString()))
                {
                    sgrclm.AllowTotal = true;
                }
                if ((dr["Display"] + string.Empty) != string.Empty && bool.Parse(dr["Display"].ToString()))
                {
                    sgrclm.Visible = true;
                }
                if ((dr["MustSelect"] + string.Empty) != string.Empty && bool.Parse(dr["MustSelect"].ToString()))
                {
                    sgrclm.Visible = true;
                }
            }
            //合并根节点
            sgrclm.IsMergeColumn = false;
            // IsMergeColumn and FieldType are optional columns in the definition table, so their
            // presence is checked before reading. Convert.ToBoolean, unlike bool.Parse, also
            // accepts a numeric cell value.
            if (dr.Table.Columns.Contains("IsMergeColumn") && (dr["IsMergeColumn"] + String.Empty) != string.Empty)
            {
                sgrclm.IsMergeColumn = Convert.ToBoolean(dr["IsMergeColumn"]);
            }

            //增加Boolean值判断时的文本设置
            //当设置True|Fail
            //判断为True会直接转换为True
            //判断为False 或其它会直接转换为Fail
            if (sgrclm.Visible && (dr["NeedReSetBooleanTxt"] + string.Empty) != string.Empty && bool.Parse(dr["NeedReSetBooleanTxt"].ToString()))
            {
                // BooleanText is set only on visible columns and is passed through unchanged;
                // FormatBooleanFieldsDataByColumnSet reads the same value in the form
                // true-text|false-text.
                string strColumnBooleanTxt = dr["BooleanTxt"].ToString();
                sgrclm.BooleanText = strColumnBooleanTxt;
            }

            // ColumnType is reset to empty first, so rows without a FieldType column or value get
            // an empty type.
            sgrclm.ColumnType = "";
            if(dr.Table.Columns.Contains("FieldType") && (dr["FieldType"]+ string.Empty)!=string.Empty)
                sgrclm.ColumnType = dr["FieldType"].ToString();

            // A Fixed value of 0, or false in any letter case, puts the column in the normal list;
            // any other value, such as 1 or True, freezes it.
            if (string.Compare(strFixed, "false",true) == 0 || strFixed == "0")
            {
                smartGrid.Columns.Add(sgrclm);
            }
            else
            {
                smartGrid.FrozenColumns.Add(sgrclm);
            }
        }

        // The handler key joins a fixed event name with the solution name. The handler receives
        // the grid and the definition table with its merged captions and hidden parents, and it
        // only runs when at least one row was found.
        AppEventArgs argument = new AppEventArgs(dt);
        AppManager.Web["Ufida.T.EAP.Voucher.IDELoadColSetInfo/" + strColumnSetSolutionName].Invoke(smartGrid, argument);//执行"表格初始化加载"

        return true;
    }

    /// <summary>
    /// 设置SmartGrid [增强部分] 增加需要设置编辑列的参数
    /// </summary>
    /// <param name="smartGrid"></param>
    /// <param name="strUserId">不能为NULL</param>
    /// <param name="strCategoryData">有栏目分配控制才用,没有默认取DataSourceKey或ColumnKey</param>
    /// <param name="strColumnSetSolutionName">一般取DataSourceKey</param>
    /// <param name="strMustShowField">必须显示或必须输入的字段列表</param>
    /// <param name="strDBAccount">不用赋值</param>
    /// <param name="strBussCode">业务类型编码,业务应用模块配置使用</param>
    public static bool SetGridColumns(SmartGrid smartGrid, string strUserId, string strCategoryData, string strColumnSetSolutionName, string strMustShowField
        , string strDBAccount, string strBussCode, Dictionary<string, string> GridAllowEditColumnDic)
    {
        // A null or empty edit dictionary falls back to the plain builder, which also runs the
        // parent merge and the load event that this overload does not run.
        if (GridAllowEditColumnDic == null || GridAllowEditColumnDic.Count == 0)
        {
            return SetGridColumns(smartGrid, strUserId, strCategoryData, strColumnSetSolutionName, strMustShowField, strDBAccount, strBussCode);
        }

        IsSessionExpireLogic();//若session过期则跳转到登陆界面

        if (smartGrid == null || string.IsNullOrEmpty(strUserId))
        {
            throw new Exception("参数 smartGrid/strUserId 不能为NULL! 可能是Session过期导致,请重新登录!");
        }

        smartGrid.Columns.Clear();
        smartGrid.FrozenColumns.Clear();

        UFTable ut = columnSetService.GetGridValidFieldsInfor(strCategoryData, strUserId, strColumnSetSolutionName, strMustShowField, strDBAccount, strBussCode, false);

        if (ut == null || ut.DataTable == null || ut.DataTable.Rows.Count == 0) return false;

        // The per-row steps match the first overload, except for how the column object is created
        // and how date formats are treated.
        foreach (DataRow dr in ut.DataTable.Rows)
        {
            string strField = "";
            string strGridName = "";
            if ((dr["Field"] + String.Empty) != string.Empty)
            {
                strGridName = strField = dr["Field"].ToString();
                strGridName = strGridName.Replace(".", "_");
            }

            string strCaption = "";
            if ((dr["Caption"] + String.Empty) != string.Empty)
            {
                strCaption = dr["Caption"].ToString();
            }
            //传递属性与组件
            SmartGridColumn sgrclm = null;
            // Dictionary keys must be lower-case, trimmed field names with the dots kept, because
            // the lookup uses the raw Field value. For example, Customer.Name is looked up as
            // customer.name while the grid column is named Customer_Name. Fields not in the
            // dictionary become read-only columns; for editable ones, the matched value is passed
            // to TongColumn.CreateColumn.
            if (!GridAllowEditColumnDic.ContainsKey(strField.ToLower().Trim()))//只读列,不允许编辑
            {
                sgrclm = new TongColumn(strGridName, strCaption);
                sgrclm.ReadOnly = true;
            }
            else//允许编辑列
            {
                sgrclm = TongColumn.CreateColumn(strGridName, strCaption, GridAllowEditColumnDic[strField.ToLower().Trim()]);
                sgrclm.ReadOnly = false;
            }
            int intWidth = 90;
            if ((dr["Width"] + String.Empty) != string.Empty)
            {
                intWidth = int.Parse(dr["Width"].ToString());
            }
            sgrclm.Width = Unit.Pixel(intWidth);

            string strAlign = "2";
            if ((dr["Align"] + String.Empty) != string.Empty)
            {
                strAlign = dr["Align"].ToString();
            }
            switch (strAlign)
            {
                case "2"://temp value : _Center
                    sgrclm.HorizontalAlign = HorizontalAlign.Center;
                    break;
                case "0"://temp value : _Left
                    sgrclm.HorizontalAlign = HorizontalAlign.Left;
                    break;
                case "1"://temp value : _Right
                    sgrclm.HorizontalAlign = HorizontalAlign.Right;
                    break;
                default:
                    sgrclm.HorizontalAlign = HorizontalAlign.Center;
                    break;
            }

            string strFixed = "0";
            if ((dr["Fixed"] + String.Empty) != string.Empty)
            {
                strFixed = dr["Fixed"].ToString();
            }

            if ((dr["Precision"] + string.Empty) != string.Empty)
            {
                string strPrecision = dr["Precision"].ToString();
                if (!JudgeFigure(strPrecision))
                {
                    throw new Exception("栏目表的[Precision]字段预置数据错误!");
                }

                short intPrecision = short.Parse(strPrecision);

                sgrclm.DataType = "System.Double";
                sgrclm.Precision = intPrecision;
                sgrclm.Scale = intPrecision;
            }

            if ((dr["ColumnFormatString"] + String.Empty) != string.Empty)
            {
                string strColumnFormatString = dr["ColumnFormatString"] + string.Empty;//格式字符串
                // Unlike the first overload, a date format only sets the data type here and leaves
                // the column's Format unset, and no FieldType is read.
                if (strColumnFormatString.IndexOf("mm") != -1 || strColumnFormatString.IndexOf("MM") != -1)
                {
                    sgrclm.DataType = "System.DateTime";
                }
                else
                {
                    if (strColumnFormatString.StartsWith("{#") || strColumnFormatString.StartsWith("#"))
                    {
                        sgrclm.DataType = "System.Double";
                    }
                    if (strColumnFormatString.StartsWith("{") && strColumnFormatString.EndsWith("}"))
                    {
                        strColumnFormatString = strColumnFormatString.Substring(1);
                        strColumnFormatString = strColumnFormatString.Substring(0, strColumnFormatString.Length - 1);
                    }
                    sgrclm.Format = strColumnFormatString;
                    if (strColumnFormatString.EndsWith("%"))//得到百分数
                    {
                        sgrclm.Format = "Percent";
                    }
                }
            }
            sgrclm.AllowTotal = false;
            sgrclm.Visible = false;

            if ((dr["IsSystem"] + string.Empty) == string.Empty || !bool.Parse(dr["IsSystem"].ToString()))
            {
                if ((dr["IsTotal"] + string.Empty) != string.Empty && bool.Parse(dr["IsTotal"].ToString()))
                {
                    sgrclm.AllowTotal = true;
                }
                if ((dr["Display"] + string.Empty) != string.Empty && bool.Parse(dr["Display"].ToString()))
                {
                    sgrclm.Visible = true;
                }
                if ((dr["MustSelect"] + string.Empty) != string.Empty && bool.Parse(dr["MustSelect"].ToString()))
                {
                    sgrclm.Visible = true;
                }
            }
            //合并根节点
            sgrclm.IsMergeColumn = false;
            if (dr.Table.Columns.Contains("IsMergeColumn") && (dr["IsMergeColumn"] + String.Empty) != string.Empty)
            {
                sgrclm.IsMergeColumn = Convert.ToBoolean(dr["IsMergeColumn"]);
            }

            //增加Boolean值判断时的文本设置
            //当设置True|Fail
            //判断为True会直接转换为True
            //判断为False 或其它会直接转换为Fail
            if (sgrclm.Visible && (dr["NeedReSetBooleanTxt"] + string.Empty) != string.Empty && bool.Parse(dr["NeedReSetBooleanTxt"].ToString()))
            {
                string strColumnBooleanTxt = dr["BooleanTxt"].ToString();
                sgrclm.BooleanText = strColumnBooleanTxt;
            }

            if (string.Compare(strFixed, "false", true) == 0 || strFixed == "0")
            {
                smartGrid.Columns.Add(sgrclm);
            }
            else
            {
                smartGrid.FrozenColumns.Add(sgrclm);
            }
        }
        return true;
    }

    /// <summary>
    /// 得到栏目项中需要合计的字段
    /// </summary>
    /// <param name="strDtoName"></param>
    /// <param name="strSolutionName"></param>
    /// <returns></returns>
    public static string GetAggregateFieldsByColumnSet(string strDtoName, string strSolutionName, string strBussCode)
    {
        // This is the only public method that calls the service without the session check first.
        return columnSetService.GetSumFieldsByColumnSet(strDtoName, strSolutionName, strBussCode);
    }

    /// <summary>
    /// 判断string字符串是否由数字组成
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    private static bool JudgeFigure(string str)
    {
        // An empty string passes this loop and returns true; char.IsDigit also counts Unicode
        // decimal digits outside 0-9.
        for (int i = 0; i < str.Length; i++)
        {
            if (!char.IsDigit(str, i))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 改变用户列宽(在用户自定义栏目表中插入该用户的自定义列宽)
    /// </summary>
    /// <param name="strUserId"></param>
    /// <param name="strColumnSetSolutionName"></param>
    /// <param name="strField"></param>
    /// <param name="intNewWidth"></param>
    public static bool ChangeGridColumnWidth(string strUserId, string strColumnSetSolutionName, string strField, int intNewWidth)
    {
        IsSessionExpireLogic();//若session过期则跳转到登陆界面
        // Widths below 7 are raised to 7, so 0 or a negative width is stored as 7 pixels.
        if (intNewWidth < 7)//原本table与td间隔为4px 现设置为7px
        {
            intNewWidth = 7;
        }
        return columnSetService.ChangeGridColumnWidth(strUserId, strColumnSetSolutionName, strField, intNewWidth);
    }

    /// <summary>
    /// 改变列的顺序
    /// </summary>
    /// <param name="strUserId"></param>
    /// <param name="strColumnSetSolutionName"></param>
    /// <param name="strColumnName_Left"></param>
    /// <param name="strColumnName_Right"></param>
    /// <returns></returns>
    public static bool ChangeGridColumnOrder(string strUserId, string strColumnSetSolutionName, string strColumnName_Left, string strColumnName_Right)
    {
        IsSessionExpireLogic();//若session过期则跳转到登陆界面
        return columnSetService.ChangeGridColumnOrder(strUserId, strColumnSetSolutionName, strColumnName_Left, strColumnName_Right);
    }

    /// <summary>
    /// 改变列的顺序
    /// </summary>
    /// <param name="strUserId"></param>
    /// <param name="strColumnSetSolutionName"></param>
    /// <param name="strColumnName_Left"></param>
    /// <param name="strColumnName_Right"></param>
    /// <returns></returns>
    public static bool ChangeGridColumnOrderForSmartGrid(string strUserId, string strColumnSetSolutionName, string strColumnName_Left, string strColumnName_Right)
    {
        IsSessionExpireLogic();//若session过期则跳转到登陆界面
        return columnSetService.ChangeGridColumnOrderForSmartGrid(strUserId, strColumnSetSolutionName, strColumnName_Left, strColumnName_Right);
    }

    /// <summary>
    /// 得到需要汇总的字段列表
    /// </summary>
    /// <param name="strUserId"></param>
    /// <param name="strColumnSetSolutionName"></param>
    /// <returns></returns>
    public static string[] GetNeedSumColumnCollection(string strUserId, string strColumnSetSolutionName)
    {
        IsSessionExpireLogic();//若session过期则跳转到登陆界面
        return columnSetService.GetNeedSumColumnCollection(strUserId, strColumnSetSolutionName);
    }

    /// <summary>
    /// 根据栏目表和排序按钮得到排序字段，默认不带方括号
    /// </summary>
    /// <param name="strUserId"></param>
    /// <param name="strColumnSetSolutionName">必填</param>
    /// <param name="brackets">用等于true否则等于false</param>
    /// <returns></returns>
    public static string GetSortClauseFromColumnSet(string strUserId, string strColumnSetSolutionName, bool brackets)
    {
        IsSessionExpireLogic();//若session过期则跳转到登陆界面
        // The sort-clause overloads differ only in whether a DTO name and the brackets flag are
        // passed; each returns the service's clause text unchanged.
        return columnSetService.GetSortClauseFromColumnSet(strUserId, strColumnSetSolutionName, brackets);
    }

    /// <summary>
    /// 根据栏目表和排序按钮得到排序字段(当DTO_Name存在时)，默认不带方括号
    /// </summary>
    /// <param name="strUserId"></param>
    /// <param name="strColumnSetSolutionName">必填</param>
    /// <param name="strDTOName"></param>
    /// <param name="brackets"></param>
    /// <returns></returns>
    public static string GetSortClauseFromColumnSet(string strUserId, string strColumnSetSolutionName, string strDTOName, bool brackets)
    {
        IsSessionExpireLogic();//若session过期则跳转到登陆界面
        return columnSetService.GetSortClauseFromColumnSet(strUserId, strColumnSetSolutionName, strDTOName, brackets);
    }

    /// <summary>
    /// 根据栏目表和排序按钮得到排序字段 默认不带方括号
    /// </summary>
    /// <param name="strUserId"></param>
    /// <param name="strColumnSetSolutionName">必填</param>
    /// <returns></returns>
    public static string GetSortClauseFromColumnSet(string strUserId, string strColumnSetSolutionName)
    {
        IsSessionExpireLogic();//若session过期则跳转到登陆界面
        return columnSetService.GetSortClauseFromColumnSet(strUserId, strColumnSetSolutionName);
    }

    /// <summary>
    /// 根据栏目表和排序按钮得到排序字段(当DTO_Name存在时) 默认不带方括号
    /// </summary>
    /// <param name="strUserId"></param>
    /// <param name="strColumnSetSolutionName">必填</param>
    /// <param name="strDTOName"></param>
    /// <returns></returns>
    public static string GetSortClauseFromColumnSet(string strUserId, string strColumnSetSolutionName, string strDTOName)
    {
        IsSessionExpireLogic();//若session过期则跳转到登陆界面
        return columnSetService.GetSortClauseFromColumnSet(strUserId, strColumnSetSolutionName, strDTOName);
    }

    /// <summary>
    /// 获取某栏目表内的所有可视化列栏属性
    /// </summary>
    /// <param name="strUserID"></param>
    /// <param name="strColumnSetSolutionName"></param>
    /// <returns>返回 UFTable 取其中.DataTable</returns>
    public static Ufida.T.EAP.Data.UFTable GetColumnSetFieldsInfo(string strUserID, string strColumnSetSolutionName)
    {
        IsSessionExpireLogic();//若session过期则跳转到登陆界面

        // Passes null for the category, must-show field, account and business code, and true as
        // the last flag where the grid builders pass false; the service's UFTable is returned as
        // is.
        UFTable ut = columnSetService.GetGridValidFieldsInfor(null, strUserID, strColumnSetSolutionName, null, null, null, true);
        return ut;
    }

    /// <summary>
    /// 根据栏目措施进行取数据,为报表用
    /// </summary>
    /// <param name="strColumnSetSolutionName"></param>
    /// <param name="strCategoryData"></param>
    /// <param name="strWhere"></param>
    /// <param name="intCurrentPage"></param>
    /// <param name="intPageSize"></param>
    /// <returns></returns>
    public static Ufida.T.EAP.Data.UFTable GetDataByColumnSet(string strColumnSetSolutionName, string strCategoryData, string strWhere, int intCurrentPage, int intPageSize)
    {
        IsSessionExpireLogic();//若session过期则跳转到登陆界面
        // The request uses a fixed user id rather than the session user, sends no data-source key
        // or search text, and sends the solution name as ColumnKey along with the given page
        // number and page size.
        DataParas dataParas = new DataParas();
        dataParas.DataSourceKey = "";
        dataParas.CategoryData = strCategoryData;
        dataParas.CategoryTree = "";
        dataParas.UserId = "admin";
        dataParas.ColumnKey = strColumnSetSolutionName;
        dataParas.MustShowField = "";
        dataParas.CodeFilterValue = "";
        dataParas.RefControlText = "";
        dataParas.Where = strWhere;
        dataParas.IsLoadAll = false;
        dataParas.IsSelectGrid = true;
        dataParas.CurrentPage = intCurrentPage;
        dataParas.PageSize = intPageSize;
        dataParas.IsFirst = false;
        dataParas.DBAccount = "";
        dataParas.Search = "";
        dataParas.Mode = "3";//只读
        UFTable ut = refSetService.GetRefGridTable(dataParas);
        return ut;
    }

    /// <summary>
    /// 设置栏目表某栏目是否显示
    /// </summary>
    /// <param name="strSolutionName"></param>
    /// <param name="strFieldName"></param>
    /// <param name="blnDisplay"></param>
    /// <returns></returns>
    public static bool SetColumnSetFieldDisplayValue(string strSolutionName, string strFieldName, bool blnDisplay)
    {
        IsSessionExpireLogic();//若session过期则跳转到登陆界面
        return columnSetService.SetColumnSetFieldDisplayValue(strSolutionName, strFieldName, blnDisplay);
    }

    /// <summary>
    /// 设置栏目表某栏目是否系统
    /// </summary>
    /// <param name="strSolutionName"></param>
    /// <param name="strFieldName"></param>
    /// <returns></returns>
    public static bool SetColumnSetFieldSystemValue(string strSolutionName, string strFieldName, bool blnIsSystem)
    {
        IsSessionExpireLogic();//若session过期则跳转到登陆界面
        return columnSetService.SetColumnSetFieldSystemValue(strSolutionName, strFieldName, blnIsSystem);
    }


    /// <summary>
    /// 得到栏目项中需查询的字段
    /// </summary>
    /// <param name="strDtoName"></param>
    /// <param name="strSolutionName"></param>
    /// <param name="strBussCode">业务类型:例如 Common(普通字典设置) Trade(TradeDTO档案的设置)    Voucher(单据界面栏目的设置) </param>
    /// <returns></returns>
    public static string GetSelectFieldsByColumnSet(string strDtoName, string strSolutionName, string strBussCode)
    {
        IsSessionExpireLogic();//若session过期则跳转到登陆界面
        return columnSetService.GetSelectFieldsByColumnSet(strDtoName, strSolutionName, strBussCode);
    }


    /// <summary>
    /// 设置栏目表某字段预置精度
    /// </summary>
    /// <param name="strSolutionName"></param>
    /// <param name="strFieldName"></param>
    /// <param name="intPrecision"></param>
    /// <returns></returns>
    public static bool SetColumnSetFieldPrecisionValue(string strSolutionName, string strFieldName, int intPrecision)
    {
        IsSessionExpireLogic();//若session过期则跳转到登陆界面
        return columnSetService.SetColumnSetFieldPrecisionValue(strSolutionName, strFieldName, intPrecision);
    }

    /// <summary>
    /// 根据栏目表中字段需要设置的预置精度进行格式化表格
    /// </summary>
    /// <param name="ut"></param>
    /// <param name="strColumnSetSolutionName"></param>
    /// <returns></returns>
    public static Ufida.T.EAP.Data.UFTable FormatPrecisionFieldsDataByColumnSet(Ufida.T.EAP.Data.UFTable ut, string strColumnSetSolutionName)
    {
        IsSessionExpireLogic();//若session过期则跳转到登陆界面

        // The DataTable overload rounds in place and returns the same table, so ut is changed as
        // well as returned.
        ut.DataTable = FormatPrecisionFieldsDataByColumnSet(ut.DataTable, strColumnSetSolutionName);
        return ut;
    }

    /// <summary>
    /// 根据栏目表中字段需要设置的预置精度进行格式化表格
    /// </summary>
    /// <param name="dt"></param>
    /// <param name="strColumnSetSolutionName"></param>
    /// <returns></returns>
    public static DataTable FormatPrecisionFieldsDataByColumnSet(DataTable dt, string strColumnSetSolutionName)
    {
        IsSessionExpireLogic();//若session过期则跳转到登陆界面
        // The collection maps field names to precision text. A key that matches no data column
        // after dots become underscores is skipped, and so is an empty cell.
        NameValueCollection collectionOfColumnSetPrecisionInfo = columnSetService.GetColumnSetPrecisionFields(strColumnSetSolutionName);
        foreach (DataRow dr in dt.Rows)
        {
            foreach (string strKey in collectionOfColumnSetPrecisionInfo.AllKeys)
            {
                string strCaption = strKey.Replace('.', '_');
                if (dt.Columns.Contains(strCaption) && (dr[strCaption] + string.Empty) != string.Empty)
                {
                    int intPrecision = 0;
                    try
                    {
                        // The precision text is parsed again for each matching cell; a non-numeric
                        // value is rethrown as the preset-data error with the parser's message
                        // appended.
                        intPrecision = int.Parse(collectionOfColumnSetPrecisionInfo.Get(strKey));
                    }
                    catch (Exception e)
                    {
                        throw new Exception("栏目表的[Precision]字段预置数据错误! " + e.Message);
                    }

                    // decimal.Round uses banker's rounding by default, so 2.345 at precision 2
                    // gives 2.34 and 2.355 gives 2.36. A precision above 28 throws, and so does
                    // cell text that decimal.Parse cannot read under the current culture.
                    dr[strCaption] = decimal.Round(decimal.Parse(dr[strCaption].ToString()), intPrecision);
                }
            }
        }
        return dt;
    }

    /// <summary>
    /// 根据栏目表中字段需要设置的BooleanTxt进行格式化表格
    /// </summary>
    /// <param name="strUserID"></param>
    /// <param name="strColumnSetSolutionName"></param>
    /// <param name="utData"></param>
    /// <returns></returns>
    public static UFTable FormatBooleanFieldsDataByColumnSet(string strUserID, string strColumnSetSolutionName, Ufida.T.EAP.Data.UFTable utData)
    {
        IsSessionExpireLogic();//若session过期则跳转到登陆界面
        // The definitions come from the same service call the grid builders use, so the boolean
        // settings match those the grid columns were built with.
        Ufida.T.EAP.Data.UFTable utColumSet = columnSetService.GetGridValidFieldsInfor(null, strUserID, strColumnSetSolutionName, null, null, null, false);

        System.Data.DataTable dtOld = utData.DataTable;//原始数据表
        // Clone copies only the schema, so column types can still be changed before any row is
        // copied in; DataColumn.DataType cannot be changed once a column holds data.
        System.Data.DataTable dt = dtOld.Clone();//数据表格式(在原始数据表的基础上替换显示更改的类)
        // Both arrays are indexed by column position: one marks the columns to convert, the other
        // keeps each column's BooleanTxt.
        string[] FlagOfTval = new string[dtOld.Columns.Count];//转换值标志
        string[] FlagOfBooleanTxt = new string[dtOld.Columns.Count];//修改标志

        bool IsNheedReSetBoolean = true;//是否需要重新设置布尔文本
        for (int i = 0; i < dt.Columns.Count; i++)
        {
            IsNheedReSetBoolean = false;
            foreach (DataRow dr in utColumSet.DataTable.Rows)
            {
                // A data column matches a definition row when both names agree after dots become
                // underscores. Only a row whose NeedReSetBooleanTxt reads TRUE or 1, in any case,
                // counts, and the first such row wins.
                if (dtOld.Columns[i].ColumnName.Replace('.', '_') == dr["Field"].ToString().Replace('.', '_'))
                {
                    if (dr["NeedReSetBooleanTxt"].ToString().ToUpper() == "TRUE" || dr["NeedReSetBooleanTxt"].ToString().ToUpper() == "1")
                    {
                        IsNheedReSetBoolean = true;
                        FlagOfBooleanTxt[i] = dr["BooleanTxt"].ToString();
                        break;
                    }
                }
            }

            if (IsNheedReSetBoolean)//赋值为字符串类型
            {
                // Flagged columns become string columns so that imported values such as True or 1
                // can be replaced with text.
                dt.Columns[i].DataType = typeof(string);
                FlagOfTval[i] = "1";
            }
        }
        foreach (DataRow dr in dtOld.Rows)
        {
            // ImportRow copies each row into the clone, turning flagged cells into their string
            // form.
            dt.ImportRow(dr);
        }

        // Conversion runs after all rows are imported, one column at a time, and only for flagged
        // columns.
        for (int i = 0; i < dt.Columns.Count; i++)
        {
            if (FlagOfTval[i] == "1")
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // A BooleanTxt that is blank or has no | clears every cell of the column. With
                    // Yes|No, cells reading TRUE or 1 become Yes and cells reading FALSE or 0
                    // become No. With A|B|C a false cell becomes empty, because exactly two parts
                    // are needed; any other value stays as imported.
                    if (FlagOfBooleanTxt[i].Trim() + string.Empty == string.Empty || FlagOfBooleanTxt[i].IndexOf("|") == -1)
                    {
                        dr[i] = "";
                        continue;
                    }
                    string[] op = FlagOfBooleanTxt[i].Split('|');
                    if (dr[i].ToString().ToUpper() == "TRUE" || dr[i].ToString().ToUpper() == "1")
                    {
                        dr[i] = op[0];//如果是1 取 TRUE
                    }
                    if (dr[i].ToString().ToUpper() == "FALSE" || dr[i].ToString().ToUpper() == "0")
                    {
                        if (op.Length == 2)
                        {
                            dr[i] = op[1];//如果是0 取 false
                        }
                        else
                        {
                            dr[i] = "";
                        }
                        continue;
                    }
                }
            }
        }
        // utData now points at the converted copy; this method does not change the original
        // table's rows.
        utData.DataTable = dt;
        return utData;
    }

    /// <summary>
    ///  根据栏目表中字段需要设置的高级属性(预置精度,BooleanTxt)进行格式化表格
    /// </summary>
    /// <param name="ut"></param>
    /// <param name="strUserID"></param>
    /// <param name="strColumnSetSolutionName"></param>
    /// <returns></returns>
    public static UFTable FormatGridDataByColumnSet(UFTable ut, string strUserID, string strColumnSetSolutionName)
    {
        IsSessionExpireLogic();//若session过期则跳转到登陆界面

        // Precision rounding runs first, on the original typed table, and the boolean pass then
        // copies the rounded values into its string-typed clone. Both calls change ut itself, so
        // their return values are not needed.
        FormatPrecisionFieldsDataByColumnSet(ut, strColumnSetSolutionName);
        FormatBooleanFieldsDataByColumnSet(strUserID, strColumnSetSolutionName, ut);
        return ut;
    }

    /// <summary>
    /// Response.Redirect with only a URL ends the current response, so code after this check in the
    /// caller does not run. login.aspx is relative to the current request's folder, and a session
    /// value that is not a UserInfo makes the cast throw.
    /// </summary>
    private static void IsSessionExpireLogic()
    {
        if ((UserInfo)HttpContext.Current.Session["UserInfo"] == null)
        {
            HttpContext.Current.Response.Redirect("login.aspx");
        }
    }
}
