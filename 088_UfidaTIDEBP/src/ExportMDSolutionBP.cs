/*
 * Exposes ExportMDSolutionBE entities as ExportMDSolutionDTO through the base business-process
 * class and adds no behaviour of its own.
 */
using Ufida.T.IDE.Interface;
using Ufida.T.IDE.BE;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;

namespace Ufida.T.IDE.BP
{
public class ExportMDSolutionBP : BusinessEntityBpBase<ExportMDSolutionBE, ExportMDSolutionDTO>, IExportMDSolutionService
		{
		}
}
