/*
 * Contract for DTOPropertyDTO that inherits the generic entity interfaces. It creates, updates and
 * deletes a property together with its table column, and every one of these calls takes the owning
 * DTOObjDTO along with the property.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.MetaInfo;

    public interface IDTOPropertyService : IEntityService<DTOPropertyDTO>, IPrintCount<DTOPropertyDTO>, IEntityFindService<DTOPropertyDTO>
    {
        void CreateDTOAndTableColumn(DTOObjDTO dto, DTOPropertyDTO propertyDto);
        void DeleteDtoAndTableColumn(DTOObjDTO mainDto, DTOPropertyDTO propertyDto);
        void UpdateDTOAndTableColumn(DTOObjDTO dto, DTOPropertyDTO propertyDto);
    }
}
