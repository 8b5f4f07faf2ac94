// Stand-in for the platform's hook that gives an import/export template at run time (Ufida.T.BAP.Web.ImportExport.IAlterTemplateInRunTime).
using Ufida.T.EAP.SystemObject;

namespace Ufida.T.BAP.Web.ImportExport
{
    public interface IAlterTemplateInRunTime
    {
        VoucherInfo AlterTemplate(string voucherName);
        Ufida.T.EAP.SystemObject.TongGrid.TableInfo AlterTemplateMetaData(string name);
    }
}
