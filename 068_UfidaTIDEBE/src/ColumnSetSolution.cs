/*
 * Manages column solutions: named sets of list columns built for a data object, with create,
 * update and delete hooks that check and normalize the solution's ColumnSetDTOs. On create,
 * Validate rejects duplicate or empty field names and empty captions, a name uniqueness check
 * follows, and any field spelled "id" in any case is rewritten to "ID" and marked system; update
 * repeats only that normalization. CreateByDtoInfo builds and saves a whole solution from a data
 * object's property list, merging head and first-detail properties for menu type "2".
 * CreateRefColumnSolutuionByDtoInfo builds a "Ref"-prefixed solution through the shared ColumnSet.
 * Both builders return null if saving throws.
 */
using System;
using System.Collections.Generic;
using Ufida.T.DI;

using Ufida.T.EAP.MetaDAL;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;

using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Bas;

using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.BAP.BusinessApplication.BusinessRule;

using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.ErrorInfo;

using Ufida.T.ObjectResolver;

namespace Ufida.T.IDE.BE
{ 
    public class ColumnSetSolution : BusinessEntityTemplate<ColumnSetSolutionDTO>
    {
        /// <summary>
        /// ColumnSet instance used by CreateRefColumnSolutuionByDtoInfo to build and save each
        /// column.
        /// </summary>
        ColumnSet ColumnSetBE = new ColumnSet();

        public ColumnSetSolution() 
        {

        }

        protected override void OnCreating()
        {
            // Validation runs before the uniqueness check, so a duplicate field name is reported
            // before a duplicate solution name.
            this.Validate();

            OqlCommand oql = new OqlCommand();
            oql.OPathStr = "name";
            try
            {
                // A duplicate name is reported either by a true result or by a PlatformException
                // with code DTOManage1003; any other PlatformException is caught and creation
                // continues.
                bool hasFind = new NewDTOPersister().CheckUnqueForCreate(this.DTO, oql);
                if (hasFind)
                    throw new BusinessException("方案名称重复！",new Exception("方案名称重复！"));
            }
            catch (PlatformException ex)
            {
                if (ex.ErrorCode == "DTOManage1003")
                    throw new BusinessException("方案名称重复！", new Exception("方案名称重复！"));
            }

            Utility.ProcessCustomerDevelopFlag(this.DTO);

            // Turns "id", "Id" and the like into exactly "ID" and marks the column as system; on
            // create, Validate has already ensured each Field is non-null.
            foreach (ColumnSetDTO columnsetdto in this.DTO.ColumnSetDTOs)
            {
                if (columnsetdto.Field.ToLower() == "id")
                {
                    columnsetdto.Field = "ID";
                    columnsetdto.IsSystem = true;
                }
            }
            base.OnCreating();
        }

        protected override void OnUpdating()
        {
            Utility.ProcessCustomerDevelopFlag(this.DTO);

            // Applies the same "id" to "ID" normalization as OnCreating before the base update
            // runs.
            foreach (ColumnSetDTO columnsetdto in this.DTO.ColumnSetDTOs)
            {
                if(columnsetdto.Field.ToLower() == "id")
                {
                    columnsetdto.Field = "ID";
                    columnsetdto.IsSystem = true;
                }
            }
            base.OnUpdating();
        }
        
        protected override void Validate()
        {
            Dictionary<string, string> dircolset = new Dictionary<string, string>();
            Dictionary<string, string> Field = new Dictionary<string, string>();
          
            // Deleted columns and columns with a null Field skip the duplicate check; keys are
            // lower-cased, so "Code" and "code" clash, and the exception from Dictionary.Add on
            // the repeat key becomes the duplicate-field error.
            foreach (ColumnSetDTO columnsetdto in this.DTO.ColumnSetDTOs)
            {
                if (columnsetdto.Status != DTOStatus.Deleted && columnsetdto.Field != null)
                {
                    try
                    {
                        dircolset.Add(columnsetdto.Field.ToLower(), "");
                    }
                    catch (Exception ex)
                    {

                        throw new BusinessException("字段名称重复！", new Exception("字段名称重复！"));

                    }
                }
                // This check also covers deleted columns, and a field name of only spaces counts
                // as empty.
                if (columnsetdto.Field == null || columnsetdto.Field.Trim().Length == 0)
                {
                    throw new BusinessException("字段名称不允许为空！", new Exception("字段名称不允许为空！"));
                }
                if (columnsetdto.Caption == null || columnsetdto.Caption.Trim().Length == 0)
                {
                    throw new BusinessException("IDE_ColumnSet_CaptionNotNull");
                }

            }

            Utility.ProcessCustomerDevelopFlag(this.DTO);
        }

