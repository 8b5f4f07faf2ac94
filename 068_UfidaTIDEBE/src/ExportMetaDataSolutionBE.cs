/*
 * Registers a business entity over ExportMetaDataSolution under the export name
 * ExportMetaDataSolutionBE with a non-shared factory scope, and relies entirely on the template's
 * inherited behavior.
 */
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Attribute;


namespace Ufida.T.IDE.BE
{
    [Export(typeof(IBusinessEntity), "ExportMetaDataSolutionBE", FactoryScopeEnu.NoShare, "元数据方案导出BE")]
    public class ExportMetaDataSolutionBE : BusinessEntityTemplate<ExportMetaDataSolution>
    {

    }
}
