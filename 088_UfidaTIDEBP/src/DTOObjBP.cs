/*
 * Business process for DTO definitions and their properties, which wraps the inherited create,
 * update and delete with schema work. Before saving, InitData fills in derived property fields.
 * After the base call, a DTODictService creates, alters or drops the backing table and the
 * relations of reference-typed properties. Update also validates names and fields between these
 * steps. Copy re-keys the copied properties. Two helper queries read the eap_DTO table or ask the
 * dictionary service how a DTO relates to its detail.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.IDE.BE;
using Ufida.T.IDE.Interface;


namespace Ufida.T.IDE.BP
{
    public class DTOObjBP : BusinessEntityBpBase<DTOObjBE, DTOObjDTO>, IDTOObjService
    {
        /// <summary>
        /// Fills in each property's derived fields, mutating the DTO in place; it must run before
        /// the base save so that those values are persisted.
        /// </summary>
        private void InitData(DTOObjDTO dto)
        {
            // Counts every property, not only new ones, so a new property's SortNo is its 1-based
            // position in the list; for [existing, new, new] the new ones get 2 and 3.
            int sortNo = 0;
            foreach (DTOPropertyDTO d in dto.DTOPropertyDTOs)
            {

                sortNo++;
                // Only new properties get their owner id, sort number, define level and Type;
                // existing properties keep their stored values.
                if (d.Status == DTOStatus.New)
                {
                    d.IdDTO = dto.ID;
                    d.SortNo = sortNo;

                    // An explicit define-level code wins and must be convertible to a byte;
                    // otherwise a type code of DTO or DTOCollection (any case) forces level 1.
                    if (d.DefineLevelEmu != null)
                    {
                        d.DefineLevel = Convert.ToByte(d.DefineLevelEmu.Code);
                    }
                    else if ((d.Typeemu!=null)&&((string.Compare("DTOCollection", d.Typeemu.Code, true) == 0) || (string.Compare("DTO", d.Typeemu.Code, true) == 0)))
                    {
                        d.DefineLevel = 1;
                    }
                    if (d.Typeemu != null)
                    {
                        d.Type = d.Typeemu.Code;
                    }
                }
                // Checked for every status, and on either Type or the type code, so an existing
                // enum property also gets its IdEnum refreshed.
                if (d.Type == "Enum" || (d.Typeemu !=null && string.Compare("Enum", d.Typeemu.Code, true)==0))
                {
                    // DynamicPropertyKeys and DynamicPropertyValues are read as parallel lists;
                    // the value at the index of the first key matching idenumdto (any case)
                    // becomes IdEnum.
                    for (int i = 0; i < d.DynamicPropertyKeys.Count; i++)
                    {
                        String DynamicPropertyKeyName = d.DynamicPropertyKeys[i] as String;
                        if (String.Compare(DynamicPropertyKeyName, "idenumdto", true) == 0)
                        {
                            d.IdEnum = d.DynamicPropertyValues[i];
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the base create: it builds the table, then registers a relation for each DTO
        /// or DTOCollection property; with no properties nothing is created.
        /// </summary>
        private void Created(DTOObjDTO dto)
        {
            if (dto != null)
            {
                if (dto.DTOPropertyDTOs.Count > 0)
                {
                    DTODictService service = new DTODictService();
                    service.createTableByDto(dto);
                    foreach (DTOPropertyDTO d in dto.DTOPropertyDTOs)
                    {
                        // An exact, case-sensitive match, so the Type values set in InitData
                        // decide which properties get relations.
                        if ((d.Type == "DTO") || (d.Type == "DTOCollection"))
                        {
                            // A target id without a loaded target is resolved through FindById;
                            // when both are already set, they are used as given.
                            if (d.IdToDTO != null && d.ToDTO == null)
                            {
                                d.ToDTO = FindById(d.IdToDTO);
                            }
                            else if (d.IdToDTO == null)
                            {
                                // Without a target id, it falls back to an existing relation keyed
                                // by the property's ID; if none exists the property is skipped and
                                // no relation is created.
                                DTORelationDTO drd = service.GetRelationByIdProperty(d.ID.ToString());
                                if (drd == null)
                                    continue;
                                d.IdToDTO = drd.IdToDTO;
                                d.ToDTO = FindById(d.IdToDTO);
                            }

                            service.createNewRelation(dto, d);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the base update: it alters the table's fields, then drops relations of
        /// deleted reference properties and adds relations for new ones; unchanged properties are
        /// left alone.
        /// </summary>
        private void Updated(DTOObjDTO dto)
        {
            if (dto != null)
            {
                if (dto.DTOPropertyDTOs.Count > 0)
                {
                    DTODictService service = new DTODictService();
                    service.UpdateTableFieldByDto(dto);
                    foreach (DTOPropertyDTO d in dto.DTOPropertyDTOs)
                    {
                        if (d.Status == DTOStatus.Deleted && ((d.Type == "DTO") || (d.Type == "DTOCollection")))
                        {
                            if (d.IdToDTO != null && d.ToDTO == null)
                                d.ToDTO = FindById(d.IdToDTO);
                            service.deleteRelation(d);
                        }
                        if (d.Status == DTOStatus.New && ((d.Type == "DTO") || (d.Type == "DTOCollection")))
                        {
                            if (d.IdToDTO != null && d.ToDTO == null)
                                d.ToDTO = FindById(d.IdToDTO);
                            service.createNewRelation(dto, d);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the base delete and drops the table and every reference property's relation
        /// whatever its status; a DTO without properties has no table dropped.
        /// </summary>
        private void Deleted(DTOObjDTO dto)
        {
            if (dto != null)
            {
                if (dto.DTOPropertyDTOs.Count > 0)
                {
                    DTODictService service = new DTODictService();

                    service.DeleteTableByDto(dto);
                    foreach (DTOPropertyDTO d in dto.DTOPropertyDTOs)
                    {
                        if (d.Type == "DTO" || d.Type == "DTOCollection")
                        {
                            if (d.IdToDTO != null && d.ToDTO == null)
                                d.ToDTO = FindById(d.IdToDTO);
                            service.deleteRelation(d);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// InitData must come before base.Create so derived values are saved; no validation runs on
        /// create.
        /// </summary>
        public override void Create(DTOObjDTO dto)
        {
            InitData(dto);
            base.Create(dto);
            Created(dto);
            
        }


        /// <summary>
        /// InitData runs before Validate because Validate reads the Type that InitData fills in;
        /// Validate throws before anything is saved.
        /// </summary>
        public override void Update(DTOObjDTO dto)
        {
            InitData(dto);
            Validate(dto);
            base.Update(dto);
            Updated(dto);
         
        }

        /// <summary>
        /// Raises an exception on the first rule broken; the dictionaries serve as sets keyed by
        /// lower-cased text, so "Code" and "code" count as duplicates.
        /// </summary>
        private void Validate(DTOObjDTO dto)
        {
            System.Collections.Generic.Dictionary<string, string> dicName = new System.Collections.Generic.Dictionary<string, string>();
            System.Collections.Generic.Dictionary<string, string> dicDto = new System.Collections.Generic.Dictionary<string, string>();
            System.Collections.Generic.Dictionary<string, string> dicField = new System.Collections.Generic.Dictionary<string, string>();
            foreach (DTOPropertyDTO d in dto.DTOPropertyDTOs)
            {
                if (d.Status != Ufida.T.EAP.Domains.DTOStatus.Deleted)
                {
                    if (d.Type.ToLower() == "string" && d.FieldLength == 0)
                    {
                        throw new Exception("字段长度不能为0！");
                    }
                    // Dictionary.Add throws on an existing key; that exception is turned into the
                    // duplicate-name message.
                    try
                    {
                        dicName.Add(d.Name.ToLower(), "");
                    }
                    catch (Exception)
                    {
                        throw new Exception("字段名称不允许重复！");
                    }
                    try
                    {
                        // Reference properties have no table column, so only the others take part
                        // in the duplicate-field check.
                        if (d.Type != "DTO" && d.Type != "DTOCollection")
                        {
                            dicField.Add(d.FieldName.ToLower(), "");
                        }
                    }
                    catch (Exception)
                    {
                        throw new Exception("表字段不允许重复！");
                    }
                }
                // This check and the one below also apply to deleted properties, so a deleted
                // plain property still needs a field name and a deleted reference property still
                // needs its ToDTO.
                if (d.Type != "DTO" && d.Type != "DTOCollection")
                {
                    if (d.FieldName == null || d.FieldName.Trim().Length == 0)
                    {
                        throw new Exception("表字段不允许为空！");
                    }
                }
                if (d.Type == "DTO" || d.Type == "DTOCollection")
                {
                    if (d.ToDTO == null)
                    {
                        throw new Exception("关联DTO不允许为空！");
                    }
                }
                
            }
        }

        public override void Delete(DTOObjDTO dto)
        {
            base.Delete(dto);
            Deleted(dto);
        }


        /// <summary>
        /// 把复制的dto子项datastatus 更新为 datastatus.new
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public override DTOObjDTO Copy(DTOObjDTO dto)
        {
            // Every copied property gets a fresh Guid, status New and a cleared Ts, so saving the
            // copy inserts new property rows instead of touching the source's.
            DTOObjDTO dtooBJDTO = base.Copy(dto);
            if(dtooBJDTO.DTOPropertyDTOs !=null && dtooBJDTO.DTOPropertyDTOs.Count !=0)
            {
                foreach(DTOPropertyDTO propertydto in dtooBJDTO.DTOPropertyDTOs)
                {
                    propertydto.ID= Guid.NewGuid();
                    propertydto.Status = Ufida.T.EAP.Domains.DTOStatus.New;
                    propertydto.Ts = null;
                }
            }
            return dtooBJDTO;
        }

        /// <summary>
        /// 获得共享实体
        /// </summary>
        /// <param name="parentCode"></param>
        /// <returns></returns>
        public UFTable FindTableByParent(string selectedFields, string parentCode)
        {
            string sqlWhere = "";
            DBSession dbSession = DBSessionFactory.getDBSession();
            // An empty parentCode selects all rows through 1=1; otherwise single quotes are
            // doubled, so a'b becomes idpackage='a''b'.
            if (String.IsNullOrEmpty(parentCode))
                sqlWhere = " 1=1 ";
            else
                sqlWhere = "idpackage='" + parentCode.Replace("'", "''") + "'";
            // An empty selectedFields selects every column; results are ordered by name.
            return dbSession.findTable(string.Format("select {0} from eap_DTO where {1} order by [name]",
                string.IsNullOrEmpty(selectedFields) ? "*" : selectedFields, sqlWhere));
        }

        /// <summary>
        /// 获得dto和detail的关系
        /// </summary>
        /// <returns>
        /// 返回： 0-没有关系 1-DTO主 Detail次  2-DTO次 Detail主
        /// </returns>
        public byte GetDtoAndDetailRel(string iddto)
        {
            DTODictService service = new DTODictService();
            return service.GetDtoAndDetailRel(iddto);
        }


        /// <summary>
        /// Hands the DTO to DTOMetaDataHelper.GenreateDtoData and returns nothing to the caller.
        /// </summary>
        public void CreateDtoData(DTOObjDTO dto)
        {
            DTOMetaDataHelper helper = new DTOMetaDataHelper();
            DTOObjDTO fathertable = helper.GenreateDtoData(dto);
        }
    }
}
