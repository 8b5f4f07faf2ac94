// Stand-in for the platform's kinds of query scheme (FiledCondition: conditions on fields) (Ufida.T.EAP.QueryExt.DTO.SearchType).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.EAP.QueryExt.DTO
{
    public enum SearchType
    {
        BaseInfo = 1,
        Voucher = 2,
        VoucherList = 3,
        FiledCondition = 4,
    }
}
