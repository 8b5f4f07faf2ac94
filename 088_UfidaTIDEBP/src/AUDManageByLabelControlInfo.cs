/*
 * Keeps a grid column definition in step with one label field of a voucher. Add, Update and Delete
 * find the column in the inherited solution's ColumnSetDTOs by a derived key, then create, refresh
 * or remove it. GetDTOPropValue builds the key by putting the relation detail name in front of the
 * field name when one is given, and GetField adds ".Name" for DTO-typed fields. Keys are compared
 * ignoring case under the current culture. A rename is handled as delete-then-add, and
 * FillColumnSetDTO supplies the same defaults for both new and updated columns.
 */
using System;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Domains;

namespace Ufida.T.IDE.BP
{
    internal class AUDManageByLabelControlInfo : ColumnSetAUDManage
    {
        /// <summary>
        /// Supplies the field name, type, title, reference DTO name, ID and changed-property list
        /// used for every key and column value.
        /// </summary>
        private LabelControlInfo _fieldInfo = null;
        /// <summary>
        /// When empty, field names are used as keys unchanged; otherwise keys take the form
        /// "relation.field".
        /// </summary>
        private string _relationDetailName = string.Empty;

        public AUDManageByLabelControlInfo(string columnSetName, string relationDetailName, LabelControlInfo fieldInfo) : base(columnSetName)
        {
            _fieldInfo = fieldInfo;
            _relationDetailName = relationDetailName;
        }

        /// <summary>
        /// Does nothing when a column with the same key already exists, so repeated adds leave a
        /// single column.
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
            // Key built from the current, possibly renamed, field name.
            string field = GetField();

            //是不是修改字段名，如果修改字段名就是先删除，然后再新增
            if (_fieldInfo.ChangedProperty.Contains("FieldName"))
            {
                //判断一下新名称是否已经存在
                foreach (ColumnSetDTO dtoItem in _solutionDto.ColumnSetDTOs)
                {
                    // If a column already uses the new key, the rename stops here and the old
                    // column stays in place.
                    if (field.Equals(dtoItem.Field, StringComparison.CurrentCultureIgnoreCase))
                    {
                        return;
                    }
                }

                //查找修改之前的记录
                VoucherFieldBP _voucherFieldBp = new VoucherFieldBP();

                // The stored record still holds the name from before the edit, which is needed to
                // rebuild the old column's key.
                LabelControlInfo oldFieldInfo = _voucherFieldBp.FindById(_fieldInfo.ID);

                // The old name is combined with the current field type, so the ".Name" suffix
                // follows the type as it is now.
                DeleteColumnSetInfo(oldFieldInfo.FieldName);

                // Add repeats the duplicate check, then builds a fresh column with a new ID under
                // the new key.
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
                    // Nothing is updated when no column carries the key.
                    return;
                }

                // Keeps the column's ID, CreatedTime, Field and DTOProp, but resets the caption
                // and display settings from the field.
                FillColumnSetDTO(updateDto, true);
                bp.Update(updateDto);
            }
        }

        public override void Delete()
        {
           DeleteColumnSetInfo(_fieldInfo.FieldName);
        }

        /// <summary>
        /// Removes only the first column whose key matches; if none matches, nothing is deleted.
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
        /// True when no existing column has this field's key.
        /// </summary>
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
        /// On create, assigns a new ID, creation time, key and DTOProp; on update, only stamps
        /// Updated. In both cases every other property is overwritten with the values below.
        /// </summary>
        private void FillColumnSetDTO(ColumnSetDTO dto, bool isUpdate)
        {
            if (isUpdate == false)
            {
                dto.ID = ObjectID.NewObjectID();
                dto.CreatedTime = DateTime.Now;
                dto.Field = GetField();
                dto.DTOProp = GetDTOPropValue();
            }
            else
            {
                dto.Updated = DateTime.Now;
            }
            dto.QryField = string.Empty;
            // Places the column after the existing ones: with 4 columns it gets position 5. An
            // updated column is moved to this position as well.
            dto.ColPos = _solutionDto.ColumnSetDTOs.Count + 1;
            dto.Caption = _fieldInfo.Title;
            dto.Fixed1 = false;
            dto.Display = true;
            dto.Width = 90;
            dto.Align = 2;
            dto.OrderMode = string.Empty;
            dto.MustSelect = false;
            // Exact, case-sensitive match: "Decimal", "Int" or "Double" turn totals on, but
            // "decimal" would not.
            dto.NeedSum = _fieldInfo.FieldType == "Decimal" || _fieldInfo.FieldType == "Int" || _fieldInfo.FieldType == "Double";
            dto.SolutionID = _solutionDto.ID.ToString();
            dto.IsSystem = false;
            dto.DecimalDigits = 2;
            dto.NeedReSetBooleanTxt = false;
            dto.BooleanTxt = "是|否";
            dto.Precision = null;
            // Only summed columns get precision 2; all other columns keep null.
            if (dto.NeedSum == true)
            {
                dto.Precision = 2;
            }
            dto.FieldExpression = "";
            dto.ColumnFormatString = string.Empty;
            dto.NegativeFormatMode = 0;
            dto.RefDtoProp = _fieldInfo.RefDTOName;
            dto.PropTitleCanChange = true;
            dto.IsAsSearchCategoryField = true;
            dto.FieldType = _fieldInfo.FieldType;
            dto.IsDevField = false;
            dto.IsMergeColumn = false;
            dto.DynPropertyString = string.Empty;
            dto.DisplayOld = false;
            dto.Idparent =  null ;
            dto.ExpressionName = string.Empty;
            dto.Code = string.Empty;
            dto.Name = string.Empty;
        }

        private string GetField()
        {
            return GetField(_fieldInfo.FieldName);
        }

        /// <summary>
        /// Example: relation "Details", field "Partner" and type "DTO" give "Details.Partner.Name";
        /// with type "Decimal" the result is "Details.Partner". The type test always reads the
        /// current field info, even when an old name is passed in.
        /// </summary>
        private string GetField(string fieldName)
        {
            string value = GetDTOPropValue(fieldName);

            if (_fieldInfo.FieldType.Equals("DTO", StringComparison.CurrentCultureIgnoreCase))
            {
                value += ".Name";
            }

            return value; 
        }

        private string GetDTOPropValue()
        {
            return GetDTOPropValue(_fieldInfo.FieldName);            
        }

        /// <summary>
        /// Example: with relation "Details", "Qty" becomes "Details.Qty"; with an empty or null
        /// relation it stays "Qty".
        /// </summary>
        private string GetDTOPropValue(string fieldName)
        {
            string value = fieldName; ;
            if (!string.IsNullOrEmpty(_relationDetailName))
            {
                value = _relationDetailName + "." + fieldName;
            }

            return value;
        }

    }
}
