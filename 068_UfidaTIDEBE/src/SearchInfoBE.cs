/*
 * Manages saved search definitions and their items. Create rejects a DTO whose Name, Code or Title
 * already exists, and the create and update hooks run Validate, which enforces name, title and
 * search-type limits. New DTOs default to SearchType 1. The public helpers run raw SQL on sessions
 * from DBSessionFactory: one reads a relation property name, one deletes a search item with its
 * plan items, and one loads a search with its items and control records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Dal;

namespace Ufida.T.IDE.BE
{
    public class SearchInfoBE : BusinessEntityTemplate<Ufida.T.EAP.MetaInfo.SearchInfoAA>
    {
        protected override void OnCreating()
        {
            // Validate runs before the base hook, so a DTO that fails it never reaches
            // base.OnCreating; OnUpdating follows the same order.
            Validate();
            base.OnCreating();
        }

        protected override void OnUpdating()
        {
            Validate();
            base.OnUpdating();
        }

        /// <summary>
        /// The same OqlCommand is reused and only OPathStr changes, so each CheckUnqueForCreate
        /// tests one field on its own. A duplicate throws a plain Exception, which passes through
        /// the PlatformException catch. A PlatformException with code DTOManage1003 becomes
        /// BusinessException AA0351 for Name and AA0352 for Code and Title.
        /// </summary>
        protected override void Create()
        {
            OqlCommand cm = new OqlCommand();
            cm.OPathStr = "Name";

            try 
            { 
                if (new NewDTOPersister().CheckUnqueForCreate(this.DTO, cm)) throw new Exception("创建查询时名称重复"); 
            }
            catch (PlatformException e)
            {
                if (e.ErrorCode == "DTOManage1003") throw new BusinessException("AA0351");
            }
            cm.OPathStr = "Code";

            try 
            { 
                if (new NewDTOPersister().CheckUnqueForCreate(this.DTO, cm)) throw new Exception("创建查询时编码重复"); }
            catch (PlatformException e) { 
                if (e.ErrorCode == "DTOManage1003") 
                    throw new BusinessException("AA0352");
            }
            cm.OPathStr = "Title";
            try 
            { 
                if (new NewDTOPersister().CheckUnqueForCreate(this.DTO, cm)) 
                    throw new Exception("创建查询时标题重复"); 
            }
            catch (PlatformException e) 
            { 
                if (e.ErrorCode == "DTOManage1003") 
                    throw new BusinessException("AA0352"); 
            }
            Utility.ProcessCustomerDevelopFlag(this.DTO);

            base.Create();
        }

        protected override void OnSetDefaultValue()
        {
            // Runs after the base defaults, so these two values replace whatever the base set.
            base.OnSetDefaultValue();

            this.DTO.SearchType = 1;
            this.DTO.Searchtypename = "基础档案";
          
        }
        /// <summary>
        /// Checks run in order and the first failure throws, so a null Name is reported before any
        /// Title problem. Lengths are measured after Trim: a Name of 50 characters with spaces
        /// around it passes, and 51 fails. Name may not contain a half-width ';' or a full-width
        /// '；'. Title may have up to 100 trimmed characters.
        /// </summary>
        protected override void Validate()
        {
            base.Validate();
            if (this.DTO.Name == null || this.DTO.Name.Trim().Length == 0) 
            {
                throw new Exception("查询名称不能为空");
            }
            if (this.DTO.Name.Trim().Length > 50) 
            {
                throw new Exception("查询名称不允许超过50个字符");
            }
            if (this.DTO.Name.Trim().Contains(";"))
            {
                throw new Exception("查询编码中不能出现半角分号");
            }
            if (this.DTO.Name.Trim().Contains("；"))
            {
                throw new Exception("查询编码中不能出现全角分号");
            }
            if (this.DTO.Title == null || this.DTO.Title.Trim().Length == 0)
            {
                throw new Exception("查询名称不能为空");
            }
            if (this.DTO.Title.Trim().Length > 100)
            {
                throw new Exception("查询名称不允许超过50个字符");
            }
            int MinSearchType = 0;
            int MaxSearchType = 5;

            // Both bounds are inclusive: 0 and 5 pass, while -1 and 6 throw.
            if (this.DTO.SearchType < MinSearchType || this.DTO.SearchType > MaxSearchType)
            {
                throw new Exception("查询类别必须是1，2,3,4 ");
            }
            // The flag is applied only after every check has passed.
            Utility.ProcessCustomerDevelopFlag(this.DTO);
        }

        protected override void OnDeleting()
        {
            base.OnDeleting();
            Utility.ProcessCustomerDevelopFlag(this.DTO);
        }

        /// <summary>
        /// The nested subqueries find the DTO named detailDtoName, then its relation to the DTO
        /// whose id is mainDtoId, then the name of that relation's property. A missing row yields
        /// string.Empty instead of null.
        /// </summary>
        public string GetVoucherDetailDto(string detailDtoName,string mainDtoId)
        {
         
            string sql="select name from eap_DTOProperty where id =(select idProperty from eap_DTORelation where idfromdto=(select id from eap_Dto where name='"+EscapeSqlText(detailDtoName)+"' )"+
                             " and idtodto='"+EscapeSqlText(mainDtoId)+"')";

            DBSession session = DBSessionFactory.getDBSession();
            object value = session.findValue(sql);
            if (value == null)
            {
                return string.Empty;
            }
            else
            {
                string result = value.ToString();
                return result;
            }

        }

        public void DeleteSearchitem(string searchname,string fieldname)
        {
            // Plan items are deleted first because they are found through the search item's id;
            // deleting the search item first would leave the subquery with nothing to match and
            // the plan items in place.
            string sql = "delete EAP_SearchPlanItem_Ext where SearchItemId =(\r\n"+
" select id from EAP_SearchItem_Ext where SearchId=(select id from EAP_SearchInfo_Ext where name='" + EscapeSqlText(searchname)+"' ) and FieldName='" + EscapeSqlText(fieldname) + "')";
            DBSession session = DBSessionFactory.getDBSession();
            session.executeNonQuery(sql);
            sql = "delete EAP_SearchItem_Ext where SearchId=(select id from EAP_SearchInfo_Ext where name='"+EscapeSqlText(searchname)+"' ) and FieldName='"+EscapeSqlText(fieldname)+"'";
            session.executeNonQuery(sql);
        }

        public SearchInfoAA GetSearchinfoByName(string searchname)
        {
            string searchSql = "SELECT Id FROM [EAP_SearchInfo_Ext] WHERE name='" + EscapeSqlText(searchname) + "'";
            DBSession searchSession = DBSessionFactory.getDBSession();
            // The id found for the name is reused as text in both WHERE clauses and in SearchByID
            // below.
            string searchid=searchSession.findValue(searchSql).ToString();
            NewDTOPersister persister = new NewDTOPersister();
            // Items and their control records are fetched separately; each item's control record
            // is found by its item id and added in the items' order.
            IList searchitems = persister.Search(new SearchItemAA(), new OqlCommand() { WhereOql = "searchid='" + searchid + "'" });
            // Control records are selected through a subquery on the same searchid, so only
            // records belonging to this search's items come back.
            IList itemplans = persister.Search(new SearchItemCtrlInfoAA(), new OqlCommand() { WhereOql = "itemid in(select id from EAP_SearchItem_Ext where  searchid='" + searchid + "')" });
            SearchInfoAA searchinfo = persister.SearchByID(new SearchInfoAA(), searchid) as SearchInfoAA;
            for (int i = 0; i < searchitems.Count; i++)
            {
                searchinfo.SearchItemAAs.Add(searchitems[i] as SearchItemAA);
                // Ids are compared as strings, ignoring case, so a Guid and its text form still
                // match. Only the first matching control record is added, and an item without one
                // adds nothing, so SearchItemCtrlInfoAAs can end up shorter than SearchItemAAs.
                SearchItemCtrlInfoAA itemplan = itemplans.Cast<SearchItemCtrlInfoAA>().FirstOrDefault(p => string.Equals(Convert.ToString(p.ItemId), Convert.ToString((searchitems[i] as SearchItemAA).ID), StringComparison.OrdinalIgnoreCase));
                if (itemplan != null)
                {
                    searchinfo.SearchItemCtrlInfoAAs.Add(itemplan);
                }
            }
            return searchinfo;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a quoted SQL literal, e.g. a'b
        /// becomes a''b. Null stays null, and concatenating null into a string adds nothing.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
