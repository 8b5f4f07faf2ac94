// Stand-in for the platform's flags of a query item's Status1 (bit values of the stand-in, but 16 and 2048 which the parts name) (Ufida.T.EAP.QueryExt.DTO.StateType).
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
    public enum StateType
    {
        稳定多选 = 1,
        屏蔽包含停用 = 2,
        连续选择 = 4,
        显示空行 = 8,
        采用SQL语句参照 = 16,
        树形 = 32,
        百分比 = 64,
        条件值只读 = 2048,
    }
}
