// Stand-in for the platform's DTO dictionary service (Ufida.T.EAP.Interface.IDTODictService).
using Ufida.T.EAP.DTO;
using DTOInfo = Ufida.T.EAP.Domains.DTOInfo;
using DTOPropertyInfo = Ufida.T.EAP.Domains.DTOPropertyInfo;
using DTORelation = Ufida.T.EAP.Domains.DTORelation;

namespace Ufida.T.EAP.Interface
{
    public interface IDTODictService
    {
        string ExportTableDataSQL(TableExportSQLInfo table);
        DTOInfo getDtoByName(string dtoName);
        DTOPropertyInfo[] getDtoProperties(DTOInfo dto);
        DTORelation[] getRelations(DTOInfo dto);
        void createTableByDto(DTOInfo dto);
        void createDtoByTable(DTOInfo dto);
        void deleteDto(DTOInfo dto);
        void deleteRelationByIdDTO(string idDto);
        void CreateNewOnlyRelation(DTORelation relation);
        void createNewDtoProperty(DTOInfo dto, DTOPropertyInfo property, int fieldSort);
    }
}
