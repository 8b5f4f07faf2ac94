// Stand-in for the platform's table metadata (Ufida.T.EAP.SystemObject.TableInfo): a table of a voucher template.
using System;

namespace Ufida.T.EAP.SystemObject
{
    [Serializable]
    public class TableInfo : Ufida.T.EAP.Domains.DTO
    {
    }
}
