/*
 * Binds ReportUserCarriedItemDTO to BusinessEntityTemplate with no overrides.
 */
using Ufida.T.BAP.BusinessApplication.Entity;

namespace Ufida.T.IDE.BE
{
    public class ReportUserCarriedItemBE : BusinessEntityTemplate<Ufida.T.EAP.Report.DTO.ReportUserCarriedItemDTO>
    {
    }
}
