// Stand-in for the platform's user-enumeration service (Ufida.T.EAP.Interface.IEnumService).
using System.Collections;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Interface
{
    public interface IEnumService
    {
        EnumItem[] GetEnumItems(string enumId, int kind);
        IList ConcreteExportData(string voucherName, string condition);
        void ConcreteImportData(string voucherName, Domains.DTO dto);
        SystemObject.TongGrid.TableInfo GetEnumMetaData(string name);
    }
}
