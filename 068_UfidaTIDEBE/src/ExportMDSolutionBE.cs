/*
 * Registers a business entity over ExportMDSolutionDTO under the export name ExportMDSolutionBE
 * with a non-shared factory scope; its delete hook only calls the base behavior.
 */
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Attribute;


namespace Ufida.T.IDE.BE
{
    [Export(typeof(IBusinessEntity), "ExportMDSolutionBE", FactoryScopeEnu.NoShare, "元数据方案导出BE")]
    public class ExportMDSolutionBE : BusinessEntityTemplate<ExportMDSolutionDTO>
    {
        protected override void OnDeleted()
        {
            base.OnDeleted();
        }
    }
}
