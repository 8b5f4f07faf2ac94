// Stand-in for the platform's voucher type service (implements Ufida.T.SM.VoucherSetting.Interface.IVoucherTypeService): whether a
// voucher type is audited is SM_VoucherType.isneedaudit (1/0) of the row with the menu code (a type with no row is audited), and
// likewise whether its codes are made by its code rule and may be edited.
using System;
using Ufida.T.EAP.Dal;

namespace Ufida.T.SM.VoucherSetting.Interface
{
    public class VoucherTypeService : IVoucherTypeService
    {
        public bool IsNeedAudit(string menuCode)
        {
            return NeedAudit("menucode", menuCode);
        }

        /// <summary>The voucher type of that id (SM_VoucherType), null when there is none.</summary>
        public Ufida.T.SM.VoucherSetting.DTO.VoucherTypeDTO FindById(string id)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("id", id ?? "");
            System.Data.DataTable rows = session.findDataTable("select id, name, vouchername from sm_vouchertype where lower(id) = lower(@id)");
            if (rows.Rows.Count == 0)
                return null;
            return new Ufida.T.SM.VoucherSetting.DTO.VoucherTypeDTO(rows.Rows[0]["id"].ToString(), rows.Rows[0]["name"] as string) { VoucherName = rows.Rows[0]["vouchername"] as string };
        }

        /// <summary>The SM_VoucherType rows matching the where-fragment (given SQL, run as written).</summary>
        public System.Collections.IList FindList(string where)
        {
            var list = new System.Collections.ArrayList();
            foreach (System.Data.DataRow row in DBSessionFactory.getDBSession().findDataTable("select id, name, vouchername, isneedaudit from sm_vouchertype where " + where).Rows)
                list.Add(new Ufida.T.SM.VoucherSetting.DTO.VoucherTypeDTO(row["id"].ToString(), row["name"] as string)
                    { VoucherName = row["vouchername"] as string, IsNeedAudit = row["isneedaudit"] == DBNull.Value || Convert.ToInt32(row["isneedaudit"]) == 1 });
            return list;
        }

        /// <summary>The audit setting is read from SM_VoucherType each time: nothing is derived from it to redo.</summary>
        public void DoAllAuditOperate(string dsName)
        {
        }

        /// <summary>isneedaudit of the SM_VoucherType row whose column has the value; true when there is none.</summary>
        public static bool NeedAudit(string column, string value)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("value", value ?? "");
            object flag = session.findValue("select isneedaudit from sm_vouchertype where " + column + "=@value");
            return flag == null || flag == DBNull.Value || Convert.ToInt32(flag) == 1;
        }

        public Ufida.T.SM.VoucherSetting.DTO.VoucherTypeDTO GetCodeRule(string menuCode)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("menucode", menuCode);
            System.Data.DataTable rows = session.findDataTable("select id, name from sm_vouchertype where menucode = @menucode");
            return rows.Rows.Count == 0 ? null : new Ufida.T.SM.VoucherSetting.DTO.VoucherTypeDTO(rows.Rows[0]["id"].ToString(), rows.Rows[0]["name"] as string);
        }

        /// <summary>Whether codes of the voucher type are made by its code rule (sm_vouchertype.isautoencoding of the menu code).</summary>
        public bool IsAutoEncoding(string menuCode)
        {
            return Flag("isautoencoding", menuCode, false);
        }

        /// <summary>Whether a code may be edited (sm_vouchertype.iseditable of the menu code); a type with no row may be.</summary>
        public bool IsEditable(string menuCode)
        {
            return Flag("iseditable", menuCode, true);
        }

        private static bool Flag(string column, string menuCode, bool none)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("menucode", menuCode ?? "");
            object flag = session.findValue("select " + column + " from sm_vouchertype where menucode = @menucode");
            return flag == null || flag == DBNull.Value ? none : Convert.ToInt32(flag) == 1;
        }
    }
}
