// Stand-in for the platform's voucher template service (Ufida.T.EAP.Interface.IVoucherService).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Interface
{
    public interface IVoucherService
    {
    }
}
