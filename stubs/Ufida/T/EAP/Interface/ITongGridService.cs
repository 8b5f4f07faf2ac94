// Stand-in for the platform's editable grid (TongGrid) service (Ufida.T.EAP.Interface.ITongGridService).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Interface
{
    public interface ITongGridService
    {
    }
}
