// Stand-in for the platform's DTO dictionary service (Ufida.T.EAP.Interface.IDTODictService).
using Ufida.T.EAP.DTO;

namespace Ufida.T.EAP.Interface
{
    public interface IDTODictService
    {
        string ExportTableDataSQL(TableExportSQLInfo table);
    }
}
