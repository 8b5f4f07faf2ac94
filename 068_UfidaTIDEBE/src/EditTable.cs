/*
 * Binds the TongGrid TableInfo type to BusinessEntityTemplate with no overrides.
 */
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.SystemObject.TongGrid;

namespace Ufida.T.IDE.BE
{
    public class EditTable : BusinessEntityTemplate<Ufida.T.EAP.SystemObject.TongGrid.TableInfo
        >
    {
    }
}
