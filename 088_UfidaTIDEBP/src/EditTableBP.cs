/*
 * Builds and saves a default grid layout for an entity DTO: a TableInfo with one TableColumnInfo
 * per property. CreateByDtoInfo maps each property to a column, hides system and user-defined
 * fields, and picks an editor control from the property type through CovertTypeToControl. It then
 * marks the table and its columns New and stores the whole layout through the grid service
 * resolved when the BP is constructed.
 */
using System;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.IDE.BE;
using Ufida.T.EAP.SystemObject.TongGrid;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.BAP.Base;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Aop;

namespace Ufida.T.IDE.BP
{
    //表编辑BP
    public class  EditTableBP : BusinessEntityBpBase<EditTable, TableInfo>, IEditTableService
    {

        /// <summary>
        /// Resolved once per instance when the object is created, and used only by CreateByDtoInfo.
        /// </summary>
        ITongGridService gridService = ServiceFactory.getService(typeof(ITongGridService)) as ITongGridService;


        public TableInfo CreateByDtoInfo(DTOObjDTO dto)
        {
            TableInfo tableInfo = null;
            // A null DTO produces no layout, and nothing is saved.
            if (dto == null)
                return null;

            // The grid's Name and Title come from the DTO's dynamic fields menucode and menutitle;
            // if either is missing or is not a string, the as cast leaves it null.
            string menucode = dto.GetDynamicFieldValue("menucode") as string;
            string menutitle = dto.GetDynamicFieldValue("menutitle") as string;
            tableInfo =
                new TableInfo
                {
                    ID = ObjectID.NewObjectID().ToString(),
                    TableType = "Table",
                    ParentTable = null,
                    Code = null,
                    Name = menucode,
                    Title = menutitle,
                    DtoName = dto.Name,
                    ParentFieldName = null,
                    ChildFieldName = null,
                    TabIndex = 1,

                    Visible = true,
                    AllowAdd = true,
                    AllowDelete = true,
                    ReadOnly = false,
                    AllowSorting = false,
                    ColumnMoveable = true,
                    ColumnSizeable = true,
                    RowHeaderVisible = true,
                    TotalRowVisible = true,
                    StatusBarVisible = false,
                    DynPropertyString = null,
                };

            string unCreateFields = "ID,TS,UPDATEDBY,CREATEDTIME,UPDATED,";
            // A DTO without properties still gets an empty table layout saved.
            if (dto.DTOPropertyDTOs != null && dto.DTOPropertyDTOs.Count > 0)
            {
                foreach (DTOPropertyDTO entityField in dto.DTOPropertyDTOs)
                {
                    // ID and TS never become columns; ToUpper makes the check case-insensitive.
                    if (entityField.Name.ToUpper() == "ID")
                        continue;
                    if (entityField.Name.ToUpper() == "TS")
                        continue;
                    // ColIndex is the property's position in the full property list, so skipped ID
                    // and TS leave gaps; e.g. with properties ID, Code, Name the columns get
                    // ColIndex 1 and 2.
                    TableColumnInfo tableColumnInfo = new TableColumnInfo
                    {
                        TableID = tableInfo.ID,
                        ID = ObjectID.NewObjectID().ToString(),
                        Code = null,
                        Name = entityField.Name,
                        Title = entityField.Title,
                        UserCheck = null,
                        UserPrompt = null,
                        AllowUserDef = true,
                        AllowUserDelete = true,
                        ColIndex = dto.DTOPropertyDTOs.IndexOf(entityField),
                        FieldName = entityField.Name,
                        FieldType = entityField.Type,
                        Format = null,
                        Expression = null,
                        MonetaryAmountInWords = false,
                        AllowSorting = false,
                        SortDirection = 1,
                        DefaultValue = null,

                        DefineLevel = 0,
                        ShowSysField = true,
                        OriginalTitle = entityField.Name,
                        Width = 100,
                        IsI18NField = false,
                        Visible = true,
                        ReadOnly = false,
                        AllowNull = true,
                        AllowZero = true,
                        MaxLength = 200,
                        Precision = 3,
                        AllowTotal = false,
                        Sizeable = true,
                        AddCopyData = false
                    };
                    // Matching columns are kept but hidden: the upper-cased name plus a comma is
                    // searched for in the list, e.g. CreatedTime becomes "CREATEDTIME," and is
                    // found.
                    if (unCreateFields.IndexOf(entityField.Name.ToUpper() + ",") > -1)
                    {
                        tableColumnInfo.Visible = false;
                    }
                    // Names starting with priuserdef or pubuserdef, in any case, are likewise kept
                    // but hidden.
                    if (entityField.Name.StartsWith("priuserdef", StringComparison.InvariantCultureIgnoreCase) ||
                        entityField.Name.StartsWith("pubuserdef", StringComparison.InvariantCultureIgnoreCase))
                    {
                        tableColumnInfo.Visible = false;
                    }
                    // The property's type code picks the control; an empty result leaves
                    // ColumnType unassigned here.
                    string columnType = CovertTypeToControl(tableColumnInfo.FieldType);
                    if (!string.IsNullOrEmpty(columnType))
                    {
                        tableColumnInfo.ColumnType = columnType;
                        // Reference columns point to a shared lookup page and show the referenced
                        // record's Name field.
                        if (columnType == "RefTextBox")
                        {
                            tableColumnInfo.RefPage = "~/CommonPage/RefPage.aspx";
                            tableColumnInfo.RefShowField = "Name";
                        }
                    }
                    tableColumnInfo.Status = DTOStatus.New;
                    tableInfo.Columns.Add(tableColumnInfo);
                }
            }
            // The table and every column are marked New before the single save call.
            tableInfo.Status = DTOStatus.New;
            try
            {
                gridService.SaveTableInfo(tableInfo);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            // The returned layout is the same object that was saved, with its generated IDs filled
            // in.
            return tableInfo;
        }


        /// <summary>
        /// 字段类型对应控件名称
        /// </summary>
        /// <param name="fieldType"></param>
        /// <returns></returns>
        private string CovertTypeToControl(string fieldType)
        {
            string columnType = string.Empty;
            // Matching is exact and case-sensitive: "Int" gives TextBox, but a raw SQL type such
            // as "int" falls to default and gives an empty string, as do Bytes, DTOCollection and
            // TimeStamp.
            switch (fieldType)
            {
                case "Bool":
                    columnType = "CheckBox"; break;
                case "Byte":
                    columnType = "TextBox"; break;
                case "Bytes": break;
                case "DTO":
                    columnType = "RefTextBox"; break;
                case "DTOCollection": break;
                case "Date":
                    columnType = "DateDropDown"; break;
                case "DateTime":
                    columnType = "DateDropDown"; break;
                case "Decimal":
                    columnType = "TextBox"; break;
                case "Double":
                    columnType = "TextBox"; break;
                case "Enum":
                    columnType = "ComboBox"; break;
                case "ID":
                    columnType = "TextBox"; break;
                case "Int":
                    columnType = "TextBox"; break;
                case "Long":
                    columnType = "TextBox"; break;
                case "String":
                    columnType = "TextBox"; break;
                case "TimeStamp": break;
                default:
                    break;
            }
            return columnType;
        }
    }
}
