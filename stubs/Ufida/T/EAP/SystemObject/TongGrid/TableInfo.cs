// Stand-in for the platform's editable grid (TongGrid) definition (Ufida.T.EAP.SystemObject.TongGrid.TableInfo).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.SystemObject.TongGrid
{
    [Serializable]
    public class TableInfo : Ufida.T.EAP.Domains.DTO
    {
    }
}
