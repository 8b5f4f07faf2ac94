// Stand-in implementation of the store service (IStore): stores are rows of aa_dr_store under a marketing organisation, read and
// saved by the persister stand-in. A list page of stores joins each store's POS, settle style, cash shield and shift rows
// (aa_dr_store_pos, _settlestyle, _cashshield, _shift), which the store list's own SQL names [POSDetails], [SettleStyleDetails],
// [CashShieldDetails] and [ShiftDetails]; the OQL's StoreDTO is the store's table, whose references' paths the persister follows.
using System;
using System.Data;
using System.Linq;
using Ufida.T.AA.DR.DTO;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.AA.DR.Interface
{
    public class StoreService : BusinessEntityBpBase<BusinessEntityTemplate<StoreDTO>, StoreDTO>, IStore
    {
        /// <summary>A new store under the organisation the argument names (GetEndNode's answer).</summary>
        public override StoreDTO GetInstance(object args)
        {
            StoreDTO store = base.GetInstance(args);
            store.IdmarketingOrgan = args is string && (string)args == "refAdd" ? null : args;
            return store;
        }

        /// <summary>The organisation of the tree node chosen; none for the root.</summary>
        public object GetEndNode(string nodeValue)
        {
            return nodeValue == "root" ? null : nodeValue;
        }

        /// <summary>The partner (customer) of the marketing organisation (aa_marketingorgan.idpartner).</summary>
        public Ufida.T.AA.DTO.PartnerDTO GetPartnerDTO(object idMarketingOrgan)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("id", Convert.ToString(idMarketingOrgan));
            object partner = session.findValue("select idpartner from aa_marketingorgan where id = @id");
            return partner == null || partner == DBNull.Value ? null
                : (Ufida.T.AA.DTO.PartnerDTO)new Ufida.T.EAP.Domains.NewDTOPersister().SearchByID(new Ufida.T.AA.DTO.PartnerDTO(), partner);
        }

        /// <summary>An imported store without an organisation goes under the head office.</summary>
        public void DoMarketingOrgans(ref StoreDTO store)
        {
            if (store.IdmarketingOrgan == null)
                store.IdmarketingOrgan = DBSessionFactory.getDBSession().findValue("select id from aa_marketingorgan where isheaderquaters = 1 order by code");
        }

        /// <summary>An imported store needs a code no other store has, a name and a kind other than the head shop.</summary>
        public void ValidateImportStore(StoreDTO store)
        {
            if (string.IsNullOrEmpty(store.Code) || string.IsNullOrEmpty(store.Name))
                throw new BusinessException("A store needs a code and a name");
            if (store.StoreType != null && string.Equals(store.StoreType.Id, StoreType.Shop, StringComparison.OrdinalIgnoreCase))
                throw new BusinessException("Stores of the kind " + StoreType.Shop + " are not imported: " + store.Code);
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("code", store.Code);
            if (session.getCount("aa_dr_store", "code = @code") > 0)
                throw new BusinessException("The store code " + store.Code + " is taken");
        }

        public override UFTable FindPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize, string selectFields, string aggregateField)
        {
            string select = string.IsNullOrEmpty(selectFields) || selectFields.Trim() == "*" ? "StoreDTO.*" : selectFields;
            DBSession session = DBSessionFactory.getDBSession();
            whereOql = Ufida.T.EAP.Domains.NewDTOPersister.References(session, typeof(StoreDTO), whereOql);
            DataTable all = session.findDataTable("select " + select + " from aa_dr_store StoreDTO"
                + " left join aa_dr_store_pos POSDetails on POSDetails.idstoredto = StoreDTO.id left join aa_dr_store_settlestyle SettleStyleDetails on SettleStyleDetails.idstoredto = StoreDTO.id"
                + " left join aa_dr_store_cashshield CashShieldDetails on CashShieldDetails.idstoredto = StoreDTO.id left join aa_dr_store_shift ShiftDetails on ShiftDetails.idstoredto = StoreDTO.id"
                + (string.IsNullOrEmpty(whereOql) ? "" : " where " + whereOql));
            totalCount = all.Rows.Count;
            totalPage = pageSize <= 0 ? 1 : (totalCount + pageSize - 1) / pageSize;
            DataTable page = all.Clone();
            foreach (DataRow row in all.Rows.Cast<DataRow>().Skip(pageSize <= 0 ? 0 : Math.Max(currentPage - 1, 0) * pageSize).Take(pageSize <= 0 ? totalCount : pageSize))
                page.ImportRow(row);
            return new UFTable(page);
        }
    }
}
