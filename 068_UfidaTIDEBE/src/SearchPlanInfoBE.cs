/*
 * Business entity for saved search plans and their item lists. New plans default to system,
 * public, and layout style 2. Create rejects a plan whose search ID and plan name already exist
 * together, then validates; the create and update hooks validate as well. Validate checks the
 * counts, the item order numbers, and the plan's search style against the search type stored for
 * its search info, and throws AA0348 on any failure.
 */
using System;
using System.Linq;
using Ufida.T.DI;

using Ufida.T.EAP.MetaDAL;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;

using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Bas;

using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.BAP.BusinessApplication.BusinessRule;

using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.IDE.BE
{ 
    public class SearchPlanInfoBE : BusinessEntityTemplate<SearchPlanInfoAA>
    {
        public SearchPlanInfoBE() 
        {

        }

        protected override void OnSetDefaultValue()
        {
            base.OnSetDefaultValue();

            this.DTO.IsSystem = true;
            this.DTO.IsPublicPlan = true;

            this.DTO.LayoutStyle = 2;
            this.DTO.LayoutStylename = "垂直布局";
        }

        protected override void OnUpdating()
        {
            this.Validate();

            base.OnUpdating();
        }

        protected override void OnCreating()
        {
            this.Validate();

            base.OnCreating();
        }

        protected override void OnDeleting()
        {
            base.OnDeleting();

            Utility.ProcessCustomerDevelopFlag(this.DTO);
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted query literal, e.g. it's gives
        /// it''s; a null result becomes an empty string.
        /// </summary>
        private static string EscapeQuote(object value)
        {
            string text = Convert.ToString(value);
            return text == null ? string.Empty : text.Replace("'", "''");
        }

        protected override void Create()
        {
            DBSession dbs = DBSessionFactory.getDBSession();

            // Both values pass through EscapeQuote; any row matching this searchid and PlanName
            // counts as a duplicate plan.
            string whereOQL = " searchid = '"+ EscapeQuote(DTO.SearchId) + "' and PlanName = '" + EscapeQuote(DTO.PlanName) + "' ";
            UFTable table = this.FindTable("", whereOQL);
            if (table.Count > 0)
            {
                throw new BusinessException("同一个查询中不能存在重名的查询方案", new Exception("同一个查询中不能存在重名的查询方案"));
            }

            this.Validate();

            Utility.ProcessCustomerDevelopFlag(this.DTO);

            base.Create();
        }

        protected override void Validate()
        {
            // MaxItemCount must be at least 1, and LayoutColumnCount must lie between 1 and
            // MaxItemCount; e.g. a maximum of 4 allows 1 to 4 columns.
            if (DTO.MaxItemCount < 1)
            {
                throw new BusinessException("AA0348");
            }

            if (DTO.LayoutColumnCount < 1 || DTO.LayoutColumnCount > DTO.MaxItemCount)
            {
                throw new BusinessException("AA0348");
            }

            foreach (SearchPlanItemAA SPIAA in DTO.PlanItemAAs)
            {
                int i = SPIAA.OrderNum;

                // Every item's OrderNum must be at least 1; zero and negative values raise the
                // same error.
                if (SPIAA.OrderNum == 0)
                {
                    throw new BusinessException("AA0348");
                }

                if (SPIAA.OrderNum < 1)
                {
                    throw new BusinessException("AA0348");
                }
            }
           
            DBSession dbs = DBSessionFactory.getDBSession();
            // The default applies when no EAP_SearchInfo_Ext row matches IdSearchInfo; only the
            // first row's searchtype is read.
            int searchtype = 1;//1高级查询，4简单查询（且为区内公共查询方案）
            UFTable dt0 = dbs.findTable("select searchtype from EAP_SearchInfo_Ext where id = '" + EscapeQuote(DTO.IdSearchInfo) + "'");
            if (dt0 != null && dt0.Count>0)
            {
                searchtype=Convert.ToInt32(dt0[0]["searchtype"]);
            }

            // Type 4 rejects the simple-query style name, and every other type rejects the
            // advanced-query style name.
            if (searchtype == 4 && DTO.SearchStylename == "简单查询")
            {
                throw new BusinessException("AA0348");
            }

            if (searchtype != 4 && DTO.SearchStylename == "高级查询")
            {
                throw new BusinessException("AA0348");
            }

            Utility.ProcessCustomerDevelopFlag(this.DTO);

            base.Validate();
        }
    }
}
