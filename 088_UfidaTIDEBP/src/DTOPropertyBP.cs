/*
 * Keeps entity property metadata and the matching physical table columns in step. Each public
 * method writes the property record through the base Create, Update or Delete, then asks
 * DTODictService to change the table column. A property of type DTO is a reference: it is stored
 * together with a generated ID property named "id" plus its lowercased name. Only that ID property
 * has a real column, and the reference also gets a relation record. Properties whose define-level
 * enum item has one fixed id are skipped for all column work.
 */
using System;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.IDE.BE;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.BAP.Base;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;

namespace Ufida.T.IDE.BP
{
    //实体属性BP
    public class DTOPropertyBP : BusinessEntityBpBase<DTOPropertyBE, DTOPropertyDTO>, IDTOPropertyService
    {
      #region 属性、字段 增删改
        /// <summary>
        /// dto is the owning entity used for relation and column work; propertyDto is saved as
        /// given apart from the fields set below.
        /// </summary>
        public void CreateDTOAndTableColumn(DTOObjDTO dto, DTOPropertyDTO propertyDto)
        {
            //为空则表示是手工定义的实体属性，需要加上一个FieldName，这个FieldName必须是英文.
            if (string.IsNullOrEmpty(propertyDto.FieldName))
                propertyDto.FieldName = propertyDto.Name;
            //如果是关系字段，则要另创建一个关系字段
            if (propertyDto.Type == "DTO")
            {
                #region DTO类型的情况
                //自动生成一个关系字段
                DTOPropertyDTO propertyIdDto = GenerateIDDTOProperty(propertyDto);
                // The ID property is saved first; e.g. a reference named Customer produces
                // idcustomer of type ID.
                Create(propertyIdDto);

                //type=DTO类型的只是一个表示关系的虚拟字段，不能进行建表及其他相关操作
                propertyDto.FieldName = string.Empty;
                // FromProperty links the reference to its ID property, and the emptied FieldName
                // keeps the reference from having a column of its own.
                propertyDto.FromProperty = propertyIdDto.Name;
                propertyDto.DefineLevel = 0x01;
                Create(propertyDto);

                //创建关系
                CreateRelation(dto, propertyDto);
                //创建表字段
                CreateTableColumn(dto, propertyIdDto);
                #endregion


            }
            else
            {
                #region 非DTO类型的情况
                // Non-reference property: the record is saved first, then its column is created.
                Create(propertyDto);
                //创建表字段
                CreateTableColumn(dto, propertyDto);
                #endregion

            }

        }

        /// <summary>
        /// 创建新的关系
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="propertyDto"></param>
        private void CreateRelation(DTOObjDTO dto, DTOPropertyDTO propertyDto)
        {
            DTODictService dtoDictService = new DTODictService();

            if (propertyDto.Type == "DTO")
            {
                // When only the target id is known, the target DTO is loaded so the relation can
                // be built from it.
                if (propertyDto.IdToDTO != null && propertyDto.ToDTO == null)
                {
                    DTOObjBP dtoObjBP = new DTOObjBP();
                    propertyDto.ToDTO = dtoObjBP.FindById(propertyDto.IdToDTO);
                }
                dtoDictService.createNewRelation(dto, propertyDto);
            }
        }
        /// <summary>
        /// 创建表的列
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="propertyDto"></param>
        private void CreateTableColumn(DTOObjDTO dto, DTOPropertyDTO propertyDto)
        {
            // DefineLevelEmu must be set because its Id is read directly; the comparison ignores
            // case.
            if (propertyDto.DefineLevelEmu.Id.Equals("E7DC1C75-2F24-44EF-94E8-A6F4D9ED2F0E", StringComparison.CurrentCultureIgnoreCase))
                return;
            DTODictService dtoDictService = new DTODictService();
            dtoDictService.createFieldByDtoProperty(dto, propertyDto);

        }


        /// <summary>
        /// 生成BO的关系字段
        /// </summary>
        /// <param name="propertyDto"></param>
        /// <returns></returns>
        private DTOPropertyDTO GenerateIDDTOProperty(DTOPropertyDTO propertyDto)
        {
            DTOPropertyDTO idPropertyDto = new DTOPropertyDTO();
            // The ID property gets its own object id and belongs to the same entity as the
            // reference.
            idPropertyDto.ID = ObjectID.NewObjectID();
            idPropertyDto.IdDTO = propertyDto.IdDTO;
            // Name and FieldName are built the same way, so the column is named "id" plus the
            // lowercased reference name.
            idPropertyDto.Name = "id" + propertyDto.Name.ToLower();
            idPropertyDto.Title = idPropertyDto.Name;
            idPropertyDto.FieldName = "id" + propertyDto.Name.ToLower();
            idPropertyDto.Type = "ID";
            idPropertyDto.DefineLevel = 0x00;
            idPropertyDto.SupportMutiLanguage = true;
            idPropertyDto.Custom_public = 0x00;

            //获取属性类型和定义层级枚举值
            IEnumService enumService = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
            // The type and define-level enum items are fetched by fixed item ids rather than
            // looked up by code.
            idPropertyDto.Typeemu = enumService.getEnumItem("518E3C9E-BCD2-4CB3-9C0C-AC6326DF7EFB");
            idPropertyDto.DefineLevelEmu = enumService.getEnumItem("25443C6C-2517-4F5D-A47F-C8DB0F2265CB");

            return idPropertyDto;
        }
      #endregion

