/*
 * Contract for ColumnSetDTO that inherits the generic entity, print-count and find interfaces.
 * Column set entries can be added, updated and deleted in two ways: from a LabelControlInfo
 * together with a relation detail name, or from a TableColumnInfo alone. Other members copy,
 * create from a DTOObjDTO, query a table by parent code and delete by string id.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.Data;
    using Ufida.T.EAP.MetaInfo;
    using Ufida.T.EAP.QueryExt;
    using Ufida.T.EAP.SystemObject;

    public interface IColumnSetService : IEntityService<ColumnSetDTO>, IPrintCount<ColumnSetDTO>, IEntityFindService<ColumnSetDTO>
    {
        bool Copy(ParamContext pc);
        void CreateByDtoInfo(DTOObjDTO dto);
        UFTable FindTableByParent(string selectedFields, string parentCode);
        /// <summary>
        /// The LabelControlInfo overloads need both the column set name and a relation detail name.
        /// </summary>
        void AddColumnSetInfo(string columnSetName, string relationDetailName, LabelControlInfo fieldInfo);
        void UpdateColumnSetInfo(string columnSetName, string relationDetailName, LabelControlInfo fieldInfo);
        void DeleteColumnSetInfo(string columnSetName, string relationDetailName, LabelControlInfo fieldInfo);
        /// <summary>
        /// The TableColumnInfo overloads take only the column set name and no relation detail name.
        /// </summary>
        void AddColumnSetInfo(string columnSetName, TableColumnInfo columnInfo);
        void UpdateColumnSetInfo(string columnSetName, TableColumnInfo columnInfo);
        void DeleteColumnSetInfo(string columnSetName, TableColumnInfo columnInfo);
        void Delete(string id);
        /// <summary>
        /// Builds one ColumnSetDTO from a single DTOPropertyDTO and returns it, whereas
        /// CreateByDtoInfo takes a whole DTOObjDTO and returns nothing.
        /// </summary>
        ColumnSetDTO GenerateDTO(DTOPropertyDTO propertyDto);
    }
}
