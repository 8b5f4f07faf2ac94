/*
 * Keeps a grid column definition in step with one voucher table column. It follows the same add,
 * update-by-key, rename-as-delete-then-add and delete steps over the inherited solution's
 * ColumnSetDTOs. Unlike the label variant, keys carry no relation prefix: the field name itself is
 * the DTOProp, and GetField adds ".Name" when the field type is "DTO", ignoring case. Every lookup
 * compares keys case-insensitively under the current culture, and FillColumnSetDTO gives new and
 * updated columns the same fixed defaults.
 */
using System;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.SystemObject.TongGrid;
using Ufida.T.EAP.Domains;

namespace Ufida.T.IDE.BP
{
    internal class AUDManageByTableColumnInfo : ColumnSetAUDManage
    {
        /// <summary>
        /// Supplies the field name, type, title, reference DTO name, ID and changed-property list
        /// used for keys and column values.
        /// </summary>
        private Ufida.T.EAP.SystemObject.TableColumnInfo _columnInfo = null;

        public AUDManageByTableColumnInfo(string columnSetName, Ufida.T.EAP.SystemObject.TableColumnInfo columnInfo)
            : base(columnSetName)
        {
            _columnInfo = columnInfo;
        }

        /// <summary>
        /// Skips creation when a column with this key already exists.
        /// </summary>
        public override void Add()
        {
            if (CheckBefore() == false)
            {
                return;
            }
            ColumnSetDTO dto = new ColumnSetDTO();
            FillColumnSetDTO(dto, false);
            bp.Create(dto);
        }

        public override void Update()
        {
            string field = GetField();

            //是不是修改字段名，如果修改字段名就是先删除，然后再新增
            if (_columnInfo.ChangedProperty.Contains("FieldName"))
            {
                //判断一下新名称是否已经存在
                foreach (ColumnSetDTO dtoItem in _solutionDto.ColumnSetDTOs)
                {
                    // If the new key is already taken, the rename is abandoned and the old column
                    // is kept.
                    if (field.Equals(dtoItem.Field, StringComparison.CurrentCultureIgnoreCase))
                    {
                        return;
                    }
                }

                //查找修改之前的记录
                VoucherTableColumnBP _columnBp = new VoucherTableColumnBP();

                // Reloads the stored column to recover its name from before the edit.
                TableColumnInfo oldTableColumnInfo = _columnBp.FindById(_columnInfo.ID);

                // The old name combined with the current field type selects the column to remove.
                DeleteColumnSetInfo(oldTableColumnInfo.FieldName);

                // Re-checks for duplicates, then creates a column with a new ID under the new key.
                Add();
            }
            else
            {
                //如果没有修改字段名就更新
                ColumnSetDTO updateDto = null;
                foreach (ColumnSetDTO dtoItem in _solutionDto.ColumnSetDTOs)
                {
                    if (field.Equals(dtoItem.Field, StringComparison.CurrentCultureIgnoreCase))
                    {
                        updateDto = dtoItem;
                        break;
                    }
                }

                //如果找不到记录则返回
                if (updateDto == null)
                {
                    // If no column carries this key, nothing changes.
                    return;
                }

                FillColumnSetDTO(updateDto, true);
                bp.Update(updateDto);
            }
        }

        public override void Delete()
        {
            DeleteColumnSetInfo(_columnInfo.FieldName);
        }

        private bool CheckBefore()
        {
            string field = GetField();
            foreach (ColumnSetDTO dtoItem in _solutionDto.ColumnSetDTOs)
            {
                if (field.Equals(dtoItem.Field, StringComparison.CurrentCultureIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// New columns get an ID, creation time, key and DTOProp; updates only set Updated and keep
        /// those values. Either way, every other property is reset to the defaults below.
        /// </summary>
        private void FillColumnSetDTO(ColumnSetDTO dto, bool isUpdate)
        {
            if (isUpdate == false)
            {
                dto.ID = ObjectID.NewObjectID();
                dto.CreatedTime = DateTime.Now;
                dto.Field = GetField();
                dto.DTOProp = GetDTOPropValue() ;
            }
            else
            {
                dto.Updated = DateTime.Now;
            }
            dto.QryField = string.Empty;
            // Puts the column after the current ones: 7 existing columns give position 8.
            dto.ColPos = _solutionDto.ColumnSetDTOs.Count + 1;
            dto.Caption = _columnInfo.Title;
            dto.Fixed1 = false;
            dto.Display = true;
            dto.Width = 90;
            dto.Align = 2;
            dto.OrderMode = string.Empty;
            dto.MustSelect = false;
            // A case-sensitive match on "Decimal", "Int" or "Double" turns on totals and, further
            // down, precision 2.
            dto.NeedSum = _columnInfo.FieldType == "Decimal" || _columnInfo.FieldType == "Int" || _columnInfo.FieldType == "Double";
            dto.SolutionID = _solutionDto.ID.ToString();
            dto.IsSystem = false;
            dto.DecimalDigits = 2;
            dto.NeedReSetBooleanTxt = false;
            dto.BooleanTxt = "是|否";
            dto.Precision = null;
            if (dto.NeedSum == true)
            {
                dto.Precision = 2;
            }
            dto.FieldExpression = "";
            dto.ColumnFormatString = string.Empty;
            dto.NegativeFormatMode = 0;
            dto.RefDtoProp = _columnInfo.RefDtoName;
            dto.PropTitleCanChange = true;
            dto.IsAsSearchCategoryField = true;
            dto.FieldType = _columnInfo.FieldType;
            dto.IsDevField = false;
            dto.IsMergeColumn = false;
            dto.DynPropertyString = string.Empty;
            dto.DisplayOld = false;
            dto.Idparent = null;
            dto.ExpressionName = string.Empty;
            dto.Code = string.Empty;
            dto.Name = string.Empty;
        }

        /// <summary>
        /// Deletes only the first matching column; no match leaves the list unchanged.
        /// </summary>
        private void DeleteColumnSetInfo(string fieldName)
        {
            string field = GetField(fieldName);
            foreach (ColumnSetDTO dtoItem in _solutionDto.ColumnSetDTOs)
            {
                if (field.Equals(dtoItem.Field, StringComparison.CurrentCultureIgnoreCase))
                {
                    bp.Delete(dtoItem);
                    return;
                }
            }
        }

        /// <summary>
        /// Example: field "Partner" typed "dto" gives "Partner.Name"; typed "String", it stays
        /// "Partner".
        /// </summary>
        private string GetField()
        {
            string value = GetDTOPropValue();

            if (_columnInfo.FieldType.Equals("DTO", StringComparison.CurrentCultureIgnoreCase))
            {
                value += ".Name";
            }

            return value;
        }

        private string GetField(string fieldName)
        {
            string value = GetDTOPropValue(fieldName);

            if (_columnInfo.FieldType.Equals("DTO", StringComparison.CurrentCultureIgnoreCase))
            {
                value += ".Name";
            }

            return value;
        }

        private string GetDTOPropValue()
        {
            return GetDTOPropValue(_columnInfo.FieldName);
        }

        /// <summary>
        /// Table columns use the field name directly as their DTO property, with no prefix.
        /// </summary>
        private string GetDTOPropValue(string fieldName)
        {
            return fieldName;
        }
    }    
}
