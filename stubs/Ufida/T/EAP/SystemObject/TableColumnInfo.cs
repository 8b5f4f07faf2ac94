// Stand-in for the platform's column of a voucher grid (Ufida.T.EAP.SystemObject.TableColumnInfo).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.SystemObject
{
    [Serializable]
    public class TableColumnInfo : Ufida.T.EAP.Domains.DTO
    {
    }
}
