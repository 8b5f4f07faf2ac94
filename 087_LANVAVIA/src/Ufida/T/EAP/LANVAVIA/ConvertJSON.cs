/*
 * Rebuilds DataTables from AjaxPro JavaScriptObject payloads. A payload has a Columns array whose
 * entries carry Name and __type, and a Rows array whose objects are keyed by column name. Two
 * overloads build the schema from Columns, two clone a given schema, and the filtered variants
 * skip the listed column names. Every cell follows the same rules. Non-Boolean text loses its
 * first and last character, Boolean text becomes true or false, and Guid columns use new Guid. All
 * other types go through Convert.ChangeType, and an empty result leaves the cell at its default.
 */
using System;
using System.Data;
using AjaxPro;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


namespace Ufida.T.EAP.LANVAVIA
{
    /// <summary>
    /// Holds only static overloads. They share the per-cell rules and differ only in where the
    /// schema comes from and which columns they skip.
    /// </summary>
    public class ConvertJSON
    {
        /// <summary>
        /// 把Object转换成DataTable
        /// </summary>
        public static DataTable ConvertJSONObjectToDataTable(JavaScriptObject dtAjax)
        {
            DataTable dtJSON = new DataTable();
            try
            {
                // A missing Columns or Rows member leaves a null array, and the foreach then
                // throws; the catch rethrows it, so the caller gets the exception and no table.
                JavaScriptArray jsonColumns = dtAjax["Columns"] as JavaScriptArray;

                //通过json Columns对象来获取datatable的表构架
                foreach (JavaScriptObject columnItem in jsonColumns)
                {
                    // Quote characters are removed from the name and the type text. The type is
                    // resolved with Type.GetType, so it must be a name the runtime can load, such
                    // as System.Decimal.
                    DataColumn dc = new DataColumn(columnItem["Name"].Value.Replace("\"", ""), Type.GetType(columnItem["__type"].Value.Replace("\"", "")));

                    dtJSON.Columns.Add(dc);
                }

                JavaScriptArray jsonRows = dtAjax["Rows"] as JavaScriptArray;
                string value;

                //通过json Rows对象来获取datatable的详细数据
                foreach (JavaScriptObject rowItem in jsonRows)
                {
                    DataRow dr = dtJSON.NewRow();

                    // Cells are filled by walking the table's columns, so row members with no
                    // matching column are ignored, and every column must have an entry in each
                    // row.
                    foreach (DataColumn columnItem in dtJSON.Columns)
                    {
                        value = rowItem[columnItem.ColumnName].Value;
                        if (columnItem.DataType != typeof(Boolean))
                        {
                            // Non-Boolean values are expected in quoted form. A raw "12.5" with
                            // its quotes becomes 12.5, a pair of bare quotes becomes "" and leaves
                            // the cell at its default, and a value shorter than two characters
                            // throws.
                            value = value.Substring(1, value.Length - 2);
                        }
                        else
                        {
                            // Matching is by substring and ignores case: "True", "1" and "10" all
                            // give true, while "false" and "0" give false; so a Boolean cell is
                            // always assigned.
                            if (value.ToLower().IndexOf("true") > -1 || value.ToLower().IndexOf("1") > -1)
                            {
                                value = "true";
                            }
                            else
                            {
                                value = "false";
                            }

                        }
                        // Guid columns are detected by their type name and parsed with the Guid
                        // constructor.
                        if (columnItem.DataType.ToString() == "System.Guid" && !string.IsNullOrEmpty(value))
                        {
                            dr[columnItem.ColumnName] = new Guid(value);

                        }
                        else if (!string.IsNullOrEmpty(value))
                        {
                            // Convert.ChangeType parses with the current culture, so decimal and
                            // date text must match the server's culture settings.
                            dr[columnItem.ColumnName] = Convert.ChangeType(value, columnItem.DataType);
                        }

                    }
                    dtJSON.Rows.Add(dr);
                }
            }
            catch (Exception ex)
            {
                // Any parsing or conversion failure ends the whole conversion; rows built so far
                // are lost with the local table.
                throw ex;
            }


            return dtJSON;

        }

