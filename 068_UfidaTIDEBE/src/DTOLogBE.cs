/*
 * Binds DTOLogDTO to BusinessEntityTemplate with no overrides.
 */
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.MetaInfo;

namespace Ufida.T.IDE.BE
{
    public class DTOLogBE : BusinessEntityTemplate<Ufida.T.EAP.MetaInfo.DTOLogDTO>
    {
    }
}
