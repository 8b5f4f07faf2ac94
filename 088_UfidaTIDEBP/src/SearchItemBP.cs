/*
 * Answers search-item queries for the IDE business layer. FindTableByParent filters a fixed
 * four-row inline table of item categories, checking the caller's column list with IsColumnList
 * before putting it into SQL. The other lookups forward to the entity object Be from the base
 * class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.MetaInfo;
using System.Collections;
using Ufida.T.IDE.Interface;
using Ufida.T.IDE.BE;

namespace Ufida.T.IDE.BP
{
    public class SearchItemBP : Ufida.T.BAP.BusinessApplication.Entity.BusinessEntityBpBase<SearchItemBE, SearchItemAA>, ISearchItemService
    {
        public Ufida.T.EAP.Data.UFTable FindTableByParent(string selectedFields, string parentCode)
        {
            string parentCodeStr = "";
            DBSession dBSession = DBSessionFactory.getDBSession();
            // An empty field list selects every column. Any other list must pass IsColumnList, or
            // the call throws before any query runs.
            if (!string.IsNullOrEmpty(selectedFields) && !IsColumnList(selectedFields))
                throw new ArgumentException("selectedFields");
            // Without a parent code, the always-true filter returns all four rows. With one,
            // single quotes are doubled, so O'x becomes O''x inside the literal.
            if (string.IsNullOrEmpty(parentCode))
                parentCodeStr = " 1=1 ";
            else
                parentCodeStr = "id='" + parentCode.Replace("'", "''") + "'";


            string sqlTable = " select {0} from ( select '1' as ID,'1' as Name ,'基础档案' as title,1 EndGrade union select '2','2','选单列表',1" +
            "union select '3','3','单据',1 union select '4','4','报表',1) t where {1}";


            Ufida.T.EAP.Data.UFTable all = dBSession.findTable(string.Format(sqlTable, string.IsNullOrEmpty( selectedFields)?"*": selectedFields , 
                parentCodeStr));

            return all;
        }

        /// <summary>
        /// Each comma-separated item may be a star, or an optionally qualified, optionally
        /// bracketed column with an optional alias, such as [t].Name AS n.
        /// </summary>
        private static readonly Regex ColumnItemPattern = new Regex(
            @"^\s*(\*|(\[?\w+\]?\.)?(\*|\[?\w+\]?)(\s+(as\s+)?\[?\w+\]?)?)\s*$",
            RegexOptions.IgnoreCase);

        private static bool IsColumnList(string fields)
        {
            foreach (string item in fields.Split(','))
            {
                // One failing item, including an empty one left by a trailing comma, rejects the
                // whole list.
                if (!ColumnItemPattern.IsMatch(item))
                    return false;
            }
            return true;
        }

        public bool FlagValueGet(StateType type, int Status)
        {
            // Tests for shared bits: a type of 4 with Status 6 gives 4 & 6 = 4, so the result is
            // true.
            return (((int)type & Status) == 0) ? false : true;
        }
        public IList FindExportList()
        {
            return ((BusinessEntityTemplate<SearchItemAA>)Be).FindList("","");
        }


        public SearchItemAA CreateByDtoInfo(DTOObjDTO DTO)
        {
            SearchItemAA SearchItemAASingle = new SearchItemAA();
            return SearchItemAASingle;
        }

        public string GetVoucherDetailDto(string VoucherDtoName, string vouchername)
        {


            return Be.GetVoucherDetailDto(VoucherDtoName, vouchername);
        }


        public bool GetIsExistSearchItem(string searchname, string fieldname)
        {
            return Be.GetIsExistSearchItem(searchname, fieldname);
        }
        public string GetSearchidBySearchName(string SearchName)
        {
            return Be.GetSearchidBySearchName(SearchName);

        }

    }
}
