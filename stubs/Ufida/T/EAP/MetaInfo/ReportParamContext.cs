// Stand-in for the platform's context of the designer's report wizard (Ufida.T.EAP.MetaInfo.ReportParamContext).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class ReportParamContext : ParamContext
    {
    }
}
