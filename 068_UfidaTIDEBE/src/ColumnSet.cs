/*
 * Builds one list-column definition from a single property description of a data object, and
 * CreateByDtoInfo saves it under a given column solution at a given position. GenerateDTO first
 * fills fixed defaults: visible, width 90, left-aligned and in new status. It then adjusts those
 * defaults by the property's name and type, and returns null for properties that should not become
 * columns. CreateByDtoInfo passes that null on; otherwise it sets the parent link and position and
 * persists the column.
 */
using System;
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
    public class ColumnSet : BusinessEntityTemplate<ColumnSetDTO>
    {

        protected override void OnCreating()
        {
            base.OnCreating();
        }

        public ColumnSet() 
        {
        }

        protected override void Create()
        {
            base.Create();
        }

        //为一个dtoinfo的属性创建实体
        public ColumnSetDTO CreateByDtoInfo(DTOPropertyDTO dto, ColumnSetSolutionDTO parentDto, int colPos)
        {
            // A null here means GenerateDTO rejected the property (an ID- or DTO-typed property
            // not named ID or TS), so nothing is saved.
            ColumnSetDTO newDto = GenerateDTO(dto);

            if (newDto == null)
                return null;
            

            // parentDto must be non-null; its ID links the new column to its solution.
            newDto.SolutionID = parentDto.ID;
            newDto.ColPos = colPos;

            // Any exception from saving is caught and returned as null, so a null result covers
            // both a rejected property and a failed save.
            try
            {
                NewDTOPersister p = new NewDTOPersister();
                p.SaveDto(newDto);                
            }
            catch (System.Exception ex)
            {
                return null;
            }

            return newDto;
        }

        private string FormatField(string parentName, string name)
        {
            string _field = string.Empty;
            
            // Strips a trailing DTO suffix, so parent "SaleOrderDTO" with name "Code" gives
            // "SaleOrder.Code".
            if (parentName.EndsWith("DTO"))
            {
                parentName = parentName.Substring(0, parentName.Length - 3);
            }

            _field = string.Format("{0}.{1}", parentName, name);

            return _field;
        }

        public ColumnSetDTO GenerateDTO(DTOPropertyDTO propertyDto)
        {
            ColumnSetDTO newDto;
            ColumnSetDTO defaultDto = new ColumnSetDTO
            {
                ID = ObjectID.NewObjectID().ToString(),
                Field = propertyDto.Name,
                Caption = propertyDto.Title,
                Display = true,
                Width = 90,
                Align = Convert.ToByte(DataAlign.Left), //对齐方式默认为左
                MustSelect = false,
                NeedSum = false,
                BooleanTxt = "是|否",
                FieldType = propertyDto.Type,
                PropTitleCanChange = true,
                IsAsSearchCategoryField = true,
                IsSystem = false,
                Status = DTOStatus.New
            };

            newDto = defaultDto;

            //ID和TS为系统列属性且不显示
            if (propertyDto.Name.ToUpper() == "ID" || propertyDto.Name.ToUpper() == "TS")
            {
                newDto.Display = false;
                newDto.IsSystem = true;
                newDto.IsDevField = true;
            }
            else//以下数据类型不作为查询字段显示
            {
                // Only reached for names other than ID and TS: a property whose type is ID or DTO,
                // in any case, produces no column at all.
                if (string.Compare(propertyDto.Type, "ID", true) == 0 || string.Compare(propertyDto.Type, "DTO", true) == 0)
                {
                    return null;
                }
            }

            //自定义字段默认隐藏不可显示
            if (propertyDto.Name.StartsWith("priuserdef", StringComparison.InvariantCultureIgnoreCase) ||
                propertyDto.Name.StartsWith("pubuserdef", StringComparison.InvariantCultureIgnoreCase))
            {
                // User-defined fields (names starting with priuserdef or pubuserdef, in any case)
                // are hidden and marked as system but not developer fields.
                newDto.Display = false;
                newDto.IsSystem = true;
                newDto.IsDevField = false;
            }

            //iNID默认隐藏
            if (propertyDto.Name.ToUpper() == "INID")
            {
                newDto.Display = false;
            }

            // Bool columns are flagged so their boolean display text can be reset later; the
            // default two-part text separated by "|" stays as set above.
            if (string.Compare(propertyDto.Type, "Bool", true) == 0)
            {
                newDto.NeedReSetBooleanTxt = true;
            }

            return newDto;
        }
    }
}
