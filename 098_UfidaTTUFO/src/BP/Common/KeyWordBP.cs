/*
 * Keeps the usage flag of auxiliary accounting keywords in GL_KeyWord in step with a list of
 * auxiliary accounting items, and offers list, table, page and by-ID searches over keyword
 * records. Update first resets the flag for every auxiliary keyword in a committed SQL
 * transaction. It then reloads the keywords whose code matches an item name and saves each one as
 * used through the DTO persister. The search methods share one pattern: they build an OqlCommand
 * from the caller's condition text and hand it to a new NewDTOPersister, with an empty KeyWordDTO
 * as the type.
 */
namespace Ufida.T.TUFO.BP.Common
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Ufida.T.EAP.Aop;
    using Ufida.T.EAP.Dal;
    using Ufida.T.EAP.Data;
    using Ufida.T.EAP.Domains;
    using Ufida.T.GL.DTO.AccessDataFunc;
    using Ufida.T.SM.AuxAccounting.DTO;
    using Ufida.T.SM.AuxAccounting.Interface;

    public class KeyWordBP
    {
        /// <summary>
        /// 更新操作标志.
        /// </summary>
        /// <param name="auxAccList">辅助核算列表</param>
        public void Update(IList<AuxiliaryAccountingDTO> auxAccList)
        {
            //将辅助核算关键字Is标记全部停用
            StopAllAuxAccWord();

           // Item names, quoted with their quotes doubled, are joined with commas into the list of
           // keyword codes to find; an empty list finds no keyword.
           string whereoql = string.Empty;
            //停用开启的辅助核算关键字
            foreach (AuxiliaryAccountingDTO item in auxAccList)
            {
                if (string.IsNullOrEmpty(whereoql))
                {
                    // A null item name throws here on Replace.
                    whereoql = "'" + item.Name.Replace("'", "''") + "'";
                }
                else
                {
                    // For names A and B this yields 'A','B', which gives the condition code in
                    // ('A','B').
                    whereoql = whereoql + ",'" + item.Name.Replace("'", "''") + "'";
                }
            }

            // Every keyword returned is marked used again and saved as updated.
            IList list = FindList(string.IsNullOrEmpty(whereoql) ? "1<>1" : "code in (" + whereoql + ")");

            // Keywords are matched by code only, so any keyword whose code equals an item name is
            // set used; auxiliary keywords with no matching item stay off after the reset above.
            foreach (KeyWordDTO item in list)
            {
              item.IsUsed = 1;
              // Each keyword is saved in its own persister call, apart from the reset, which is
              // already committed; an exception partway through leaves the remaining keywords off.
              UpdateAuxAccWord(item);
            }
        }

        /// <summary>
        /// 将所有辅助核算Is开头关键字设为停用
        /// </summary>
        public static void StopAllAuxAccWord()
        {
            DBSession session = DBSessionFactory.getDBSession();
            // Plain SQL on GL_KeyWord resets the flag only for rows with isAuxAcc = 1; other
            // keywords keep their state.
            string updateOql = " update GL_KeyWord set isUsed = 0 where isAuxAcc = 1";

            try
            {
                // The reset runs in its own transaction and is committed before Update reloads any
                // keyword.
                session.beginTransaction();
                session.executeNonQuery(updateOql);
                session.commit();
            }
            catch (Exception ex)
            {
                // On failure the transaction is rolled back and the exception is rethrown, so
                // Update stops before turning any keyword back on.
                session.rollback();
                throw ex;
            }
            finally
            {
                // The session is closed on both success and failure.
                session.close();
            }
        }

        /// <summary>
        /// 更新辅助核算Is开头关键字
        /// </summary>
        /// <param name="keyWordDTO">辅助核算Is开头关键字</param>
        public static void UpdateAuxAccWord(KeyWordDTO keyWordDTO)
        {
            NewDTOPersister persister = new NewDTOPersister();
            // The DTO is marked Updated here, so callers only need to change its fields before
            // calling.
            keyWordDTO.Status = DTOStatus.Updated;
            persister.Update(keyWordDTO);
        }

        /// <summary>
        /// where数据库语句（缺失where）.
        /// </summary>
        /// <param name="whereOql">whereOql查询语句</param>
        /// <returns>KeyWordDTO集合列表</returns>
        public static IList FindList(string whereOql)
        {
            OqlCommand cmd = new OqlCommand();
            // The caller supplies the condition without the where keyword; ParamerUtil passes an
            // empty string.
            cmd.WhereOql = whereOql;
            cmd.StandardLevel = 1;
            cmd.IncludeAssociation = false;

            NewDTOPersister persister = new NewDTOPersister();
            IList list = persister.Search(new KeyWordDTO(), cmd);

            return list;
        }

        /// <summary>
        /// 返回UFTable.
        /// </summary>
        /// <param name="whereOql">whereOql查询语句</param>
        /// <returns>UFTable集合列表</returns>
        public static UFTable FindTable(string whereOql)
        {
            OqlCommand cmd = new OqlCommand();
            cmd.WhereOql = whereOql;
            cmd.StandardLevel = 1;
            cmd.IncludeAssociation = false;

            NewDTOPersister persister = new NewDTOPersister();
            UFTable tablel = persister.SearchTable(new KeyWordDTO(), cmd);

            return tablel;
        }

        /// <summary>
        /// 返回UFTable页面格式，包括最大总数，最大页数.
        /// </summary>
        /// <param name="totalCount">最大总数</param>
        /// <param name="totalPage">最大页数</param>
        /// <param name="whereOql">whereOql查询语句</param>
        /// <param name="currentPage">当前页面</param>
        /// <param name="pageSize">页面大小</param>
        /// <returns>UFTable</returns>
        public static UFTable FindPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize)
        {
            OqlCommand cmd = new OqlCommand();
            cmd.WhereOql = whereOql;
            // Unlike FindList and FindTable, no StandardLevel is set here.
            cmd.IncludeAssociation = false;

            NewDTOPersister persister = new NewDTOPersister();
            UFTable tablel = persister.SearchTablePage(out totalCount, out totalPage, currentPage, pageSize, new KeyWordDTO(), cmd);

            // The counts the persister reports through the out parameters are replaced with the
            // table's PagePara values when those exist; with no table or no paging data, both
            // become 0.
            if (tablel != null && tablel.PagePara != null)
            {
                totalCount = tablel.PagePara.TotalCount;
                totalPage = tablel.PagePara.TotalPageNum;
            }
            else
            {
                totalCount = 0;
                totalPage = 0;
            }

            return tablel;
        }

        /// <summary>
        /// 通过ID获取DTO
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>KeyWordDTO</returns>
        public static KeyWordDTO FindDtoById(object id)
        {
            // A null id returns null without a query; the as cast also gives null if the result is
            // not a KeyWordDTO.
            if (id == null)
            {
                return null;
            }

            NewDTOPersister persister = new NewDTOPersister();

            return persister.SearchByID(new KeyWordDTO(), id) as KeyWordDTO;
        }
    }
}