        protected override void Create()
        {
            Utility.ProcessCustomerDevelopFlag(this.DTO);

            base.Create();
        }

        public bool CopyColumnSetSolution(ParamContext pc)
        {
            return true;
        }

        protected override void OnDeleting()
        {
            base.OnDeleting();

            Utility.ProcessCustomerDevelopFlag(this.DTO);
        }

        public ColumnSetSolutionDTO CreateByDtoInfo(DTOObjDTO dto)
        {
            // The title appends a fixed suffix to this value; if the value is null, only the
            // suffix remains.
            string voucherTitle = dto.GetDynamicFieldValue("vouchertitle") as string;
            ColumnSetSolutionDTO fullDto = new ColumnSetSolutionDTO {
                ID = ObjectID.NewObjectID().ToString(),
                Name = dto.Name,
                Title = voucherTitle+"列表",
                DtoName = dto.Name,
                Status = DTOStatus.New
            };

            Utility.ProcessCustomerDevelopFlag(fullDto);

            int colPos = 0;
            // Holds upper-case names, each followed by a comma; a property is skipped when its
            // upper-cased name plus a comma occurs here, e.g. "UpdatedBy" gives "UPDATEDBY," which
            // matches.
            string ignoreFields = "UPDATEDBY,CREATEDTIME,UPDATED,";

            string menuType = dto.GetDynamicFieldValue("menutype").ToString();
            string voucherName = dto.GetDynamicFieldValue("vouchername").ToString();
            
            string detailDtoName = string.Empty;
            string headIdFildName = string.Empty;
            string headDtoName = string.Empty;
            
            // Menu type "2" selects the head-plus-detail layout; any other value lists only the
            // object's own properties.
            if (menuType == "2")
            {
                // Strips a DTO suffix to get the head name, e.g. "SaleOrderDTO" gives "SaleOrder";
                // the length check keeps a name that is just "DTO" unchanged.
                if (dto.Name.Length > 3 && dto.Name.EndsWith("DTO"))
                {
                    headDtoName = dto.Name.Substring(0, dto.Name.Length - 3);
                }
                else
                {
                    headDtoName = dto.Name;
                }
                
                // The first property whose type is DTOCollection (case-insensitive) names the
                // detail collection used in detail columns' DTOProp paths; it stays empty if there
                // is none.
                foreach (DTOPropertyDTO property in dto.DTOPropertyDTOs)
                {
                    if (string.Compare(property.Type, "DTOCollection", true) == 0)
                    {
                        detailDtoName = property.Name;
                        break;
                    }
                }
                // Lower-cases the first letter of the object name and prefixes "Id", e.g.
                // "SaleOrderDTO" gives "IdsaleOrderDTO".
                headIdFildName = "Id" + dto.Name.Substring(0, 1).ToLower() +  dto.Name.Substring(1);
                ignoreFields += headIdFildName;

                // Columns come from the first detail object's properties; head properties are
                // reached through the detail property that carries the head's name.
                DTOObjDTO detailDyDto = dto.GetDynamicFieldValue("firstdetaildto") as DTOObjDTO;

                foreach (DTOPropertyDTO property in detailDyDto.DTOPropertyDTOs)
                {
                    // Detail properties in the ignore list, and the detail's Code and Name, are
                    // skipped.
                    if (ignoreFields.IndexOf(property.Name.ToUpper()+",") > -1 ||
                        property.Name.ToUpper() == "CODE" || property.Name.ToUpper() == "NAME")//过滤一些字段
                        continue;

                    // A detail property whose name equals the head name, case-insensitively (e.g.
                    // "SaleOrder" for head "SaleOrderDTO"), is replaced by one column per head
                    // property, each field prefixed with the head name.
                    if (string.Compare(property.Name, headDtoName, true) == 0)//实体合并
                    {
                        foreach (DTOPropertyDTO pro in dto.DTOPropertyDTOs)
                        {
                            // Head collection properties and Name are skipped; this type test is
                            // case-sensitive, unlike the DTOCollection search above.
                            if (ignoreFields.IndexOf(pro.Name.ToUpper()+",") > -1||
                                pro.Type == "DTOCollection" || pro.Name.ToUpper() == "NAME")
                                continue;

                            // The head Code gets a document-number caption on the source property
                            // object itself, before the column copies its Title.
                            if (pro.Name.ToUpper() == "CODE")
                            {
                                pro.Title = "单据编号";
                            }

                            // The field becomes e.g. "SaleOrder.Code"; merged and detail columns
                            // share one colPos counter, so positions follow iteration order.
                            ColumnSetDTO columnsetDTO = initParentColumnSetDTO(pro, fullDto, colPos, headDtoName);
                            if (columnsetDTO != null)
                            {
                                columnsetDTO.IsMergeColumn = true;

                                // Merged head columns take the head-style paths (isHead is true).
                                InitDtoPropAndRefDtoProp(columnsetDTO, voucherName,
                                string.Empty, dto.Name, pro, string.Empty, true);

                                fullDto.ColumnSetDTOs.Add(columnsetDTO);
                                colPos++;
                            }
                        }

                    }
                    else
                    {
                        // Ordinary detail columns use the bare property name as the field.
                        ColumnSetDTO columnsetDTO = initParentColumnSetDTO(property, fullDto, colPos, string.Empty);
                        if (columnsetDTO != null)
                        {
                            InitDtoPropAndRefDtoProp(columnsetDTO, voucherName,
                            detailDyDto.Name, dto.Name, property, detailDtoName, false);

                            fullDto.ColumnSetDTOs.Add(columnsetDTO);
                            colPos++;
                        }
                    }
                    
                }
            }
            else
            {
                // Single-object layout: every property not in the ignore list becomes a column,
                // and here Code and Name are kept.
                foreach (DTOPropertyDTO property in dto.DTOPropertyDTOs)
                {
                    if (ignoreFields.IndexOf(property.Name.ToUpper()+",") > -1 )//过滤一些字段
                        continue;

                    ColumnSetDTO columnsetDTO = initParentColumnSetDTO(property, fullDto, colPos, string.Empty);
                    if (columnsetDTO != null)
                    {                        
                        InitDtoPropAndRefDtoProp(columnsetDTO, voucherName,
                        string.Empty, dto.Name, property, string.Empty, true);

                        fullDto.ColumnSetDTOs.Add(columnsetDTO);
                        colPos++;
                    }
                }
            }
            
            

            // The solution and its columns are saved in one multilayer save; any exception returns
            // null instead of the built solution.
            try
            {
                NewDTOPersister p = new NewDTOPersister();
                p.SaveMultilayer(fullDto);
            }
            catch (System.Exception ex)
            {
                return null;
            }
            return fullDto;
        }