        /// <summary>
        /// 把Object转换成DataTable
        /// </summary>
        /// <param name="filterFieldList">过滤的字段list</param>
        public static DataTable ConvertJSONObjectToDataTable(JavaScriptObject dtAjax, System.Collections.Generic.List<string> filterFieldList)
        {
            DataTable dtJSON = new DataTable();
            string strTemp = string.Empty;
            try
            {
                JavaScriptArray jsonColumns = dtAjax["Columns"] as JavaScriptArray;

                //通过json Columns对象来获取datatable的表构架
                foreach (JavaScriptObject columnItem in jsonColumns)
                {
                    string columnName = columnItem["Name"].Value.Replace("\"", "");
                    if (!filterFieldList.Contains(columnName))
                    {
                        DataColumn dc = new DataColumn(columnName, Type.GetType(columnItem["__type"].Value.Replace("\"", "")));

                        dtJSON.Columns.Add(dc);
                    }
                }

                JavaScriptArray jsonRows = dtAjax["Rows"] as JavaScriptArray;
                string value;

                //通过json Rows对象来获取datatable的详细数据
                foreach (JavaScriptObject rowItem in jsonRows)
                {
                    DataRow dr = dtJSON.NewRow();

                    foreach (DataColumn columnItem in dtJSON.Columns)
                    {
                        string colName = columnItem.ColumnName;
                        value = rowItem[columnItem.ColumnName].Value;
                        if (columnItem.DataType != typeof(Boolean))
                        {
                            value = value.Substring(1, value.Length - 2);
                        }
                        else
                        {
                            if (value.ToLower().IndexOf("true") > -1 || value.ToLower().IndexOf("1") > -1)
                            {
                                value = "true";
                            }
                            else
                            {
                                value = "false";
                            }

                        }
                        if (columnItem.DataType.ToString() == "System.Guid" && !string.IsNullOrEmpty(value))
                        {
                            dr[columnItem.ColumnName] = new Guid(value);

                        }
                        else if (!string.IsNullOrEmpty(value))
                        {
                            dr[columnItem.ColumnName] = Convert.ChangeType(value, columnItem.DataType);
                        }

                    }
                    dtJSON.Rows.Add(dr);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }


            return dtJSON;

        }

        /// <summary>
        /// 把JSON@dt内容转换到table中
        /// </summary>
        public static DataTable ConvertJSONObjectToDataTable(DataTable dtSchema, JavaScriptObject dtAjax)
        {
            DataTable dtJSON = dtSchema.Clone();
            try
            {
                JavaScriptArray jsonRows = null;
                jsonRows = dtAjax["Rows"] as JavaScriptArray;

                //foreach处理Rows值 
                foreach (JavaScriptObject rowItem in jsonRows)
                {
                    DataRow dr = dtJSON.NewRow();

                    foreach (DataColumn columnItem in dtJSON.Columns)
                    {
                        string value = null;
                        value = rowItem[columnItem.ColumnName].Value;
                        if (columnItem.DataType != typeof(Boolean))
                        {
                            value = value.Substring(1, value.Length - 2);
                        }
                        else
                        {
                            if (value.ToLower().IndexOf("true") > -1 || value.ToLower().IndexOf("1") > -1)
                            {
                                value = "true";
                            }
                            else
                            {
                                value = "false";
                            }
                        }
                        if (columnItem.DataType.ToString() == "System.Guid" && !string.IsNullOrEmpty(value))
                        {
                            dr[columnItem.ColumnName] = new Guid(value);

                        }
                        else if (!string.IsNullOrEmpty(value))
                        {
                            dr[columnItem.ColumnName] = Convert.ChangeType(value, columnItem.DataType);
                        }

                    }
                    // Adding the row enforces the constraints and AllowDBNull settings copied from
                    // the schema, so a row that violates them throws and is rethrown.
                    dtJSON.Rows.Add(dr);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }


            return dtJSON;

        }

        /// <summary>
        /// 把JSON@dt内容转换到table中
        /// </summary>
        /// <param name="filterFieldList">过滤的字段list</param>
        public static DataTable ConvertJSONObjectToDataTable(DataTable dtSchema, JavaScriptObject dtAjax, System.Collections.Generic.List<string> filterFieldList)
        {
            DataTable dtJSON = dtSchema.Clone();
            try
            {
                JavaScriptArray jsonRows = null;
                jsonRows = dtAjax["Rows"] as JavaScriptArray;

                //foreach处理Rows值 
                foreach (JavaScriptObject rowItem in jsonRows)
                {
                    DataRow dr = dtJSON.NewRow();

                    foreach (DataColumn columnItem in dtJSON.Columns)
                    {
                        // Filtered columns are skipped before their row entry is read, so the
                        // payload may leave them out.
                        if (!filterFieldList.Contains(columnItem.ColumnName))
                        {
                            string value = null;
                            if (rowItem[columnItem.ColumnName] == null)
                            {
                                dr[columnItem.ColumnName] = DBNull.Value;
                                continue;
                            }
                            value = rowItem[columnItem.ColumnName].Value;
                            if (columnItem.DataType != typeof(Boolean))
                            {
                                // Missing entries were handled above, so only present values reach
                                // the quote stripping, which still needs at least two characters.
                                value = value.Substring(1, value.Length - 2);
                            }
                            else
                            {
                                if (value.ToLower().IndexOf("true") > -1 || value.ToLower().IndexOf("1") > -1)
                                {
                                    value = "true";
                                }
                                else
                                {
                                    value = "false";
                                }
                            }
                            if (columnItem.DataType.ToString() == "System.Guid" && !string.IsNullOrEmpty(value))
                            {
                                dr[columnItem.ColumnName] = new Guid(value);

                            }
                            else if (!string.IsNullOrEmpty(value))
                            {
                                dr[columnItem.ColumnName] = Convert.ChangeType(value, columnItem.DataType);
                            }
                        }



                    }
                    dtJSON.Rows.Add(dr);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }


            return dtJSON;

        }

    }
}
