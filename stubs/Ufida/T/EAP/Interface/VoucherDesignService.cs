// Stand-in for the platform's voucher design service: the free items are the rows of eap_freeitem; the card designer's saves
// write the voucher template tables (eap_vouchertab, eap_vouchercontrols, eap_vouchertable, eap_vouchertablecolumn).
using System;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.SystemObject;

namespace Ufida.T.EAP.Interface
{
    public class VoucherDesignService : IVoucherDesignService
    {
        /// <summary>The free item of that name, null if there is none.</summary>
        public FreeItemInfo GetFreeItemInfoByName(string name)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@name", name);
            object length = session.findValue("select maxlength from eap_freeitem where name = @name");
            return length == null ? null : new FreeItemInfo { Name = name, MaxLength = Convert.ToInt32(length) };
        }

        /// <summary>Writes the tab and the fields given (the card designer's save of a tab, 010).</summary>
        public void UpdateVoucherInfo(TabInfo tabInfo, System.Collections.Generic.List<LabelControlInfo> labelControls)
        {
            Update(tabInfo, labelControls);
        }

        /// <summary>Writes the grid and the columns given.</summary>
        public void UpdateVoucherInfo(TableInfo tableInfo, System.Collections.Generic.List<TableColumnInfo> columns)
        {
            Update(tableInfo, columns);
        }

        /// <summary>Gives the title to the fields and grid columns of that DTO property on every template of the DTO.</summary>
        public void AllUpdateTitleAndVisable(string dtoProp, string dtoName, string voucherName, string title)
        {
            foreach (string table in new[] { "eap_vouchercontrols", "eap_vouchertablecolumn" })
            {
                DBSession session = DBSessionFactory.getDBSession();
                session.addParamenter("title", title);
                session.addParamenter("prop", dtoProp);
                session.addParamenter("dto", dtoName);
                session.executeNonQuery("update " + table + " set title = @title where dtoprop = @prop and voucherid in (select id from eap_voucher where dtoname = @dto)");
            }
        }

        private static void Update<T>(Ufida.T.EAP.Domains.DTO part, System.Collections.Generic.IEnumerable<T> children) where T : Ufida.T.EAP.Domains.DTO
        {
            var persister = new Ufida.T.EAP.Domains.NewDTOPersister();
            persister.Update(part);
            foreach (T child in children)
                if (child != null)
                    persister.Update(child);
        }
    }
}
