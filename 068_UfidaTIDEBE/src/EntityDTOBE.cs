/*
 * Saves entity DTO records with SQL generated from the DTO, and narrows paged searches to entity
 * documents whose menu has no parent menu. Create and Update each build their statement through
 * NewDTOSqlHelper, quote the order column, and run the statement between beginTransaction and
 * endTransaction.
 */
using System;
using System.Linq;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Dal;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.BAP.BusinessApplication.Services;
using Ufida.T.EAP.MetaInfo.Enums;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.MetaInfo.Services;
using Ufida.T.EAP.MetaInfo.Services.Impl;


namespace Ufida.T.IDE.BE
{
    public class EntityDTOBE : BusinessEntityTemplate<EntityDTO>
    {

        protected override void Create()
        {
            var session = DBSessionFactory.getDBSession();
            //1、插入记录到DTO元数据表
            string strSql = NewDTOSqlHelper.getCreateString(session, base.DTO, null, new OqlCommand());
            // ORDER is a reserved SQL word, so the column named order is bracket-quoted; only a
            // match between two commas in the generated column list is rewritten.
            strSql = strSql.Replace(",order,", ",[order],");
            session.beginTransaction();
            try
            {
                session.executeNonQuery(strSql);
            }
            finally
            {
                session.endTransaction();
            }
        }
        protected override void Update()
        {
            var session = DBSessionFactory.getDBSession();
            string strSql = NewDTOSqlHelper.getUpdateString(new OqlCommand(), session, base.DTO, false, null, null);
            strSql = strSql.Replace(",order,", ",[order],");
            session.beginTransaction();
            try
            {
                session.executeNonQuery(strSql);
            }
            finally
            {
                session.endTransaction();
            }
        }

        /// <summary>
        /// 过滤菜单生成实体单据
        /// </summary>
        public override UFTable FindPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize, string selectFields, string aggregateField)
        {
            //过滤菜单生成单据
            int inOrderBy = whereOql.ToLower().IndexOf("order by");
            // Without an ORDER BY, the SupMenuID filter is appended at the end; otherwise it is
            // inserted just before ORDER BY. For example, "Name like 'a%' order by code" becomes
            // "Name like 'a%'  and (...) order by code". A condition that already mentions
            // supmenuid is left as is, and whereOql must not be null.
            if (inOrderBy < 0)
            {  
                if (!whereOql.ToLower().Contains("supmenuid"))
                    whereOql += " and (MenuInfoDTO.SupMenuID IS NULL OR MenuInfoDTO.SupMenuID='') ";
            }
            else
            {
                if (!whereOql.ToLower().Contains("supmenuid"))
                {
                    whereOql = whereOql.Insert(inOrderBy, " and (MenuInfoDTO.SupMenuID IS NULL OR MenuInfoDTO.SupMenuID='') ");
                    
                }
            }
            // The aggregate field passed in is replaced with an empty string.
            return base.FindPage(out totalCount, out totalPage, whereOql, currentPage, pageSize, selectFields, string.Empty);
        }


    }
}
