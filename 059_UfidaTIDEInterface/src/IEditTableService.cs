/*
 * TableInfo contract that inherits the generic entity interfaces and adds one method building a
 * TableInfo from a DTOObjDTO.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.MetaInfo;
    using Ufida.T.EAP.SystemObject.TongGrid;

    public interface IEditTableService : IEntityService<TableInfo>, IPrintCount<TableInfo>, IEntityFindService<TableInfo>
    {
        TableInfo CreateByDtoInfo(DTOObjDTO dto);
    }
}
