// Stand-in implementation of the fixed-asset common service: a voucher made after an asset voucher is a row of am_voucherafter
// (the asset voucher's id and type, the later voucher's type name and code).
using System.Collections;
using System.Data;
using Ufida.T.EAP.Dal;

namespace Ufida.T.AM.Interface.Common
{
    public class AMCommonService : IAMCommonService
    {
        public IList GetVoucherInfoAfterVoucher(string[] ids, string[] codes, string voucherType)
        {
            var messages = new ArrayList();
            for (int i = 0; i < ids.Length; i++)
            {
                DBSession session = DBSessionFactory.getDBSession();
                session.addParamenter("@id", ids[i] ?? "");
                session.addParamenter("@type", voucherType ?? "");
                foreach (DataRow row in session.findDataTable("select aftertype, aftercode from am_voucherafter where idvoucher = @id and vouchertype = @type order by aftercode").Rows)
                    messages.Add((codes.Length > i ? codes[i] : ids[i]) + ": " + row["aftertype"] + " " + row["aftercode"]);
            }
            return messages;
        }
    }
}
