/*
 * Builds and copies voucher layout metadata for the designer from DTO definitions.
 * FindTableByParent reads child menu rows from eap_menu. CreateByDtoInfo turns a DTO into a
 * VoucherInfo with tabs, label controls and detail and summary grids. Copy clones an existing
 * VoucherInfo onto a new menu and DTO. Both the create and copy paths end the same way: set
 * VoucherStyle and IsAllowUDI from design flags, call NewVoucherInfo on the platform voucher
 * service, and save only when that call returns true. Private helpers map field type names to
 * control types, default lengths and enum items.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Collections;
using Ufida.T.IDE.BE;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaPackage.DTO;
using Ufida.T.EAP.SystemObject;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.Data;


using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Interface;

using Ufida.T.IDE.Interface;


using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Dal;


namespace Ufida.T.IDE.BP
{
    /// <summary>
    /// Business process for Voucher entities that also implements the IDE voucher service. The
    /// service fields below are its only instance state, so each method otherwise works on its own
    /// locals.
    /// </summary>
    public class VoucherBP : BusinessEntityBpBase<Voucher, VoucherInfo>, Ufida.T.IDE.Interface.IVoucherService
    {
        /// <summary>
        /// Platform services resolved through ServiceFactory when the object is constructed; the as
        /// casts leave a field null if the factory returns another type. The voucher service
        /// persists layouts, enumService supplies the type enums, and the DTO services load child
        /// DTOs and properties during creation and copy.
        /// </summary>
        Ufida.T.EAP.Interface.IVoucherService voucherService = ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IVoucherService)) as Ufida.T.EAP.Interface.IVoucherService;
        IEnumService enumService = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
        IDTOObjService dtoObjService = ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService;
        IDTODictService dtoService = ServiceFactory.getService(typeof(IDTODictService)) as IDTODictService;
        IDTOPropertyService dtoPropService = ServiceFactory.getService(typeof(IDTOPropertyService)) as IDTOPropertyService;
        #region 菜单动态查询
        /// <summary>
        /// 根据指定字段动态查询指定父节点下的表
        /// </summary>
        public UFTable FindTableByParent(string selectedFields, string parentCode)
        {
            string whereClause = " ";
            DBSession dbSession = DBSessionFactory.getDBSession();
            // A null or empty parent code selects root menus, meaning rows whose SupMenuID is NULL
            // or an empty string. Otherwise single quotes in the code are doubled so the value
            // stays one SQL string literal.
            if (string.IsNullOrEmpty(parentCode))
                whereClause = "SupMenuID IS NULL OR SupMenuID=''";
            else
                whereClause = "SupMenuID='" + parentCode.Replace("'", "''") + "'";
            // With no selected fields the query returns every column; otherwise QuoteColumnList
            // brackets the list. The order column is bracketed because ORDER is a reserved word in
            // SQL.
            return dbSession.findTable(string.Format("select {0} from eap_menu where {1} order by [order]",
                               string.IsNullOrEmpty(selectedFields) ? "*" : QuoteColumnList(selectedFields), whereClause));
        }

        /// <summary>
        /// Turns a comma list into bracket-quoted SQL Server identifiers. Example: " Code, [a]]b]
        /// ,*" gives "[Code],[a]]b],*". Names are trimmed, and an already bracketed name is
        /// unwrapped with its doubled ]] collapsed before re-quoting, so quoting is never applied
        /// twice. A lone * is kept as the wildcard.
        /// </summary>
        private static string QuoteColumnList(string fields)
        {
            string[] names = fields.Split(',');
            for (int i = 0; i < names.Length; i++)
            {
                string name = names[i].Trim();
                if (name.Length > 1 && name.StartsWith("[") && name.EndsWith("]"))
                    name = name.Substring(1, name.Length - 2).Replace("]]", "]");
                // Any ] inside a name is doubled so it cannot close the identifier early. An empty
                // entry, such as the one after a trailing comma, becomes [].
                names[i] = name == "*" ? name : "[" + name.Replace("]", "]]") + "]";
            }
            return string.Join(",", names);
        }

        public IList FindExportList()
        {
            // Treats the base class entity as a BusinessEntityTemplate of VoucherInfo and passes
            // two empty strings to its FindList. If the entity is of another type, the as cast
            // yields null and the call throws NullReferenceException.
            return (this.Be as BusinessEntityTemplate<VoucherInfo>).FindList("", "");
        }

        /// <summary>
        /// Builds a VoucherInfo from a DTO definition and saves it. Under menutype 2, each
        /// DTOCollection property becomes a detail grid plus a read-only summary grid, and fields
        /// are split between a head tab and a foot tab. Every other property goes through the
        /// label-control branch and is laid out four per row. The dynamic fields menutype, menucode
        /// and menutitle must be present, because ToString on a missing value throws.
        /// </summary>
        public VoucherInfo CreateByDtoInfo(DTOObjDTO dto)
        {
            string menuType = dto.GetDynamicFieldValue("menutype").ToString();
            // Enum definitions used to attach enum items to columns, controls and tables. Any of
            // them may be null, which the lookups below tolerate.
            EnumObj fieldTypeEnuObj = enumService.getEnumByName("VoucherColFieldType");
            EnumObj columnTypeEnuObj = enumService.getEnumByName("VchColCtlType");
            EnumObj tableTypeEnuObj = enumService.getEnumByName("VoucherTableType");
            DTOInfo didiDtoInfo = new DTOInfo();
            string menuCode = dto.GetDynamicFieldValue("menucode").ToString();
            string menuTitle = dto.GetDynamicFieldValue("menutitle").ToString();

            VoucherInfo vchInfo = new VoucherInfo();

            LabelControlInfo labelCtlInfo = null;
            TableInfo tableInfo = null;
            TableInfo tableInfoSum = null;
            TabInfo tabInfo1 = null;
            TabInfo tabInfo2 = null;
            string parIDName = string.Empty;
            string DtoNameWithOutDTO = string.Empty;
            string ecnFields = string.Empty;
            // Menutype 2 derives the names that link child rows to the parent. Example: for
            // dto.Name SaleOrderDTO, DtoNameWithOutDTO is SaleOrder and parIDName is
            // IdsaleOrderDTO, built from the full name with its suffix. That makes ecnFields
            // "SaleOrder,IdsaleOrderDTO,".
            if (menuType == "2")
            {
                if (dto.Name.Length > 3 && dto.Name.EndsWith("DTO"))
                {
                    DtoNameWithOutDTO = dto.Name.Substring(0, dto.Name.Length - 3);
                }
                else
                {
                    DtoNameWithOutDTO = dto.Name;
                }
                parIDName = "Id" + dto.Name.Substring(0, 1).ToLower() + dto.Name.Substring(1);
                ecnFields = DtoNameWithOutDTO + "," + parIDName + ",";
            }
            // tableNotEditCols is matched against upper-cased property names, so its entries are
            // upper case. CommonFields is matched ignoring case and, under menutype 2, also
            // carries ecnFields, so the parent link fields never become grid columns.
            string tableNotEditCols = "ID,TS,UPDATEDBY,CREATEDTIME,UPDATED,NAME,";
            string CommonFields = "ID,TS,UPDATED,CREATEDTIME,UPDATEDBY,NAME,"+ ecnFields;
            string FootTabColumn = null;
            string[] ftcArray = null;
            string footTabColumnForVoucher = null;
            string[] ftcvArray = null;
            string footTabColumnForVoucher2 = null;
            string[] ftcfvArray = null;
            string tableCommonColumns = null;
            string[] tableCommonColumnArray = null;

            // The voucher ID is generated first because the tables and columns built below store
            // it as VoucherID.
            string voucherId = ObjectID.NewObjectID().ToString();
            vchInfo.ID = voucherId;
            vchInfo.Title = menuTitle;
            vchInfo.DtoName = dto.Name;
            vchInfo.ColCount = 1;

            // VoucherStyle is preset to 6, and SetVoucherStyleProperty overrides it only for
            // menutype 1 or 2, so any other menu type keeps 6.
            vchInfo.VoucherStyle = 6;
            SetVoucherStyleProperty(vchInfo, dto);
            SetIsAllowUDIProperty(vchInfo, dto);

            vchInfo.Name = menuCode;
            string tabID = string.Empty;
            // top and left are the running position for label controls. They advance once for each
            // control that reaches the layout step below.
            int top = 0;
            int left = 0;

            #region TabControl
            //单据默认第一个页签为Head
            TabInfo ti = new TabInfo();
            ti.Name = "TabHead1";
            ti.Title = "表头";
            ti.Visible = true;
            ti.Enable = true;
            ti.FootTab = false;
            ti.AutoReDeploy = true;
            ti.OriginalTitle = ti.Title;
            ti.ID = ObjectID.NewObjectID().ToString();
            tabInfo1 = ti;
            // Tabs are added head first, then foot under menutype 2. The head tab exists for every
            // menu type and is the fallback TabID for any control not claimed by the foot tab.
            vchInfo.Tabs.Add(tabInfo1);
            // Only menutype 2 gets a foot tab, so tabInfo2 stays null otherwise. The foot
            // placement that reads it runs only when ftcArray is set, which also happens only
            // under menutype 2.
            if (menuType == "2")
            {
                TabInfo ti2 = new TabInfo();
                ti2.ID = ObjectID.NewObjectID().ToString();
                ti2.Title = "表尾";
                ti2.Visible = true;
                ti2.Enable = true;
                ti2.FootTab = true;
                ti2.AutoReDeploy = true;
                ti2.OriginalTitle = ti2.Title;
                ti2.Name = "TabFoot1";
                tabInfo2 = ti2;
                vchInfo.Tabs.Add(tabInfo2);
            }
            // These lists drive foot placement below. Names in FootTabColumn move to TabFoot1,
            // names in footTabColumnForVoucher are hidden, and names in footTabColumnForVoucher2
            // become read-only while visible. Lists ending in a comma split into one extra empty
            // entry.
            if (menuType == "2")
            {
                FootTabColumn = "Maker,PrintCount,Auditor,AuditedDate,idmarketingOrgan,Memo,Reviser,";
                ftcArray = FootTabColumn.Split(',');

                footTabColumnForVoucher = "idmarketingOrgan,Reviser,";
                ftcvArray = footTabColumnForVoucher.Split(',');

                footTabColumnForVoucher2 = "Maker,PrintCount,Auditor,AuditedDate";
                ftcfvArray = footTabColumnForVoucher2.Split(',');

                tableCommonColumns = "ID,Code," + ecnFields;
                // Empty entries are dropped here so the not-found test below can compare the scan
                // index with the array length. Example: with ecnFields "SaleOrder,IdsaleOrderDTO,"
                // there are four entries: ID, Code, SaleOrder and IdsaleOrderDTO.
                tableCommonColumnArray = tableCommonColumns.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            }
            #endregion

            foreach (DTOPropertyDTO property in dto.DTOPropertyDTOs)
            {
                if (property == null)
                    continue;
                #region Table
                // Collection properties become grids only under menutype 2. Under other menu types
                // they fall to the label branch and get a GridComboBox control from
                // CovertTypeToControl.
                if (property.Type == FieldType.DTOCollection.ToString() && (menuType) == "2")
                {
                    tableInfo = new TableInfo();
                    tableInfo.ID = ObjectID.NewObjectID();
                    tableInfo.Status = DTOStatus.New;
                    tableInfo.VoucherID = voucherId;
                    tableInfo.Title = "明细";
                    tableInfo.OriginalTitle = tableInfo.Title;
                    tableInfo.Name = property.Name;
                    // Detail DTO name: SaleOrderDTO gives SaleOrder_b, and a name without the DTO
                    // suffix just has _b appended.
                    tableInfo.DtoName = dto.Name.EndsWith("DTO") ? dto.Name.Substring(0, dto.Name.Length - 3) + "_b" : dto.Name + "_b";
                    // ParentFieldName is the collection property on the parent DTO, and
                    // ChildFieldName is parIDName as derived above.
                    tableInfo.ParentFieldName = property.Name;
                    tableInfo.ChildFieldName = parIDName;
                    tableInfo.Visible = true;
                    tableInfo.TabIndex = 0;
                    tableInfo.AllowAdd = true;
                    tableInfo.AllowDelete = true;
                    tableInfo.ReadOnly = false;
                    tableInfo.AllowSorting = true;
                    tableInfo.ColumnMoveable = true;
                    tableInfo.ColumnSizeable = true;
                    tableInfo.RowHeaderVisible = true;
                    tableInfo.TotalRowVisible = true;
                    tableInfo.StatusBarVisible = true;
                    tableInfo.TableType = "Table";
                    tableInfo.TableTypeEnu = GetEnumItemObjByName(tableTypeEnuObj, tableInfo.TableType);
                    // TabIndex ends as 1 here, and the summary grid cloned from this table gets 2.
                    tableInfo.TabIndex = 1;
                    // The child DTO is loaded through the collection property's IdToDTO so that
                    // its properties can become columns. A child DTO with no properties yields a
                    // grid with no columns.
                    DTOObjDTO tableDTOInfo = dtoObjService.FindById(property.IdToDTO);
                    if (tableDTOInfo.DTOPropertyDTOs != null && tableDTOInfo.DTOPropertyDTOs.Count > 0)
                    {
                        // Coli counts only the columns actually kept, so ColIndex runs 0, 1, 2
                        // without gaps even when properties are skipped.
                        int Coli = 0;
                        foreach (DTOPropertyDTO tableProperty in tableDTOInfo.DTOPropertyDTOs)
                        {
                            // Appending a comma to the name makes the case-insensitive search look
                            // for an entry that ends there, so system fields and the parent link
                            // fields are skipped.
                            if (CommonFields.IndexOf(tableProperty.Name + ",", StringComparison.CurrentCultureIgnoreCase) > -1)
                                continue;
                            // Case-insensitive linear scan. columnIndex equals the array length
                            // only when no entry matched; any match skips the property.
                            int columnIndex = 0;
                            foreach (string ftc in tableCommonColumnArray)
                            {
                                if (string.Compare(tableProperty.Name, ftc, true) == 0)
                                    break;
                                columnIndex++;
                            }
                            if (columnIndex != tableCommonColumnArray.Length)
                                continue;
                            // User-defined fields starting with pubuserdef or priuserdef are left
                            // out of generated grids.
                            if (tableProperty.Name.StartsWith("pubuserdef", StringComparison.CurrentCultureIgnoreCase)
                                || tableProperty.Name.StartsWith("priuserdef", StringComparison.CurrentCultureIgnoreCase))
                                continue;
                            TableColumnInfo columnInfo = new TableColumnInfo();
                            columnInfo.ID = ObjectID.NewObjectID();
                            columnInfo.Name = tableProperty.Name;
                            columnInfo.Status = DTOStatus.New;
                            columnInfo.Title = tableProperty.Title;
                            columnInfo.VoucherID = voucherId;
                            columnInfo.TableID = tableInfo.ID;
                            columnInfo.ColIndex = Coli++;
                            // Fixed defaults for a new column: width 100, precision 3, sorting off
                            // with SortDirection 1. MaxLength always comes from
                            // GetMaxLengthByType, because grid columns ignore the property's
                            // FieldLength.
                            columnInfo.Width = 100;
                            columnInfo.FieldName = tableProperty.Name;
                            columnInfo.FieldType = tableProperty.Type;
                            columnInfo.IsI18NField = false;
                            columnInfo.ColumnType = CovertTypeToControl(tableProperty.Type);
                            // Columns whose names start with freeItem are created but hidden.
                            columnInfo.Visible = tableProperty.Name.StartsWith("freeItem", StringComparison.CurrentCultureIgnoreCase) ? false : true;
                            columnInfo.ReadOnly = false;
                            columnInfo.AllowNull = !tableProperty.NotNull;
                            columnInfo.AllowZero = true;
                            columnInfo.MaxLength = GetMaxLengthByType(tableProperty.Type);
                            columnInfo.Precision = 3;
                            // Only Int and Decimal columns take part in the total row.
                            columnInfo.AllowTotal = (tableProperty.Type == "Int" || tableProperty.Type == "Decimal");
                            columnInfo.Format = string.Empty;
                            columnInfo.Expression = string.Empty;
                            columnInfo.MonetaryAmountInWords = false;
                            columnInfo.AllowSorting = false;
                            columnInfo.SortDirection = 1;
                            columnInfo.Sizeable = true;
                            columnInfo.AddCopyData = false;
                            columnInfo.DefaultValue = string.Empty;
                            columnInfo.EnumName = string.Empty;
                            // DTO-typed columns open the common reference page; all other types
                            // get no reference page.
                            columnInfo.RefPage = (tableProperty.Type == "DTO" ? "~/CommonPage/RefPage.aspx" : string.Empty);
                            columnInfo.RefDtoName = string.Empty;
                            columnInfo.RefShowField = string.Empty;
                            columnInfo.RefLinkField = string.Empty;
                            columnInfo.UserCheck = string.Empty;
                            columnInfo.UserPrompt = string.Empty;
                            columnInfo.IsUserDef = false;
                            columnInfo.AllowUserDef = true;
                            columnInfo.AllowUserDelete = true;
                            columnInfo.DefineLevel = 0;
                            columnInfo.FixedValue = string.Empty;
                            columnInfo.RefDataSource = string.Empty;
                            columnInfo.ShowSysField = true;
                            columnInfo.DropDownStyle = string.Empty;
                            columnInfo.DropDownPanelID = string.Empty;
                            columnInfo.SysPropValue = string.Empty;
                            columnInfo.MustShow = 0; //必输控制
                            columnInfo.OriginalTitle = tableProperty.Title;
                            columnInfo.Code = null;
                            // tmpColumnInfo is the same object as columnInfo. Nested collection
                            // columns are hidden and use their own name as DropDownPanelID, and ID
                            // columns are hidden.
                            TableColumnInfo tmpColumnInfo = columnInfo;
                            if (tableProperty.Type == "DTOCollection")
                            {
                                tmpColumnInfo.Visible = false;
                                tmpColumnInfo.DropDownPanelID = tmpColumnInfo.Name;
                            }
                            else if (tableProperty.Type == "ID")
                            {
                                tmpColumnInfo.Visible = false;
                            }
                            // Enum items are matched on Code with a case-sensitive comparison in
                            // GetEnumItemObjByName. A type name that differs only in case gets a
                            // null enum item.
                            tmpColumnInfo.FieldTypeEnu = GetEnumItemObjByName(fieldTypeEnuObj, tmpColumnInfo.FieldType);
                            tmpColumnInfo.ColumnTypeEnu = GetEnumItemObjByName(columnTypeEnuObj, tmpColumnInfo.ColumnType);
                            tableInfo.Columns.Add(tmpColumnInfo);
                        }
                    }

                    // The detail grid is added before its summary grid, so vchInfo.Tables lists
                    // each detail grid directly followed by its summary.
                    vchInfo.Tables.Add(tableInfo);

                    // The summary grid starts as a clone of the detail grid and is then made
                    // distinct: a new ID, the name with _Sum appended, no parent or child link,
                    // read-only, and one tab index later. Example: a Details grid yields
                    // Details_Sum at TabIndex 2.
                    tableInfoSum = tableInfo.Clone() as TableInfo;
                    tableInfoSum.ID = ObjectID.NewObjectID();
                    tableInfoSum.Name = tableInfo.Name + "_Sum";
                    tableInfoSum.ParentFieldName = string.Empty;
                    tableInfoSum.ChildFieldName = string.Empty;
                    tableInfoSum.Title = "汇总";
                    tableInfoSum.OriginalTitle = tableInfoSum.Title;
                    tableInfoSum.TabIndex = tableInfo.TabIndex + 1;
                    tableInfoSum.ReadOnly = true;
                    if (tableInfoSum.Columns != null && tableInfoSum.Columns.Count > 0)
                    {
                        foreach (var item in tableInfoSum.Columns)
                        {
                            item.ID = ObjectID.NewObjectID();
                            // Each summary column points at the summary grid's ID.
                            item.TableID = tableInfoSum.ID;
                        }
                    }

                    // These dynamic fields mark the grid as a summary: SumFrom holds the detail
                    // grid's name and IsSumDetail is the string true. CopyVoucher later replaces
                    // the detail name inside DynPropertyString when it renames _Sum tables.
                    tableInfoSum.SetDynamicFieldValue("ChildGridAncherType", "0");
                    tableInfoSum.SetDynamicFieldValue("SumFrom", tableInfo.Name);
                    tableInfoSum.SetDynamicFieldValue("IsSumDetail", "true");
                    vchInfo.Tables.Add(tableInfoSum);
                }
                #endregion
                #region LabelControlInfo
                else
                {
                    // A label control object is created for every property handled here, but only
                    // the final else branch fills it and adds it to the voucher. Properties
                    // starting with ID, and under menutype 2 the listed system prefixes, end with
                    // no control.
                    labelCtlInfo = new LabelControlInfo();
                    labelCtlInfo.ID = ObjectID.NewObjectID();
                    labelCtlInfo.VoucherID = voucherId;
                    // Visibility is decided by successive overrides. The upper-cased name is first
                    // looked up in tableNotEditCols, then Name is shown again outside menutype 2,
                    // and later rules may hide it once more.
                    if (tableNotEditCols.IndexOf(property.Name.ToUpper() + ",") > -1)
                    {
                        labelCtlInfo.Visible = false;
                    }
                    if (string.Compare(property.Name, "Name", true) == 0 && menuType != "2")
                    {
                        labelCtlInfo.Visible = true;
                    }
                    // The ID test is a case-insensitive prefix match, so any name beginning with
                    // those two letters is caught.
                    if (property.Name.StartsWith("ID", StringComparison.InvariantCultureIgnoreCase))
                    {
                        labelCtlInfo.Visible = false;
                    }
                    else if ((menuType) == "2"
                        && (property.Name.StartsWith("VoucherState", StringComparison.InvariantCultureIgnoreCase)
                        || property.Name.StartsWith("CreatedTime", StringComparison.InvariantCultureIgnoreCase)
                        || property.Name.StartsWith("Ts", StringComparison.InvariantCultureIgnoreCase)
                        || property.Name.StartsWith("Updated", StringComparison.InvariantCultureIgnoreCase)
                        || property.Name.StartsWith("UpdatedBy", StringComparison.InvariantCultureIgnoreCase)
                        || property.Name.StartsWith("MakerId", StringComparison.InvariantCultureIgnoreCase)
                        || property.Name.StartsWith("MadeDate", StringComparison.InvariantCultureIgnoreCase)
                        || property.Name.StartsWith("AuditorId", StringComparison.InvariantCultureIgnoreCase)
                        || property.Name.StartsWith("AccountingPeriod", StringComparison.InvariantCultureIgnoreCase)
                        || property.Name.StartsWith("AccountingYear", StringComparison.InvariantCultureIgnoreCase)
                        || property.Name.StartsWith("MarketingOrgan", StringComparison.InvariantCultureIgnoreCase)
                        || property.Name.StartsWith("Name", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        labelCtlInfo.Visible = false;
                    }
                    else
                    {
                        // Properties with DefineLevel 1, ID-typed properties and names starting
                        // with AllowUser still get a control, but it starts hidden.
                        if (property.DefineLevel == 1 || property.Type == "ID")
                        {
                            labelCtlInfo.Visible = false;
                        }
                        if (property.Name.StartsWith("AllowUser", StringComparison.InvariantCultureIgnoreCase))
                        {
                            labelCtlInfo.Visible = false;
                        }
                        //自定义项也不增加，后台不增加，为了保持与模板的一致性
                        if (property.Name.StartsWith("priuserdef", StringComparison.InvariantCultureIgnoreCase)
                            || property.Name.StartsWith("pubuserdef", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // This skip happens before the layout step, so user-defined fields
                            // take no position in the grid of controls.
                            continue;
                        }
                        labelCtlInfo.Name = property.Name;
                        labelCtlInfo.FieldName = property.FieldName;
                        labelCtlInfo.Title = property.Title;
                        labelCtlInfo.OriginalTitle = property.Title;
                        labelCtlInfo.FieldType = property.Type.ToString();
                        // FieldTypeEnu is matched on the item Name ignoring case, and the loop has
                        // no break, so the last matching item wins. Grid columns instead match on
                        // Code through GetEnumItemObjByName.
                        if (fieldTypeEnuObj != null && fieldTypeEnuObj.Items.Count > 0)
                        {
                            foreach (EnumItem item in fieldTypeEnuObj.Items)
                            {
                                EnumItem itemEnu = item;
                                if (string.Compare(itemEnu.Name, labelCtlInfo.FieldType, true) == 0)
                                {
                                    labelCtlInfo.FieldTypeEnu = itemEnu;
                                }
                            }
                        }
                        labelCtlInfo.DefaultValue = property.DefaultValue;
                        labelCtlInfo.AllowNone = !property.NotNull;
                        labelCtlInfo.AddReadOnly = false;
                        labelCtlInfo.EditReadOnly = false;
                        // A FieldLength of -1 means no length was given, so the per-type default
                        // applies. Example: a String property with -1 gets 80.
                        if (property.FieldLength == -1)
                        {
                            int maxLen = GetMaxLengthByType(property.Type);
                            labelCtlInfo.MaxLength = maxLen;
                        }
                        else
                        {
                            labelCtlInfo.MaxLength = property.FieldLength;
                        }
                        // tabID is empty, so ControlID is the property name itself and LabelID
                        // prefixes it. Example: Code gives ControlID Code and LabelID lbl_Code.
                        labelCtlInfo.ControlID = tabID + property.Name;
                        labelCtlInfo.LabelID = "lbl_" + labelCtlInfo.ControlID;
                        labelCtlInfo.FieldType = property.Type.ToString();
                        labelCtlInfo.RefLinkField = "";

                        // Only DTO-typed properties with a DtoClassName get the reference page.
                        // RefDTOName is filled only when the target DTO object is loaded.
                        if (property.Type!=FieldType.DTO.ToString())
                        {
                            labelCtlInfo.RefPage = null;
                        }
                        else
                        {
                            if (property.DtoClassName != null)
                            {
                                if (null != property.ToDTO)
                                {
                                    labelCtlInfo.RefDTOName = property.ToDTO.Name;
                                }
                                labelCtlInfo.RefPage = "~/CommonPage/RefPage.aspx";
                            }
                        }

                        // RefLinkField was set to an empty string just above, so the control type
                        // comes from CovertTypeToControl. Its ControlTypeEnu is matched on Code
                        // ignoring case.
                        if (labelCtlInfo.RefLinkField + string.Empty == string.Empty)
                        {
                            labelCtlInfo.ControlType = CovertTypeToControl(property.Type);

                            if (columnTypeEnuObj != null && columnTypeEnuObj.Items.Count > 0)
                            {
                                foreach (EnumItem item in columnTypeEnuObj.Items)
                                {
                                    EnumItem itemEnu = item;
                                    if (string.Compare(itemEnu.Code, labelCtlInfo.ControlType, true) == 0)
                                    {
                                        labelCtlInfo.ControlTypeEnu = itemEnu;
                                    }
                                }
                            }
                        }
                        else
                        {
                            labelCtlInfo.ControlType = "TextBox";
                        }
                        // A DTO property named Parent is a self reference. It becomes a combo box
                        // over the DTO's own Ref data source, for example RefSaleOrderDTO, and is
                        // forced visible.
                        if (string.Compare(property.Type, FieldType.DTO.ToString(), true) == 0 && string.Compare(property.Name, "Parent", true) == 0)
                        {
                            labelCtlInfo.ControlType = "RefComboBox";
                            labelCtlInfo.FieldName = "Parent";
                            labelCtlInfo.RefDTOName = dto.Name;
                            labelCtlInfo.RefDataSource = "Ref" + dto.Name;
                            labelCtlInfo.SysPropValue = "AllowNone=False;AddReadOnly=False;EditReadOnly=False;Visible=True;;AllowRecordValue=True";
                            labelCtlInfo.Visible = true;
                        }
                        else if (string.Compare(property.Type, FieldType.DTO.ToString(), true) == 0 && string.Compare(property.Name, "ClassArchClass", true) == 0)
                        {
                            // ClassArchClass refers to the class DTO named by the
                            // leftclassarchdtoname dynamic field. If that value is null or empty,
                            // it falls back to leftclassentitycode.
                            labelCtlInfo.ControlType = "RefComboBox";

                            string dataTypeName = dto.GetDynamicFieldValue("leftclassarchdtoname") as string;
                            if (string.IsNullOrEmpty(dataTypeName))
                            {
                                dataTypeName = dto.GetDynamicFieldValue("leftclassentitycode") as string;
                            }

                            labelCtlInfo.FieldName = "ClassArchClass";
                            labelCtlInfo.RefDTOName = dataTypeName;
                            labelCtlInfo.RefDataSource = "Ref" + dataTypeName;
                            labelCtlInfo.SysPropValue = "AllowNone=False;AddReadOnly=False;EditReadOnly=False;Visible=True;;AllowRecordValue=True";
                            labelCtlInfo.Visible = true;
                        }

                        // InID is hidden even if a rule above made it visible.
                        if (string.Compare(property.Name, "InID", true) == 0)
                        {
                            labelCtlInfo.Visible = false;
                        }

                        if (property.Type == "Enum")
                        {
                            // Enum properties read their enum name from the enumdto field, which
                            // must hold an Eap_EnumDTO. The cast throws on any other type, and a
                            // null value throws on Name.
                            labelCtlInfo.EnumName = ((Eap_EnumDTO)property.GetFieldValue("enumdto")).Name;
                        }

                        // Int fields get precision 0; other types keep whatever precision the new
                        // control has.
                        if (property.Type == "Int")
                        {
                            labelCtlInfo.Precision = 0;
                        }

                        // Controls are 220 wide in four columns. Trace: at left 0, 220 and 440 the
                        // next control moves right by 220. At 660, left/220 is 3 with no
                        // remainder, so the next control wraps to left 0 and top grows by 25.
                        // TabIndex and CtlIndex reuse left, so their values repeat on every row.
                        labelCtlInfo.Top = top;
                        labelCtlInfo.Left = left;
                        labelCtlInfo.Width = 220;
                        labelCtlInfo.Height = 20;
                        labelCtlInfo.TabIndex = left;
                        labelCtlInfo.CtlIndex = left;
                        labelCtlInfo.AllowZero = true;
                        labelCtlInfo.AllowNone = !property.NotNull;
                        labelCtlInfo.Format = string.Empty;
                        labelCtlInfo.Expression = string.Empty;
                        labelCtlInfo.ShowSysField = true;
                        // This step runs regardless of Visible, so hidden controls still take a
                        // position.
                        top = (left / 220 == 3 && left % 220 == 0 ? top + 25 : top);
                        left = (left / 220 == 3 && left % 220 == 0 ? 0 : left + 220);

                        // TabID is cleared so the head-tab fallback below can tell whether foot
                        // placement claimed the control.
                        labelCtlInfo.TabID = null;
                        // Under menutype 2, a name found in FootTabColumn, compared ignoring case,
                        // goes to TabFoot1. The break stops the scan at the first match.
                        if (menuType == "2" && ftcArray != null)
                        {
                            foreach (string ftc in ftcArray)
                            {
                                if (string.Compare(ftc, property.Name, true) == 0)
                                {
                                    // PrintCount is shown only when the IsPrint dynamic field is
                                    // true; a missing value hides it.
                                    if (string.Compare(property.Name, "PrintCount", true) == 0)
                                    {
                                        object isPrint = dto.GetDynamicFieldValue("IsPrint");
                                        if (isPrint == null || (bool)isPrint == false)
                                        {
                                            labelCtlInfo.Visible = false;
                                        }
                                    }
                                    // idmarketingOrgan and Reviser are placed on the foot tab but
                                    // hidden.
                                    if (ftcvArray != null)
                                    {
                                        foreach (string ftcv in ftcvArray)
                                        {
                                            if (string.Compare(ftcv, property.Name, true) == 0)
                                            {
                                                labelCtlInfo.Visible = false;
                                                break;
                                            }
                                        }
                                    }
                                    // Maker, PrintCount, Auditor and AuditedDate become read-only
                                    // in add and edit mode while visible. A PrintCount hidden just
                                    // above stays editable, because this check requires Visible.
                                    if (ftcfvArray != null)
                                    {
                                        foreach (string ftcfv in ftcfvArray)
                                        {
                                            if (string.Compare(ftcfv, property.Name, true) == 0)
                                            {
                                                if (labelCtlInfo.Visible == true)
                                                {
                                                    labelCtlInfo.AddReadOnly = true;
                                                    labelCtlInfo.EditReadOnly = true;
                                                }
                                            }
                                        }
                                    }
                                    labelCtlInfo.TabPageName = "TabFoot1";
                                    labelCtlInfo.TabID = tabInfo2.ID;
                                    break;
                                }
                            }
                        }
                        // Controls not claimed by the foot tab land on TabHead1. Under menutype 2,
                        // a field named code gets a fixed Chinese title instead of its property
                        // title.
                        if (labelCtlInfo.TabID == null)
                        {
                            if (string.Compare(labelCtlInfo.Name, "code", true) == 0 && menuType == "2")
                            {
                                labelCtlInfo.Title = "单据编号";
                            }
                            labelCtlInfo.TabPageName = "TabHead1";
                            labelCtlInfo.TabID = tabInfo1.ID;
                        }
                        vchInfo.LabelControls.Add(labelCtlInfo);
                    }
                }
                #endregion
            }
            // The voucher is marked New before NewVoucherInfo. SaveVoucherInfo runs only when that
            // call returns true, but the built VoucherInfo is returned in both cases, so the
            // return value does not show whether it was saved.
            vchInfo.Status = DTOStatus.New;
            bool isOk = voucherService.NewVoucherInfo(vchInfo);
            if (isOk)
            {
                voucherService.SaveVoucherInfo(vchInfo);
            }

            return vchInfo;
        }
        
        /// <summary>
        /// Chooses VoucherStyle from menutype and a design flag unboxed as bool. Menutype 1 gives
        /// 2, or 6 when IsArchiveDesign is true; menutype 2 gives 1, or 5 when IsVoucherDesign is
        /// true. Any other menutype leaves the current value untouched, and a flag of another type
        /// makes the cast throw.
        /// </summary>
        private void SetVoucherStyleProperty(VoucherInfo v, DTOObjDTO dto)
        {
            string menuType = dto.GetDynamicFieldValue("menutype").ToString();
            if (menuType == "1")
            {
                v.VoucherStyle = 2;
                if (dto.GetDynamicFieldValue("IsArchiveDesign") != null && (bool)dto.GetDynamicFieldValue("IsArchiveDesign")) v.VoucherStyle = 6;
            }
            else if (menuType == "2")
            {
                v.VoucherStyle = 1;
                if (dto.GetDynamicFieldValue("IsVoucherDesign") != null && (bool)dto.GetDynamicFieldValue("IsVoucherDesign")) v.VoucherStyle = 5;
            }
        }

        /// <summary>
        /// IsAllowUDI is true only when the IsDefine dynamic field is present and true; a missing
        /// field gives false.
        /// </summary>
        private void SetIsAllowUDIProperty(VoucherInfo v, DTOObjDTO dto)
        {
            if (dto.GetDynamicFieldValue("IsDefine") != null && (bool)dto.GetDynamicFieldValue("IsDefine")) v.IsAllowUDI = true;
            else v.IsAllowUDI = false;
        }

        /// <summary>
        /// Same rules as the DTO overload, but the menu type comes from pc.MenuType.Code and the
        /// flags from pc.DynamicPropertys. The copy paths use this overload.
        /// </summary>
        private void SetVoucherStyleProperty(VoucherInfo v, ParamContext pc)
        {
            string menuType = pc.MenuType.Code;
            if (menuType == "1")
            {
                v.VoucherStyle = 2;
                if (pc.DynamicPropertys["IsArchiveDesign"] != null && (bool)pc.DynamicPropertys["IsArchiveDesign"]) v.VoucherStyle = 6;
            }
            else if (menuType == "2")
            {
                v.VoucherStyle = 1;
                if (pc.DynamicPropertys["IsVoucherDesign"] != null && (bool)pc.DynamicPropertys["IsVoucherDesign"]) v.VoucherStyle = 5;
            }
        }

        /// <summary>
        /// Same rule as the DTO overload, reading IsDefine from pc.DynamicPropertys.
        /// </summary>
        private void SetIsAllowUDIProperty(VoucherInfo v, ParamContext pc)
        {
            if (pc.DynamicPropertys["IsDefine"] != null && (bool)pc.DynamicPropertys["IsDefine"]) v.IsAllowUDI = true;
            else v.IsAllowUDI = false;
        }

        /// <summary>
        /// Dispatches on the menutype dynamic field of the target DTO: 1 goes to CopyArch and 2 to
        /// CopyVoucher. Any other value, including a value that is not a string, returns null
        /// without copying.
        /// </summary>
        public VoucherInfo Copy(ParamContext pc)
        {
            string menuType = pc.Dtoobjdto.GetDynamicFieldValue("menutype") as string;
            if (menuType == "1")
            {
                return CopyArch(pc);
            }
            else if (menuType == "2")
            {
                return CopyVoucher(pc);
            }
            return null;
        }

        /// <summary>
        /// Copies the source layout onto the new menu and DTO. The clone takes the menu's name and
        /// code, a new ID and New status, and every tab, control, table and column gets a fresh ID
        /// and the new VoucherID. A null source voucher returns null.
        /// </summary>
        private VoucherInfo CopyArch(ParamContext pc)
        {
            VoucherInfo returnVoucherInfo = null;
            if (pc.SourceVoucherInfo != null)
            {
                VoucherInfo v = pc.SourceVoucherInfo.Clone() as VoucherInfo;

                v.Title = pc.Menudto.Name;
                v.ID = ObjectID.NewObjectID();
                v.Status = DTOStatus.New;
                v.Name = pc.Menudto.Code;
                // DtoName becomes empty when there is no target DTO.
                v.DtoName = pc.Dtoobjdto == null ? string.Empty : pc.Dtoobjdto.Name;

                //单据页签
                if (v.Tabs != null && v.Tabs.Count > 0)
                {
                    foreach (TabInfo tab in v.Tabs)
                    {
                        tab.VoucherID = v.ID;
                        tab.ID = ObjectID.NewObjectID();
                    }
                }

                //单据字段
                if (v.LabelControls != null && v.LabelControls.Count > 0)
                {
                    foreach (LabelControlInfo item in v.LabelControls)
                    {
                        item.VoucherID = v.ID;
                        item.ID = ObjectID.NewObjectID();
                        item.Status = DTOStatus.New;
                        // Parent controls first point at the new DtoName. When the field type is
                        // DTO, the branch below then sets RefDTOName to the target DTO's name.
                        if (string.Compare(item.Name, "Parent", true) == 0)
                        {
                            item.RefDTOName = v.DtoName;
                        }
                        // The tree-parent control, named Parent or named by
                        // CopyOriginalTreeParentField, is rebound to the new DTO under the fixed
                        // field name Parent.
                        if (string.Compare(item.FieldType, "DTO", true) == 0
                            && (string.Compare(item.Name, "Parent", true) == 0
                                || string.Compare(item.Name, pc.CopyOriginalTreeParentField, true) == 0))
                        {
                            item.ControlType = "RefComboBox";
                            item.FieldName = "Parent";
                            item.RefDTOName = pc.Dtoobjdto.Name;
                            item.RefDataSource = "Ref" + pc.Dtoobjdto.Name;
                            item.SysPropValue = "AllowNone=False;AddReadOnly=False;EditReadOnly=False;Visible=True;;AllowRecordValue=True";
                            item.Visible = true;
                        }
                        else if (string.Compare(item.FieldType, "DTO", true) == 0
                            && (string.Compare(item.Name, "ClassArchClass", true) == 0
                                || string.Compare("Id" + item.Name, pc.CopyOriginalListRelaField, true) == 0))
                        {
                            // The class-reference control is ClassArchClass, or the control whose
                            // name prefixed with Id equals CopyOriginalListRelaField; for example,
                            // a control named Class matches IdClass. Only ClassArchClass has its
                            // FieldName reset.
                            item.ControlType = "RefComboBox";

                            string leftClassArchDTOName = string.Empty;
                            // Class DTO name: when LeftClassArchWithBtn is 1, it is the DTO name
                            // plus Class, so Customer gives CustomerClass and RefCustomerClass.
                            // Otherwise it is LeftClassArchDtoName, or LeftClassEntityCode when
                            // that is empty.
                            if (pc.LeftClassArchWithBtn == "1")
                            {
                                leftClassArchDTOName = pc.Dtoobjdto.Name + "Class";
                            }
                            else
                            {
                                leftClassArchDTOName = string.IsNullOrEmpty(pc.LeftClassArchDtoName)
                                                           ? pc.LeftClassEntityCode
                                                           : pc.LeftClassArchDtoName;
                            }
                            if (string.Compare(item.Name, "ClassArchClass", true) == 0)
                            {
                                item.FieldName = "ClassArchClass";
                            }
                            item.RefDTOName = leftClassArchDTOName;
                            item.RefDataSource = "Ref" + leftClassArchDTOName;
                            item.SysPropValue = "AllowNone=False;AddReadOnly=False;EditReadOnly=False;Visible=True;;AllowRecordValue=True";
                            item.Visible = true;
                        }

                        if (string.Compare(item.Name, "InID", true) == 0)
                        {
                            item.Visible = false;
                        }
                    }
                }

                //单据表格
                if (v.Tables != null && v.Tables.Count > 0)
                {
                    foreach (TableInfo table in v.Tables)
                    {
                        // One new ID is generated per table so that each of its columns can point
                        // at it through TableID.
                        table.VoucherID = v.ID;
                        Guid tableId = ObjectID.NewObjectID();
                        table.ID = tableId;
                        foreach (TableColumnInfo column in table.Columns)
                        {
                            column.VoucherID = v.ID;
                            column.TableID = tableId;
                            column.ID = ObjectID.NewObjectID();
                        }
                    }
                }
                // Style and IDs are settled before NewVoucherInfo. Saving follows only when that
                // call succeeds, and the clone is returned either way.
                SetVoucherStyleProperty(v, pc);
                SetIsAllowUDIProperty(v, pc);
                Ufida.T.EAP.Interface.IVoucherService iv = ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IVoucherService)) as Ufida.T.EAP.Interface.IVoucherService;
                bool isOk = iv.NewVoucherInfo(v);
                if (isOk)
                {
                    iv.SaveVoucherInfo(v);
                }
                returnVoucherInfo = v;
            }
            return returnVoucherInfo;
        }

        /// <summary>
        /// Copies a voucher layout whose DTO and child DTOs were copied as well. Beyond re-keying
        /// IDs as CopyArch does, it renames grids and their links to the copied DTOs. It uses the
        /// NewDtoId_NewDto_DIC and OldPropId_NewPropId_DIC maps from pc.DynamicPropertys plus the
        /// oldvoucherdto dynamic field. Every column and control is forced visible except InID.
        /// </summary>
        private VoucherInfo CopyVoucher(ParamContext pc)
        {
            VoucherInfo returnVoucherInfo = null;
            if (pc.SourceVoucherInfo != null)
            {
                VoucherInfo v = pc.SourceVoucherInfo.Clone() as VoucherInfo;

                v.Title = pc.Menudto.Name;
                v.ID = ObjectID.NewObjectID();
                v.Status = DTOStatus.New;
                v.Name = pc.Menudto.Code;
                v.DtoName = pc.Dtoobjdto == null ? string.Empty : pc.Dtoobjdto.Name;

                //单据页签
                if (v.Tabs != null && v.Tabs.Count > 0)
                {
                    foreach (TabInfo tab in v.Tabs)
                    {
                        tab.VoucherID = v.ID;
                        tab.ID = ObjectID.NewObjectID();
                    }
                }

                //表格原属性属性映射
                Dictionary<string, DTOPropertyDTO> originalTablePropDTOInfo = new Dictionary<string, DTOPropertyDTO>();
                // originalTablePropDTOInfo maps a collection property name from the old DTOs to
                // the property found through OldPropId_NewPropId_DIC. That property's Name,
                // IdToDTO, IdDTO and ToProperty are what the tables take on below. The map is
                // declared outside this block because label controls also read it for
                // DropDownPanelID.
                if (v.Tables != null && v.Tables.Count > 0)
                {
                    Dictionary<string, DTOObjDTO> newDtoIdNewInfoDIC = pc.DynamicPropertys["NewDtoId_NewDto_DIC"] as Dictionary<string, DTOObjDTO>;

                    Dictionary<string, string> oldPropIdNewPropIdDIC = pc.DynamicPropertys["OldPropId_NewPropId_DIC"] as Dictionary<string, string>;

                    DTOObjDTO oldVoucherDto = pc.Dtoobjdto.GetDynamicFieldValue("oldvoucherdto") as DTOObjDTO;


                    // Only the keys of tableObjProperty are read; they mark which collection names
                    // were found. tableObjID_objName maps a target DTO ID to the name of the new
                    // DTO's collection property pointing at it, for use by popup child tables.
                    Dictionary<string, string> tableObjProperty = new Dictionary<string, string>();
                    Dictionary<string, string> tableObjID_objName = new Dictionary<string, string>();

                    foreach (DTOPropertyDTO property in pc.Dtoobjdto.DTOPropertyDTOs)
                    {
                        if (property.Type == "DTOCollection" && property.IdToDTO != null)
                        {
                            tableObjID_objName.Add(property.IdToDTO.ToString(), property.Name);
                        }
                    }

                    StringBuilder whereClause = new StringBuilder();
                    // Each collection property ID here must be a key in OldPropId_NewPropId_DIC,
                    // since the indexer throws KeyNotFoundException otherwise. Its name must also
                    // be unique across all DTOs scanned, because Dictionary.Add throws
                    // ArgumentException on a duplicate key.
                    foreach (DTOPropertyDTO property in oldVoucherDto.DTOPropertyDTOs)
                    {
                        if (property.Type == "DTOCollection")
                        {
                            tableObjProperty.Add(property.Name, oldVoucherDto.ID.ToString());
                            string oldPropID = oldPropIdNewPropIdDIC[property.ID.ToString()];
                            DTOPropertyDTO oldPropInfo = dtoPropService.FindById(oldPropID);
                            originalTablePropDTOInfo.Add(property.Name, oldPropInfo);

                            // Child DTO IDs are gathered into one IN list, for example Id in
                            // ('a1','b2'), so a single FindList call loads them all.
                            if (whereClause.Length == 0)
                            {
                                whereClause.Append("Id in ('" + property.IdToDTO.ToString() + "'");
                            }
                            else
                            {
                                whereClause.Append(",'" + property.IdToDTO.ToString() + "'");
                            }
                        }
                    }

                    if (whereClause.Length > 0)
                    {
                        whereClause.Append(")");
                    }

                    // The loaded child DTOs' own collection properties are mapped the same way,
                    // which covers grids nested one level below the voucher DTO.
                    IList list = dtoObjService.FindList("", whereClause.ToString());
                    foreach (DTOObjDTO t in list)
                    {
                        foreach (DTOPropertyDTO property in t.DTOPropertyDTOs)
                        {
                            if (property.Type == "DTOCollection")
                            {
                                tableObjProperty.Add(property.Name, t.ID.ToString());
                                string oldPropID = oldPropIdNewPropIdDIC[property.ID.ToString()];
                                DTOPropertyDTO oldPropInfo = dtoPropService.FindById(oldPropID);
                                originalTablePropDTOInfo.Add(property.Name, oldPropInfo);
                            }
                        }
                    }

                    // Each table gets a fresh ID. A table named after a mapped collection takes
                    // the new DTO name and the mapped property name, and its link fields are
                    // updated to match.
                    foreach (TableInfo table in v.Tables)
                    {
                        table.VoucherID = v.ID;
                        Guid tableId = ObjectID.NewObjectID();
                        table.ID = tableId;

                        if (tableObjProperty.ContainsKey(table.Name))
                        {
                            DTOPropertyDTO oldPropInfo = originalTablePropDTOInfo[table.Name];
                            // The mapped property's IdToDTO must be a key in NewDtoId_NewDto_DIC,
                            // or the indexer throws.
                            table.DtoName = newDtoIdNewInfoDIC[oldPropInfo.IdToDTO.ToString()].Name;

                            // ParentFieldName is renamed only when it still equals the old table
                            // name; otherwise it is left unchanged.
                            if (string.Compare(table.ParentFieldName, table.Name, true) == 0)
                            {
                                table.ParentFieldName = oldPropInfo.Name;
                            }

                            table.Name = oldPropInfo.Name;

                            // Popup child tables re-point ParentTable to the new collection
                            // property aimed at the mapped property's owning DTO. Other tables
                            // that have a ChildFieldName take the mapped property's ToProperty.
                            if (String.Compare(table.TableType, "PopupChildTable", true) == 0)
                            {
                                if (!string.IsNullOrEmpty(table.ParentTable) && oldPropInfo.IdDTO != null)
                                {
                                    table.ParentTable = tableObjID_objName[oldPropInfo.IdDTO.ToString()];
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(table.ChildFieldName))
                                {
                                    table.ChildFieldName = oldPropInfo.ToProperty;
                                }
                            }
                        }
                        else
                        {
                            // Summary grids are matched through their detail name: Details_Sum
                            // loses its last four characters to give Details. If that name is
                            // mapped, the grid takes the new DTO name and the mapped name plus
                            // _Sum. String.Replace swaps every occurrence of the old name inside
                            // DynPropertyString.
                            if (table.Name.EndsWith("_Sum"))
                            {
                                string originalTableName = table.Name.Substring(0, table.Name.Length - 4);
                                if (tableObjProperty.ContainsKey(originalTableName))
                                {
                                    DTOPropertyDTO oldPropInfo = originalTablePropDTOInfo[originalTableName];
                                    table.DtoName = newDtoIdNewInfoDIC[oldPropInfo.IdToDTO.ToString()].Name;
                                    table.DynPropertyString = table.DynPropertyString.Replace(originalTableName,
                                                                                              oldPropInfo.Name);
                                    table.Name = oldPropInfo.Name + "_Sum";
                                }
                            }
                        }

                        // Columns are re-keyed to the new table. After the user-check and
                        // required-field adjustments, every column is made visible.
                        foreach (TableColumnInfo column in table.Columns)
                        {
                            column.VoucherID = v.ID;
                            column.TableID = tableId;
                            column.ID = ObjectID.NewObjectID();

                            SetPropByUserCheck(column);
                            SetPropByAllowNone(column);
                            column.Visible = true;
                        }
                    }
                }

                //单据字段
                if (v.LabelControls != null && v.LabelControls.Count > 0)
                {
                    foreach (LabelControlInfo item in v.LabelControls)
                    {
                        item.VoucherID = v.ID;
                        item.ID = ObjectID.NewObjectID();
                        item.Status = DTOStatus.New;
                        if (string.Compare(item.Name, "Parent", true) == 0)
                        {
                            item.RefDTOName = v.DtoName;
                        }
                        // A control whose DropDownPanelID names a mapped collection follows that
                        // grid's rename, so the panel still points at an existing grid name.
                        if (!string.IsNullOrEmpty(item.DropDownPanelID) && originalTablePropDTOInfo.ContainsKey(item.DropDownPanelID))
                        {
                            DTOPropertyDTO oldPropInfo = originalTablePropDTOInfo[item.DropDownPanelID];
                            if (oldPropInfo != null)
                            {
                                item.DropDownPanelID = oldPropInfo.Name;
                            }
                        }
                        // Same adjustments as for columns, then the control is shown. The Parent,
                        // class-reference and InID rules below may still change Visible.
                        SetPropByUserCheck(item);
                        SetPropByAllowNone(item);
                        item.Visible = true;

                        // Tree-parent and class-reference handling is identical to CopyArch.
                        if (string.Compare(item.FieldType, "DTO", true) == 0
                            && (string.Compare(item.Name, "Parent", true) == 0
                                || string.Compare(item.Name, pc.CopyOriginalTreeParentField, true) == 0))
                        {
                            item.ControlType = "RefComboBox";
                            item.FieldName = "Parent";
                            item.RefDTOName = pc.Dtoobjdto.Name;
                            item.RefDataSource = "Ref" + pc.Dtoobjdto.Name;
                            item.SysPropValue = "AllowNone=False;AddReadOnly=False;EditReadOnly=False;Visible=True;;AllowRecordValue=True";
                            item.Visible = true;
                        }
                        else if (string.Compare(item.FieldType, "DTO", true) == 0
                            && (string.Compare(item.Name, "ClassArchClass", true) == 0
                                || string.Compare("Id" + item.Name, pc.CopyOriginalListRelaField, true) == 0))
                        {
                            item.ControlType = "RefComboBox";

                            string leftClassArchDTOName = string.Empty;
                            if (pc.LeftClassArchWithBtn == "1")
                            {
                                leftClassArchDTOName = pc.Dtoobjdto.Name + "Class";
                            }
                            else
                            {
                                leftClassArchDTOName = string.IsNullOrEmpty(pc.LeftClassArchDtoName)
                                                           ? pc.LeftClassEntityCode
                                                           : pc.LeftClassArchDtoName;
                            }
                            if (string.Compare(item.Name, "ClassArchClass", true) == 0)
                            {
                                item.FieldName = "ClassArchClass";
                            }
                            item.RefDTOName = leftClassArchDTOName;
                            item.RefDataSource = "Ref" + leftClassArchDTOName;
                            item.SysPropValue = "AllowNone=False;AddReadOnly=False;EditReadOnly=False;Visible=True;;AllowRecordValue=True";
                            item.Visible = true;
                        }

                        if (string.Compare(item.Name, "InID", true) == 0)
                        {
                            item.Visible = false;
                        }
                    }
                }

                // Same ending as CopyArch: style and IsAllowUDI from pc, then NewVoucherInfo, with
                // saving only when it succeeds.
                SetVoucherStyleProperty(v, pc);
                SetIsAllowUDIProperty(v, pc);
                Ufida.T.EAP.Interface.IVoucherService iv = ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IVoucherService)) as Ufida.T.EAP.Interface.IVoucherService;
                bool isOk = iv.NewVoucherInfo(v);
                if (isOk)
                {
                    iv.SaveVoucherInfo(v);
                }

                returnVoucherInfo = v;
            }
            return returnVoucherInfo;
        }

        /// <summary>
        /// A column that has a UserCheck loses it and gets ShowSysField true. Columns without a
        /// UserCheck are left alone.
        /// </summary>
        private void SetPropByUserCheck(TableColumnInfo item)
        {
            if (!string.IsNullOrEmpty(item.UserCheck))
            {
                item.ShowSysField = true;
                item.UserCheck = string.Empty;
            }
        }

        /// <summary>
        /// A column that does not allow null is made editable and visible, so the required value
        /// can still be entered in the copy.
        /// </summary>
        private void SetPropByAllowNone(TableColumnInfo item)
        {
            if (!item.AllowNull)
            {
                item.ReadOnly = false;
                item.Visible = true;
            }
        }

        /// <summary>
        /// Label-control counterpart of the column overload: a non-empty UserCheck is cleared and
        /// ShowSysField is set to true.
        /// </summary>
        private void SetPropByUserCheck(LabelControlInfo item)
        {
            if (!string.IsNullOrEmpty(item.UserCheck))
            {
                item.ShowSysField = true;
                item.UserCheck = string.Empty;
            }
        }

        /// <summary>
        /// Required controls, those with AllowNone false, become editable in both add and edit
        /// mode, and visible.
        /// </summary>
        private void SetPropByAllowNone(LabelControlInfo item)
        {
            if (!item.AllowNone)
            {
                item.AddReadOnly = false;
                item.EditReadOnly = false;
                item.Visible = true;
            }
        }
        #endregion

        

        /// <summary>
        /// Reads the name column of the first eap_voucher row with the given ID, doubling single
        /// quotes in the ID; a null ID is formatted as an empty literal. Returns an empty string
        /// when no row matches or no table comes back.
        /// </summary>
        private string GetVoucherNameById(string voucherId)
        {
            string voucherName = string.Empty;
            DBSession dbSession = DBSessionFactory.getDBSession();
            string sql = string.Format("select name from eap_voucher where id = '{0}'", voucherId == null ? null : voucherId.Replace("'", "''"));
            DataTable dataTable = dbSession.findDataTable(sql);
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                voucherName = dataTable.Rows[0][0].ToString();
            }
            return voucherName;
        }

        /// <summary>
        /// 取得[数据类型]长度引用表中原使用逻辑
        /// </summary>
        private int GetMaxLengthByType(string fieldType)
        {
            // Fixed default lengths per field type name. The switch is case-sensitive, so an
            // unknown or differently cased name such as string falls to 20. Used for every grid
            // column and for label controls whose FieldLength is -1.
            switch (fieldType)
            {
                case "Bool":
                    return 1;
                case "Byte":
                    return 1;
                case "Bytes":
                    return 1;
                case "DTO":
                    return 50;
                case "DTOCollection":
                    return 100;
                case "Date":
                    return 24;
                case "DateTime":
                    return 48;
                case "Decimal":
                    return 32;
                case "Double":
                    return 16;
                case "Enum":
                    return 200;
                case "ID":
                    return 50;
                case "Int":
                    return 12;
                case "Long":
                    return 24;
                case "String":
                    return 80;
                case "TimeStamp":
                    return 50;
                default:
                    return 20;
            }
        }

        /// <summary>
        /// 根据[数据类型 ]返回[界面展示控件类型]
        /// </summary>
        private string CovertTypeToControl(string fieldType)
        {
            string controlType = string.Empty;
            // Maps a field type name to a control type. Bytes, TimeStamp and unrecognised names
            // return an empty string. Date and DateTime share DateDropDown, while DTO and
            // DTOCollection become reference and grid combo controls.
            switch (fieldType)
            {
                case "Bool":
                    controlType = "CheckBox";
                    break;
                case "Byte":
                    controlType = "TextBox";
                    break;
                case "Bytes":
                    break;
                case "DTO":
                    controlType = "RefTextBox";
                    break;
                case "DTOCollection":
                    controlType = "GridComboBox";
                    break;
                case "Date":
                    controlType = "DateDropDown";
                    break;
                case "DateTime":
                    controlType = "DateDropDown";
                    break;
                case "Decimal":
                    controlType = "TextBox";
                    break;
                case "Double":
                    controlType = "TextBox";
                    break;
                case "Enum":
                    controlType = "ComboBox";
                    break;
                case "ID":
                    controlType = "TextBox";
                    break;
                case "Int":
                    controlType = "TextBox";
                    break;
                case "Long":
                    controlType = "TextBox";
                    break;
                case "String":
                    controlType = "TextBox";
                    break;
                case "TimeStamp":
                    break;
            }
            return controlType;
        }

        /// <summary>
        /// 根据枚举项中的name值，返回枚举项对象
        /// </summary>
        private EnumItem GetEnumItemObjByName(EnumObj enumObj, string enumItemName)
        {
            // Despite the parameter name, matching is on the item Code, using a case-sensitive,
            // culture-aware comparison, and the first match is returned. Returns null when the
            // enum, the name or the item list is null, or when nothing matches.
            if (enumObj != null && enumItemName != null)
            {
                if (enumObj.Items != null && enumObj.Items.Count > 0)
                {
                    foreach (var item in enumObj.Items)
                    {
                        if (string.Compare(item.Code, enumItemName) == 0)
                        {
                            return item;
                        }
                    }
                }
            }
            return null;
        }
    }
}