        /// <summary>
        /// Applies the same defaults and name/type filters as ColumnSet.GenerateDTO, and adds a
        /// parentFiled prefix on the field, the freeitem prefix among hidden fields, and enum
        /// handling.
        /// </summary>
        private ColumnSetDTO initParentColumnSetDTO(DTOPropertyDTO dto, ColumnSetSolutionDTO parentDto, int colPos,string parentFiled)
        {
            ColumnSetDTO newDto;
            ColumnSetDTO defaultDto = new ColumnSetDTO
            {
                ID = ObjectID.NewObjectID().ToString(),
                SolutionID = parentDto.ID,
                ColPos = colPos,
                Field = string.IsNullOrEmpty(parentFiled)?dto.Name:parentFiled+"."+dto.Name, 
                Caption = dto.Title,
                Display = true,
                Width = 90,
                Align = Convert.ToByte(DataAlign.Left), //对齐方式默认为左
                MustSelect = false,
                NeedSum = false
                ,
                BooleanTxt = "是|否",
                FieldType = dto.Type,
                PropTitleCanChange = true,
                IsAsSearchCategoryField = true,
                IsSystem = false,
                Status = DTOStatus.New
            };

            newDto = defaultDto;

            if (dto.Name.ToUpper() == "ID" || dto.Name.ToUpper() == "TS")
            {
                newDto.Display = false;
                newDto.IsSystem = true;
                newDto.IsDevField = true;
            }
            else
            {
                // Returns null for ID- or DTO-typed properties not named ID or TS; callers skip a
                // null without advancing colPos.
                if (string.Compare(dto.Type, "ID", true) == 0 || string.Compare(dto.Type, "DTO", true) == 0)
                {
                    return null;
                }
            }

            // Lower-casing first makes the prefix test case-insensitive, so "PriUserDef1" matches.
            if (dto.Name.ToLower().StartsWith("priuserdef") || dto.Name.ToLower().StartsWith("pubuserdef")
                || dto.Name.ToLower().StartsWith("freeitem"))
            {
                newDto.Display = false;
                newDto.IsSystem = true;
                newDto.IsDevField = false;
            }

            if (string.Compare(dto.Type, "Enum", true) == 0)
            {
                // Enum columns show the enum item's name: e.g. field "Status" becomes
                // "Status.Name" typed string, and DTOProp becomes "Eap_EnumItemDTO.Status".
                newDto.Field = newDto.Field+".Name";
                newDto.FieldType = "string";
                newDto.DTOProp = "Eap_EnumItemDTO." + dto.Name;
            }

            //iNID默认隐藏
            if (dto.Name.ToUpper() == "INID")
            {
                newDto.Display = false;
            }

            if (string.Compare(dto.Type, "Bool", true) == 0)
            {
                newDto.NeedReSetBooleanTxt = true;
            }

            return newDto;
        }

