/*
 * Extends the BusOperationDTO services with three members that each take raw SQL text and return
 * an int, a DataTable or a single object.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.MetaInfo;
    using System.Data;

    public interface IBusOperationService : IEntityService<BusOperationDTO>, IPrintCount<BusOperationDTO>, IEntityFindService<BusOperationDTO>
    {
        int ExcuteNoneQuery(string sqlText);
        DataTable FindDataTable(string sqlText);
        object FindValue(string sqlText);
    }
}
