/*
 * Serves the Eap_MenuTree table: FindTableByParent returns a node's children ordered by showindex,
 * with the column list validated and bracketed by ColumnList, and Create copies Title into Name
 * before the base create.
 */
namespace Ufida.T.IDE.BP
{
	using System;
	using Ufida.T.EAP.Domains;
    using Ufida.T.EAP.MetaInfo;
	using Ufida.T.EAP.Query;
	using Ufida.T.EAP.QueryExt.Interface;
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
    using Ufida.T.EAP.Util;
    using Ufida.T.EAP.Aop;
    using Ufida.T.EAP.Dal;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;

	///<summary>
	/// 功能树服务
	///</summary>
	public class MenuTreeBP : BusinessEntityBpBase<MenuTreeBE,MenuTreeDTO>, IMenuTreeService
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
                searchSQL = " parentID IS NULL";
            else
                searchSQL = "parentID='" + parentCode.Replace("'", "''") + "'";

            // Column names pass through ColumnList, so an entry that is not a plain word throws
            // ArgumentException before any query runs.
            return session.findTable(string.Format("select {0} from Eap_MenuTree where {1} order by showindex", ColumnList(selectedFields), searchSQL));
        }

        //将字段列表转换为带方括号的列名列表
        private static string ColumnList(string selectedFields)
        {
            // Same rules as the menu service's column list: empty gives *, a lone * is kept, one
            // bracket pair is removed, and each remaining name must be word characters and is
            // rewrapped in brackets, e.g. "id, title" gives "[id],[title]".
            if (string.IsNullOrEmpty(selectedFields))
                return "*";
            string[] fields = selectedFields.Split(',');
            for (int i = 0; i < fields.Length; i++)
            {
                string field = fields[i].Trim();
                if (field == "*")
                {
                    fields[i] = field;
                    continue;
                }
                if (field.Length > 2 && field.StartsWith("[") && field.EndsWith("]"))
                    field = field.Substring(1, field.Length - 2);
                if (!Regex.IsMatch(field, @"^\w+$"))
                    throw new ArgumentException("selectedFields");
                fields[i] = "[" + field + "]";
            }
            return string.Join(",", fields);
        }

        /// <summary>
        /// 查找所有内容
        /// </summary>
        public IList FindList(string whereSql)
        {
           // Delegates to the two-argument FindList with an empty first argument and the caller's
           // filter.
           return FindList("",whereSql);
        }
        #endregion

        #region 功能模块重写
        /// <summary>
        /// 创建树节点
        /// </summary>
        /// <param name="dto">树节点信息Dto</param>
        public override void Create(MenuTreeDTO dto)
        {
            // Name is overwritten with Title on every create, so any Name set by the caller is
            // discarded.
            dto.Name = dto.Title;
            base.Create(dto);
        }

        private void Created(MenuTreeDTO menuTreeDTO)
        {
            if (menuTreeDTO != null)
            {
                MenuTreeDTO parentMenuTreeDTO = base.FindById(menuTreeDTO.ParentID);
            }
        }
	#endregion
	}
}
