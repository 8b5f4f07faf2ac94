/*
 * Binds GroupItemInfo to BusinessEntityTemplate with no overrides.
 */
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Domains;

namespace Ufida.T.IDE.BE
{
    public class GroupItemInfoBE : BusinessEntityTemplate<Ufida.T.EAP.QueryExt.DTO.GroupItemInfo>
    {
    }
}
