/*
 * Serves DTOLogBE records as DTOLogDTO objects purely through the inherited base behaviour.
 */
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.IDE.BE;
using Ufida.T.IDE.Interface;

namespace Ufida.T.IDE.BP
{
    public class DTOLogBP : BusinessEntityBpBase<DTOLogBE, DTOLogDTO>, IDTOLogService
    {
    }
}
