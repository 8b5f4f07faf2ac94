// Stand-in for the platform's import/export controller base (Ufida.T.BAP.Web.ImportExport.BaseIOData).
using System.Collections;
using Ufida.T.EAP.Domains;

namespace Ufida.T.BAP.Web.ImportExport
{
    public abstract class BaseIOData
    {
        public abstract IList ConcreteExportData(string voucherName, string condition);

        public abstract void ConcreteImportData(string voucherName, DTO dto);
    }
}
