// Stand-in for the platform's user-enumeration service (Ufida.T.EAP.Interface.IEnumService).
using System.Collections;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.SystemObject;

namespace Ufida.T.EAP.Interface
{
    public interface IEnumService
    {
        EnumItem[] GetEnumItems(string enumId, int kind);
        IList ConcreteExportData(string voucherName, string condition);
        void ConcreteImportData(string voucherName, Domains.DTO dto);
        TableInfo GetEnumMetaData(string name);
    }
}
