// Stand-in for the platform's table metadata (Ufida.T.EAP.SystemObject.TableInfo) that import/export templates are built from.
using System;

namespace Ufida.T.EAP.SystemObject
{
    [Serializable]
    public class TableInfo
    {
    }
}
