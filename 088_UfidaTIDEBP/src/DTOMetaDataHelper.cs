/*
 * Reads a table's column layout from INFORMATION_SCHEMA.COLUMNS and turns it into DTO metadata,
 * with each column becoming a DTOPropertyDTO. The result is saved as a new DTO, or, when the table
 * already has a DTO, merged into it by adding only the columns it lacks. GenreateDtoData is the
 * only entry point: it stores a clone of its argument in _dto, and every private helper reads and
 * writes that field, so the helpers only work after it is set and one instance should not serve
 * overlapping calls. Table and DTO names are put into query text after EscapeSql doubles their
 * single quotes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Dal;
using System.Data;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Core.VO;

namespace Ufida.T.IDE.BP
{
    /// <summary>
    /// 对现有实体的生成
    /// 只生成 [eap_dto]、[eap_dtoProperty]的元数据，不生成逻辑对象和其他相关结构（建议不把这库表固定下来的字段放入eap表结构）
    /// </summary>
    class DTOMetaDataHelper
    {
        #region 创建元数据
        /// <summary>
        /// Working copy for the current GenreateDtoData call; every call replaces it, and it is
        /// also what the call returns.
        /// </summary>
        DTOObjDTO _dto = null;

        public DTOObjDTO GenreateDtoData(DTOObjDTO dto)
        {
            // Cloning leaves the caller's object untouched; the schema query below reads TableName
            // from this clone.
            _dto = dto.Clone() as DTOObjDTO;
            //1、获取列结构
            DataTable dt = GetColumnInfoWithTable();
            // An unknown table name gives no rows from the schema query and ends here.
            if (dt == null || dt.Rows.Count == 0)
                throw new Exception(string.Format("没有找到指定的表：{0}", dto.TableName));

            //2、构建元数据对象
            _dto.DTOPropertyDTOs = ConvertToDTOPropertyDTOList(dt);

            //3、判断是否已存在元数据
            if (CheckHasMetaData(dto.TableName))
            {
                //4、若存已元数据，则对其进行扩展
                CreateDtoData_HasMD();
            }
            else
            {
                //5、若不存在元数据，则直接生成元数据
                CreateDtoData_NoMD();
            }

            // In the merge path the returned clone still carries the full, freshly read column
            // list under the clone's own ID, not the stored DTO.
            return _dto;

        }

        private void CreateDtoData_NoMD()
        {
            // Checked only when the table has no DTO yet, so a new DTO cannot take the name of
            // another table's DTO.
            if (CheckHasSameMetaData(_dto.Name))
                throw new Exception(string.Format("已有相同名称的DTO：{0}", _dto.Name));
            // Only the first column named "name" or "code" (any case) is picked, and only when the
            // caller left NameField or CodeField null.
            foreach (DTOPropertyDTO dtoPropertyDto in _dto.DTOPropertyDTOs)
            {
                if (_dto.NameField == null)
                    if (dtoPropertyDto.FieldName.Equals("name", StringComparison.CurrentCultureIgnoreCase))
                        _dto.NameField = dtoPropertyDto.Name;
                if (_dto.CodeField == null)
                    if (dtoPropertyDto.FieldName.Equals("code", StringComparison.CurrentCultureIgnoreCase))
                        _dto.CodeField = dtoPropertyDto.Name;

            }

            // The DTO is marked New before it is handed to the persister together with its
            // property list.
            _dto.Status = DTOStatus.New;
            NewDTOPersister newDtoPersister = new NewDTOPersister();
            newDtoPersister.SaveMultilayer(_dto);
        }


        /// <summary>
        /// Merge path: columns already on the stored DTO are left alone, and every other column is
        /// created as a new property of that stored DTO.
        /// </summary>
        private void CreateDtoData_HasMD()
        {
            //获取已存在的实体DTO
            DTOObjDTO oldDto = GetDTOObjDTOByTableName(_dto.TableName);

            //已有的实体的字段
            string oldExsistCols = string.Empty;
            foreach (DTOPropertyDTO oldPropertyDto in oldDto.DTOPropertyDTOs)
            {
                // Wrapping each field name in commas makes the Contains check below match whole
                // names only. E.g. stored fields code and name give ",code,,name,", so a column
                // cod is not found because ",cod," does not occur. The match is case-sensitive.
                oldExsistCols += "," + oldPropertyDto.FieldName + ",";
            }

            IDTOPropertyService service = ServiceFactory.getService(typeof(IDTOPropertyService)) as IDTOPropertyService;
            foreach (DTOPropertyDTO propertyDto in _dto.DTOPropertyDTOs)
            {
                if (!oldExsistCols.Contains("," + propertyDto.FieldName + ","))
                {
                    // Re-points the property from the clone's ID to the stored DTO so that it
                    // attaches there.
                    propertyDto.IdDTO = oldDto.ID;
                    propertyDto.Status = DTOStatus.New;
                    service.Create(propertyDto);
                }
            }

        }


        /// <summary>
        /// 检验表是否已存在元数据
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private bool CheckHasMetaData(string tableName)
        {
            IDTOObjService service = ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService;
            // Any nonzero count means at least one DTO is bound to the table.
            return service.FindTotalCount(new DTOObjDTO(),string.Format(" tableName='{0}'",EscapeSql(tableName)))==0?false:true;
        }

        /// <summary>
        /// 检验相同dto名称的元数据
        /// </summary>
        /// <param name="dtoName"></param>
        /// <returns></returns>
        private bool CheckHasSameMetaData(string dtoName)
        {
            IDTOObjService service = ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService;
            return service.FindTotalCount(new DTOObjDTO(), string.Format(" Name='{0}'", EscapeSql(dtoName))) == 0 ? false : true;
        }

        /// <summary>
        /// 获取表列结构信息
        /// </summary>
        /// <returns></returns>
        private DataTable GetColumnInfoWithTable()
        {
            // The result columns are read by name, so column_name, data_Type, IS_NULLABLE and
            // character_maximum_length must match what ConvertToDTOPropertyDTO indexes.
            string oql = string.Format("SELECT column_name,data_Type,IS_NULLABLE,character_maximum_length,column_default FROM INFORMATION_SCHEMA.COLUMNS  where TABLE_NAME = '{0}'", EscapeSql(_dto.TableName));
            DBSession session = DBSessionFactory.getDBSession();
            return session.findDataTable(oql);
        }

        /// <summary>
        /// 转换成对应的DTOPropertyDTO列表类型
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private IList<DTOPropertyDTO> ConvertToDTOPropertyDTOList(DataTable dt)
        {
            IList<DTOPropertyDTO> er = new List<DTOPropertyDTO>();
            foreach (DataRow dr in dt.Rows)
            {
                DTOPropertyDTO prop = ConvertToDTOPropertyDTO(dr);
                er.Add(prop);
            }
            return er;
        }

        /// <summary>
        /// 转换成对应的DTOPropertyDTO类型
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private DTOPropertyDTO ConvertToDTOPropertyDTO(DataRow dr)
        {
            DTOPropertyDTO dtoprop = new DTOPropertyDTO();

            dtoprop.Status = DTOStatus.New;
            // Every property gets a fresh ID and is tied to the clone's ID; the merge path later
            // replaces IdDTO.
            dtoprop.ID = ObjectID.NewObjectID().ToString();
            dtoprop.IdDTO = _dto.ID;
            dtoprop.Name = dr["column_name"].ToString();
            dtoprop.Title = dtoprop.Name;

            dtoprop.Type = dr["data_Type"].ToString();
            // Contains matches both varchar and nvarchar, so both become String; types with no
            // rule here, such as int or datetime, keep the SQL Server name as their type code.
            if (dtoprop.Type.Contains("varchar"))
                dtoprop.Type = "String";

            if (dtoprop.Type.Contains("tinyint"))
                dtoprop.Type = "Byte";

            if (dtoprop.Type.Contains("uniqueidentifier"))
                dtoprop.Type = "ID";

            IEnumService enumService = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
            // The type code, mapped or raw, is looked up as an item code of the fieldtypeenum
            // enum.
            dtoprop.Typeemu = enumService.GetEnumItembyCode("fieldtypeenum", dtoprop.Type);

            // INFORMATION_SCHEMA reports YES or NO, and only NO makes the property required.
            dtoprop.NotNull = dr["IS_NULLABLE"].Equals("NO") ? true : false;

            dtoprop.FieldName = dtoprop.Name;
            dtoprop.DefineLevel = 0x0;
            #region 计算字段长度
            // A database NULL arrives as DBNull rather than null, so the empty-string check below
            // is what normally handles it. E.g. an int column has no character length and gets -1,
            // while nvarchar(50) gets 50.
            if (dr["character_maximum_length"] == null)
                dtoprop.FieldLength = -1;
            else
            {
                string str = dr["character_maximum_length"].ToString();
                if (string.IsNullOrEmpty(str))
                    dtoprop.FieldLength = -1;
                else
                    dtoprop.FieldLength = int.Parse(str);
            }
            #endregion
            return dtoprop;
        }


        private DTOObjDTO GetDTOObjDTOByTableName(string tableName)
        {
            IDTOObjService service = ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService;
            int totalCount = 0;
            // If several DTOs are bound to the table, only the first match is returned.
            return service.FindFirst(ref totalCount, new DTOObjDTO(), string.Format(" tableName='{0}'", EscapeSql(tableName)), 3);
        }

        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion
    }
}
