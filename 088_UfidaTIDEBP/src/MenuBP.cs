/*
 * Reads the eap_menu table directly through a DBSession and returns menus either as raw tables or
 * as MenuInfoDTO lists. FindTableByParent returns the children of one parent, with the column list
 * checked and bracketed by ColumnList. The two parameterless finders collect menu codes by
 * splitting inID values on underscores. They then load the visible menus with those codes, ordered
 * by Grade and Order, and map the rows through ConvertData. The overloads taking value and level
 * narrow that list to top-level menus or to the children of one menu, and flag which returned
 * menus have no children.
 */
namespace Ufida.T.IDE.BP
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
    using System.Text;
    using System.Text.RegularExpressions;

    using Ufida.T.EAP.Domains;
    using Ufida.T.EAP.MetaInfo;
	using Ufida.T.EAP.Query;
	using Ufida.T.EAP.QueryExt.Interface;
    using Ufida.T.EAP.Util;
	using Ufida.T.DB;
	using Ufida.T.BAP.BusinessApplication.DataAccess;
	using Ufida.T.BAP.BusinessApplication.Entity;	
	using Ufida.T.BAP.BusinessApplication.Exceptions;
	using Ufida.T.BAP.BusinessApplication.Validation;
	using Ufida.T.BAP.Base;
	using Ufida.T.IDE.Interface;
	using Ufida.T.EAP.Data;
	using Ufida.T.EAP.Query.Interface;
	using Ufida.T.IDE.BE;
    using Ufida.T.EAP.Aop;
    using Ufida.T.EAP.Dal;
    using System.Data;

	///<summary>
	/// 菜单服务
	///</summary>
	public class MenuBP : BusinessEntityBpBase<Menu,MenuInfoDTO>, IIDEMenuService
    { 

        #region 根据父结点ID得到子节点       
        /// <summary>
        /// 根据父结点ID得到子节点
        /// </summary>
        /// <param name="selectedFields">要显示的字段</param>
        /// <param name="parentCode">父节点ID</param>
        /// <returns>UFTable</returns>
        public UFTable FindTableByParent(string selectedFields, string parentCode)
        {
            string searchSQL = "";
            DBSession session = DBSessionFactory.getDBSession();

            //判断父节点是否存在
            if (string.IsNullOrEmpty(parentCode))
                searchSQL = "SupMenuID IS NULL OR SupMenuID=''";
            else
                searchSQL = "SupMenuID='" + parentCode.Replace("'", "''") + "'";
            // The session is checked after the filter is built and before it is used; a missing
            // session ends the call with an exception.
            if (session == null)
                throw new Exception("dev:DBSession为空！请重启IIS！");
            // Rows come back sorted by the order column, bracketed because Order is a reserved
            // word in SQL.
            return session.findTable(string.Format("select {0} from eap_menu where {1} order by [order]", ColumnList(selectedFields), searchSQL));
        } 

        //将字段列表转换为带方括号的列名列表
        private static string ColumnList(string selectedFields)
        {
            // Validates and brackets a comma-separated column list, e.g. " Name ,[Order]" becomes
            // "[Name],[Order]"; null or empty gives *, and any entry that is not word characters
            // after removing one bracket pair throws ArgumentException.
            if (string.IsNullOrEmpty(selectedFields))
                return "*";
            string[] fields = selectedFields.Split(',');
            for (int i = 0; i < fields.Length; i++)
            {
                string field = fields[i].Trim();
                // A lone * entry is kept unbracketed.
                if (field == "*")
                {
                    fields[i] = field;
                    continue;
                }
                // Only a pair longer than two characters is unwrapped, so [] stays as is and then
                // fails the check.
                if (field.Length > 2 && field.StartsWith("[") && field.EndsWith("]"))
                    field = field.Substring(1, field.Length - 2);
                if (!Regex.IsMatch(field, @"^\w+$"))
                    throw new ArgumentException("selectedFields");
                fields[i] = "[" + field + "]";
            }
            return string.Join(",", fields);
        }
        #endregion

        #region 加载含有报表的菜单
        /// <summary>
        /// 加载含有报表的菜单
        /// </summary>
        /// <returns></returns>
        public IList FindListWhichHasReport()
        {
            DBSession session = DBSessionFactory.getDBSession();
            // Selects the inID of each menu whose inID contains the menucode of some report
            // template as a substring (charindex above zero).
            string strSql = @" 
SELECT inID FROM eap_menu m
WHERE EXISTS(
SELECT menucode FROM eap_reporttemplate r WHERE charindex(r.menucode,m.inID)>0) 
order by inID ";
            UFTable u = session.findTable(strSql);
            Hashtable ht = new Hashtable();
            foreach (DataRow dr in u.DataTable.Rows)
            {
                if (dr["inID"] == null || dr["inID"] == DBNull.Value || dr["inID"].ToString() == "")
                    continue;
                // Each inID is split on underscores and every segment is collected once in the
                // Hashtable, e.g. A_B_C adds A, B and C; repeated segments from other rows are
                // skipped.
                string[] strIDs = dr["inID"].ToString().Split('_');
                foreach (string strID in strIDs)
                {
                    if (ht.ContainsKey(strID))
                        continue;
                    ht.Add(strID, true);
                }
            }
            StringBuilder sbParam=new StringBuilder();
            foreach (DictionaryEntry de in ht)
            {
                if(sbParam.Length>0)
                    sbParam.Append(",");
                // Builds a quoted IN list from the collected segments; Hashtable order does not
                // matter because the final query sorts by Grade and Order.
                sbParam.AppendFormat("'{0}'", de.Key.ToString().Replace("'", "''"));
            }
            // Returns null, not an empty list, when no segments were found.
            if (sbParam.Length == 0) return null;
            // Only visible menus whose code equals one of the segments are loaded.
            strSql = string.Format("SELECT * FROM eap_menu where Visibility=1 and code in({0}) order by Grade,[Order]", sbParam.ToString());
            u = session.findTable(strSql);
            List<MenuInfoDTO> result = ConvertData(u) as List<MenuInfoDTO>;
            return result;
        }
        /// <summary>
        /// 将表转化为对象列表
        /// </summary>
        /// <param name="tb"></param>
        /// <returns></returns>
        private IList ConvertData(UFTable tb)
        {

            // Maps each row to a MenuInfoDTO, using 0, an empty string or false for NULL columns;
            // numeric columns are parsed from their text, and IsControl must hold a boolean value
            // for the cast. A null or empty table gives an empty list.
            List<MenuInfoDTO> al = new List<MenuInfoDTO>();
            if (tb != null && tb.Count > 0)
            {
                MenuInfoDTO dto;
                foreach (DataRow dr in tb.DataTable.Rows)
                {
                    dto = new MenuInfoDTO();
                    dto.AccountType = dr["AccountType"] != null && dr["AccountType"] != DBNull.Value ? int.Parse(dr["AccountType"].ToString()) : 0;
                    dto.AutoID = dr["AutoID"] != null && dr["AutoID"] != DBNull.Value ? int.Parse(dr["AutoID"].ToString()) : 0;
                    dto.Code = dr["Code"] != null && dr["Code"] != DBNull.Value ? dr["Code"].ToString() : "";
                    dto.ID = dr["ID"] != null && dr["ID"] != DBNull.Value ? dr["ID"].ToString() : "";
                    dto.InID = dr["InID"] != null && dr["InID"] != DBNull.Value ? dr["InID"].ToString() : "";
                    dto.Name = dr["Name"] != null && dr["Name"] != DBNull.Value ? dr["Name"].ToString() : "";
                    dto.RequestUrl = dr["RequestUrl"] != null && dr["RequestUrl"] != DBNull.Value ? dr["RequestUrl"].ToString() : "";
                    dto.Grade = dr["Grade"] != null && dr["Grade"] != DBNull.Value ? int.Parse(dr["Grade"].ToString()) : 0;
                    dto.SupMenuID = dr["SupMenuID"] != null && dr["SupMenuID"] != DBNull.Value ? dr["SupMenuID"].ToString() : "";
                    dto.SubID = dr["SubID"] != null && dr["SubID"] != DBNull.Value ? dr["SubID"].ToString() : "";
                    // Visibility is taken from the Visibility column; a value of 1 means visible.
                    dto.Visibility = dr["Visibility"] != null && dr["Visibility"] != DBNull.Value ? Convert.ToInt32(dr["Visibility"]) == 1 : false;
                    dto.IsControl = dr["IsControl"] != null && dr["IsControl"] != DBNull.Value ? (bool)dr["IsControl"] : false;
                    dto.Order = dr["Order"] != null && dr["Order"] != DBNull.Value ? int.Parse(dr["Order"].ToString()) : 0;
                    al.Add(dto);
                }
            }
            return al;
        }

        #endregion
        #region 查找当前结点及以下的节点
        /// <summary>
        /// 查找当前结点及以下的节点
        /// </summary>
        /// <param name="value"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public IList FindListWhichHasReport(object value, int level)
        {
            // Passes a null from FindListWhichHasReport straight through.
            List<MenuInfoDTO> mmlist = FindListWhichHasReport() as List<MenuInfoDTO>;
            if (mmlist == null) return mmlist;
            IList results = mmlist;
            // The value root selects menus with Grade 0; any other value must be the ID of a menu
            // in the list, matched case-insensitively, and the children whose SupMenuID equals
            // that menu's Code are returned.
            if (value.ToString() == "root")
            {
                results = mmlist.FindAll(o => o.Grade == 0);
            }
            else
            {
                MenuInfoDTO node = mmlist.Find(o=>o.ID.ToString().Equals(value.ToString(),StringComparison.CurrentCultureIgnoreCase));
                results = mmlist.FindAll(delegate(MenuInfoDTO o) { return o.SupMenuID.Equals(node.Code,StringComparison.CurrentCultureIgnoreCase); });
            }
            foreach (MenuInfoDTO item in results)
            {
                // EndGrade is true when no menu in the full list has this item's Code as its
                // SupMenuID, e.g. a menu with code X and no rows pointing to X is a leaf.
                item.EndGrade = !mmlist.Exists(o => o.SupMenuID.Equals(item.Code, StringComparison.CurrentCultureIgnoreCase));
            }
            return results;
        }
        #endregion

        #region 加载所有菜单

        /// <summary>
        /// 加载所有菜单
        /// </summary>
        /// <returns></returns>
        public IList FindListWithAll()
        {
            DBSession session = DBSessionFactory.getDBSession();
            // Same flow as FindListWhichHasReport, but starts from the inID of every menu instead
            // of only those tied to report templates.
            string strSql = @" SELECT inID FROM eap_menu order by inID ";
            UFTable u = session.findTable(strSql);
            Hashtable ht = new Hashtable();
            foreach (DataRow dr in u.DataTable.Rows)
            {
                if (dr["inID"] == null || dr["inID"] == DBNull.Value || dr["inID"].ToString() == "")
                    continue;
                string[] strIDs = dr["inID"].ToString().Split('_');
                foreach (string strID in strIDs)
                {
                    if (ht.ContainsKey(strID))
                        continue;
                    ht.Add(strID, true);
                }
            }
            StringBuilder sbParam = new StringBuilder();
            foreach (DictionaryEntry de in ht)
            {
                if (sbParam.Length > 0)
                    sbParam.Append(",");
                sbParam.AppendFormat("'{0}'", de.Key.ToString().Replace("'", "''"));
            }
            // Returns null when no menu has a non-empty inID.
            if (sbParam.Length == 0) return null;
            strSql = string.Format("SELECT * FROM eap_menu where Visibility=1 and code in({0}) order by Grade,[Order]", sbParam.ToString());
            u = session.findTable(strSql);
            List<MenuInfoDTO> result = ConvertData(u) as List<MenuInfoDTO>;
            return result;
        }
        #endregion

        /// <summary>
        /// 查找当前结点及以下的节点
        /// </summary>
        /// <param name="value"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public IList FindListWithAll(object value, int level)
        {
            // Same narrowing as the report-only overload, applied to the list from
            // FindListWithAll; null is returned when that list is null.
            List<MenuInfoDTO> mmlist = FindListWithAll() as List<MenuInfoDTO>;
            if (mmlist == null) return mmlist;
            IList results = mmlist;
            if (value.ToString() == "root")
            {
                results = mmlist.FindAll(o => o.Grade == 0);
            }
            else
            {
                MenuInfoDTO node = mmlist.Find(o => o.ID.ToString().Equals(value.ToString(), StringComparison.CurrentCultureIgnoreCase));
                results = mmlist.FindAll(delegate(MenuInfoDTO o) { return o.SupMenuID.Equals(node.Code, StringComparison.CurrentCultureIgnoreCase); });
            }
            foreach (MenuInfoDTO item in results)
            {
                item.EndGrade = !mmlist.Exists(o => o.SupMenuID.Equals(item.Code, StringComparison.CurrentCultureIgnoreCase));
            }
            return results;
        }



	}
}
