// Stand-in for the platform's voucher template service (Ufida.T.EAP.Interface.IVoucherService): a template is a row of eap_voucher
// with its tabs (eap_vouchertab), head and foot fields (eap_vouchercontrols, each on a tab by TabID), static controls
// (eap_voucherwebcontrols), grids (eap_vouchertable) and their columns (eap_vouchertablecolumn), read and written by the DTO persister.
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.SystemObject;

namespace Ufida.T.EAP.Interface
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    public class VoucherService : IVoucherService
    {
        /// <summary>Writes the head of a new template; false (nothing written) when a template of that name is there already.</summary>
        public bool NewVoucherInfo(VoucherInfo voucherInfo)
        {
            if (IdOf(voucherInfo.Name) != null)
                return false;
            voucherInfo.Status = DTOStatus.New;
            new NewDTOPersister().SaveDto(voucherInfo);
            return true;
        }

        /// <summary>Writes the template as it stands: its head, and its parts in place of those kept (a part marked Deleted is left out).</summary>
        public void SaveVoucherInfo(VoucherInfo voucherInfo)
        {
            var persister = new NewDTOPersister();
            Write(persister, voucherInfo, voucherInfo.ID == null || !Exists(voucherInfo.ID));
            foreach (string table in new[] { "eap_vouchertab", "eap_vouchercontrols", "eap_voucherwebcontrols", "eap_vouchertable", "eap_vouchertablecolumn" })
            {
                DBSession session = DBSessionFactory.getDBSession();
                session.addParamenter("id", voucherInfo.ID.ToString());
                session.executeNonQuery("delete from " + table + " where voucherid = @id"
                    + (table == "eap_vouchertablecolumn" ? " or tableid in (select id from eap_vouchertable where voucherid = @id)" : ""));
            }
            var written = new HashSet<DTO>();
            foreach (TabInfo tab in voucherInfo.Tabs.Where(Kept))
            {
                tab.VoucherID = voucherInfo.ID;
                Write(persister, tab, true);
                foreach (LabelControlInfo label in tab.LabelControls.Where(Kept))
                {
                    label.TabID = tab.ID;
                    label.VoucherID = voucherInfo.ID;
                    if (written.Add(label))
                        Write(persister, label, true);
                }
                foreach (WebControlInfo control in tab.WebControls.Where(Kept))
                {
                    control.TabID = tab.ID;
                    control.VoucherID = voucherInfo.ID;
                    if (written.Add(control))
                        Write(persister, control, true);
                }
            }
            foreach (DTO control in voucherInfo.LabelControls.Cast<DTO>().Concat(voucherInfo.WebControls).Where(Kept))
            {
                control.SetFieldValue("VoucherID", voucherInfo.ID);
                if (written.Add(control))
                    Write(persister, control, true);
            }
            foreach (TableInfo table in voucherInfo.Tables.Where(Kept))
            {
                table.VoucherID = voucherInfo.ID;
                Write(persister, table, true);
                foreach (TableColumnInfo column in table.Columns.Where(Kept))
                {
                    column.TableID = table.ID;
                    column.VoucherID = voucherInfo.ID;
                    Write(persister, column, true);
                }
            }
        }

        public VoucherInfo getVoucherInfo(string voucherName)
        {
            object id = IdOf(voucherName);
            return id == null ? null : Read(id.ToString());
        }

        public VoucherInfo getVoucherInfo(Guid voucherId)
        {
            return Read(voucherId.ToString());
        }

        /// <summary>The template with all its parts: the fields in tab and index order, each also in its tab's list; grids and their
        /// columns in index order; null when there is none.</summary>
        private static VoucherInfo Read(string voucherId)
        {
            var voucher = (VoucherInfo)new NewDTOPersister().SearchByID(new VoucherInfo(), voucherId);
            if (voucher == null)
                return null;
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("id", voucherId);
            foreach (System.Data.DataRow row in session.findDataTable("select * from eap_voucherwebcontrols where voucherid = @id").Rows)
                voucher.WebControls.Add(NewDTOPersister.Fill(typeof(WebControlInfo), row, 1));
            voucher.Tabs = voucher.Tabs.OrderBy(t => t.FootTab).ToList();
            voucher.LabelControls = voucher.LabelControls.OrderBy(l => l.TabIndex).ThenBy(l => l.CtlIndex).ToList();
            voucher.Tables = voucher.Tables.OrderBy(t => t.TabIndex).ToList();
            foreach (TableInfo table in voucher.Tables)
                table.Columns = table.Columns.OrderBy(c => c.ColIndex).ToList();
            foreach (TabInfo tab in voucher.Tabs)
            {
                tab.LabelControls = voucher.LabelControls.Where(l => SameId(l.TabID, tab.ID)).ToList();
                tab.WebControls = voucher.WebControls.OfType<WebControlInfo>().Where(w => SameId(w.TabID, tab.ID)).ToList();
            }
            return voucher;
        }

        /// <summary>The templates whose style is the kind given (6: base-file cards), with their parts, by title; the module names no
        /// column of the templates and selects nothing here.</summary>
        public IList<VoucherInfo> getAllVoucher(int voucherType, string module)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("style", voucherType);
            return session.findDataTable("select id from eap_voucher where voucherstyle = @style order by title").Rows.Cast<System.Data.DataRow>()
                .Select(row => Read(row["id"].ToString())).ToList();
        }

        /// <summary>Shows or hides the system field (a head field or a grid column of that name) on the template.</summary>
        public void SetShowSysField(string voucherName, string fieldName, bool show)
        {
            foreach (string table in new[] { "eap_vouchercontrols", "eap_vouchertablecolumn" })
            {
                DBSession session = DBSessionFactory.getDBSession();
                session.addParamenter("show", show ? 1 : 0);
                session.addParamenter("field", fieldName);
                session.addParamenter("voucher", voucherName);
                session.executeNonQuery("update " + table + " set showsysfield = @show where (name = @field or fieldname = @field)"
                    + " and voucherid in (select id from eap_voucher where name = @voucher)");
            }
        }

        private static object IdOf(string voucherName)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("name", voucherName);
            return session.findValue("select id from eap_voucher where name = @name");
        }

        private static bool Exists(object voucherId)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("id", voucherId.ToString());
            return session.findValue("select 1 from eap_voucher where id = @id") != null;
        }

        private static bool Kept(DTO dto)
        {
            return dto != null && dto.Status != DTOStatus.Deleted;
        }

        private static bool SameId(object a, object b)
        {
            return a != null && b != null && string.Equals(a.ToString(), b.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Inserts the part (a new one or one written afresh) or updates all its columns; a part's dynamic fields, where
        /// it has any, are kept in its DynPropertyString.</summary>
        private static void Write(NewDTOPersister persister, DTO dto, bool insert)
        {
            if (dto.DynamicPropertyKeys.Count > 0 && dto.GetType().GetProperty("DynPropertyString") != null)
                dto.SetFieldValue("DynPropertyString", DynamicFieldsXml.ToXml(dto));
            if (insert)
                persister.Create(dto);
            else
                persister.Update(dto);
        }
    }
}
