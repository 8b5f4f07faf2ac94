/*
 * Exposes report relation entities through the generic business entity base, serving
 * IReportRelationEntityService with no members of its own.
 */
namespace Ufida.T.IDE.BP
{
    using System.Transactions;
    using Ufida.T.BAP.BusinessApplication;
    using Ufida.T.BAP.BusinessApplication.Entity;
    using Ufida.T.EAP.Dal;
    using Ufida.T.EAP.Report.DTO;
    using Ufida.T.IDE.Interface;

    public class ReportRelationEntityBP : BusinessEntityBpBase<Ufida.T.IDE.BE.ReportRelationEntityBE, ReportRelationEntityDTO>, IReportRelationEntityService
    {
    }
}