        private void InitDtoPropAndRefDtoProp(ColumnSetDTO columnsetDTO, string voucherName,
            string detailDto, string dtoname, DTOPropertyDTO dtoPropertyDTO,string detailName,bool isHead)
        {

            // Only user-defined fields get paths here; other columns keep what
            // initParentColumnSetDTO set. Example for a head: voucher "SaleOrder", object
            // "SaleOrderDTO" and property "priuserdef1" give DTOProp "SaleOrder.priuserdef1" and
            // RefDtoProp "SaleOrder.SaleOrderDTO.priuserdef1".
            if (dtoPropertyDTO.Name.ToLower().StartsWith("priuserdef") || dtoPropertyDTO.Name.ToLower().StartsWith("pubuserdef"))
            {
                if (isHead)
                {
                    columnsetDTO.DTOProp = voucherName + "." + dtoPropertyDTO.Name;
                    columnsetDTO.RefDtoProp = voucherName + "." + dtoname + "." + dtoPropertyDTO.Name;
                }
                else
                {
                    // For detail columns, DTOProp goes through the collection property name and
                    // RefDtoProp through the detail object's name.
                    columnsetDTO.DTOProp = voucherName + "." + detailName + "."+dtoPropertyDTO.Name;
                    columnsetDTO.RefDtoProp = voucherName + "." + detailDto + "." + dtoPropertyDTO.Name;
                }
            }
            
        }

        public ColumnSetSolutionDTO CreateRefColumnSolutuionByDtoInfo(DTOObjDTO dto)
        {
            // Name and Title are both "Ref" plus the object name.
            ColumnSetSolutionDTO fullDto = new ColumnSetSolutionDTO
            {
                ID = ObjectID.NewObjectID().ToString(),
                Name = "Ref" + dto.Name,
                Title = "Ref" + dto.Name,
                DtoName = dto.Name,
                Status = DTOStatus.New
            };

            int colPos = 0;

            foreach (DTOPropertyDTO property in dto.DTOPropertyDTOs)
            {
                // ColumnSet saves each column as it is built, before the solution itself is saved;
                // a null column is left out and does not use up a position.
                ColumnSetDTO subDto = ColumnSetBE.CreateByDtoInfo(property, fullDto, colPos);
                if (subDto != null)
                {
                    fullDto.ColumnSetDTOs.Add(subDto);
                    colPos++;
                }
            }

            try
            {
                NewDTOPersister p = new NewDTOPersister();
                // If saving the solution throws, null is returned.
                p.SaveDto(fullDto);
            }
            catch (System.Exception ex)
            {
                return null;
            }
            return fullDto;
        }
    }
}