        #region 属性、字段 修改
        public void UpdateDTOAndTableColumn(DTOObjDTO dto,DTOPropertyDTO propertyDto)
        {
            // The old state comes from the dto's in-memory property list, not from the database,
            // so dto must still hold the property's previous values.
            DTOPropertyDTO oldPropertyDto = GetPropertyDtoById(dto, propertyDto.ID.ToString());
            if (oldPropertyDto == null)
                throw new Exception("异常");
            // ID-typed properties are never edited through this method.
            if (oldPropertyDto.Type.Equals("id", StringComparison.CurrentCultureIgnoreCase))
                throw new Exception("不允许修改字段类型为ID的实体字段");
            // A change into or out of the DTO type is refused, e.g. String to DTO; changes between
            // other types, or no type change, pass through.
            if ((!oldPropertyDto.Type.Equals(propertyDto.Type, StringComparison.CurrentCultureIgnoreCase)) &&
                (oldPropertyDto.Type.Equals("dto", StringComparison.CurrentCultureIgnoreCase) || propertyDto.Type.Equals("dto", StringComparison.CurrentCultureIgnoreCase)))
            {
                throw new Exception("不支持DTO类型与其他类型的相互转换");
            }

            //删除原属性And列
            if((!oldPropertyDto.Type.Equals(propertyDto.Type, StringComparison.CurrentCultureIgnoreCase))&&
                (oldPropertyDto.Type.Equals("dto", StringComparison.CurrentCultureIgnoreCase) || propertyDto.Type.Equals("dto", StringComparison.CurrentCultureIgnoreCase)))
            {
                DeleteDtoAndTableColumn(dto, propertyDto);
                CreateDTOAndTableColumn(dto, propertyDto);
                return;
            }

            // The record is written first, then the column, which is skipped under the same
            // define-level rule used on creation.
            Update(propertyDto);
            UpdateTableColumn(dto, propertyDto);
        }

        private void UpdateTableColumn(DTOObjDTO dto, DTOPropertyDTO propertyDto)
        {
            if (propertyDto.DefineLevelEmu.Id.Equals("E7DC1C75-2F24-44EF-94E8-A6F4D9ED2F0E", StringComparison.CurrentCultureIgnoreCase))
                return;
            DTODictService dtoDictService = new DTODictService();
            dtoDictService.UpdateFieldByDtoProperty(dto, propertyDto);

        }
        #endregion

        private DTOPropertyDTO GetPropertyDtoById(DTOObjDTO dto, string propertyDtoId)
        {
            foreach (DTOPropertyDTO propertyDto in dto.DTOPropertyDTOs)
            {
                // IDs are compared as strings ignoring case; the first match wins, and null means
                // none was found.
                if (propertyDto.ID.ToString().Equals(propertyDtoId, StringComparison.CurrentCultureIgnoreCase))
                    return propertyDto;
            }
            return null;
        }
        private DTOPropertyDTO GetPropertyDtoByName(DTOObjDTO dto, string name)
        {
            foreach (DTOPropertyDTO propertyDto in dto.DTOPropertyDTOs)
            {
                // The case-insensitive match lets DeleteDtoAndTableColumn find idcustomer when it
                // asks for idCustomer.
                if (propertyDto.Name.ToString().Equals(name, StringComparison.CurrentCultureIgnoreCase))
                    return propertyDto;
            }
            return null;
        }

        #region 删除属性和列
        public void DeleteDtoAndTableColumn(DTOObjDTO mainDto, DTOPropertyDTO propertyDto)
        {
            // The ID check runs before the type dispatch, so ID properties are never deleted here.
            if (propertyDto.Type.Equals("id", StringComparison.CurrentCultureIgnoreCase))
                throw new Exception("不允许修改字段类型为ID的实体字段");
            if (propertyDto.Type.Equals("dto", StringComparison.CurrentCultureIgnoreCase))
            {
                //关系字段，则需要删除其对应的关系
                DTOPropertyDTO idPropertyDto = GetPropertyDtoByName(mainDto, "id" + propertyDto.Name);
                DTODictService dtoDictService = new DTODictService();
                // The relation is removed before either property record.
                dtoDictService.deleteRelation(propertyDto);
                Delete(propertyDto);
                Delete(idPropertyDto);
                // Only the ID property's column is dropped, because the reference itself has none.
                DeleteTableColumn(mainDto, idPropertyDto);
            }
            else
            {
                Delete(propertyDto);
                DeleteTableColumn(mainDto, propertyDto);
            }
        }

        private void DeleteTableColumn(DTOObjDTO mainDto, DTOPropertyDTO propertyDto)
        {
            // Same define-level skip rule as CreateTableColumn.
            if (propertyDto.DefineLevelEmu.Id.Equals("E7DC1C75-2F24-44EF-94E8-A6F4D9ED2F0E", StringComparison.CurrentCultureIgnoreCase))
                return;
            DTODictService dtoDictService = new DTODictService();
            dtoDictService.DeleteFieldByDtoProperty(mainDto, propertyDto);
        }
        #endregion
    }
}
