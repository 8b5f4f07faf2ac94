// Stand-in for the platform's voucher template service (Ufida.T.EAP.Interface.IVoucherService).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.EAP.Interface
{
    public interface IVoucherService
    {
        bool NewVoucherInfo(Ufida.T.EAP.SystemObject.VoucherInfo voucherInfo);
        void SaveVoucherInfo(Ufida.T.EAP.SystemObject.VoucherInfo voucherInfo);
        Ufida.T.EAP.SystemObject.VoucherInfo getVoucherInfo(string voucherName);
        Ufida.T.EAP.SystemObject.VoucherInfo getVoucherInfo(Guid voucherId);
        /// <summary>The vouchers (cards) of a kind (6: base-file cards), of a module when one is named.</summary>
        System.Collections.Generic.IList<Ufida.T.EAP.SystemObject.VoucherInfo> getAllVoucher(int voucherType, string module);
        /// <summary>Shows or hides a system field of the voucher template.</summary>
        void SetShowSysField(string voucherName, string fieldName, bool show);
    }
}
