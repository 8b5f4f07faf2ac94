// Part of the data stand-in (no platform type): where the persister stand-in keeps each DTO type, i.e. the platform's
// object-relational metadata for the DTOs the parts save: the table of a type, the key by which a child collection's
// rows point at their parent, the references that forbid a delete, and the columns a type maps to (those of its
// table that have a public scalar property of the same name; an enumeration item is kept by its id, a DTO reference by its id in
// the column "id" + the property's name).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Dal
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    internal static class DTOTables
    {
        private static readonly Dictionary<string, string> tables = new Dictionary<string, string>
        {
            // message templates, the message associations of voucher types, voucher message rules (064, 055)
            { "SMSTemplateDTO", "sm_smstemplate" }, { "MessageAssociateInfoDTO", "sm_messageassociateinfo" },
            { "VoucherMessageRuleDTO", "sm_vouchermessagerule" }, { "VoucherMessageSendTimeDTO", "sm_vouchermessagesendtime" },
            { "MessageReceiversDTO", "sm_messagereceivers" },
            // 098 formulas (periods, ledger keywords, currencies, auxiliary items and the archives they name)
            { "PeriodDTO", "sm_period" }, { "KeyWordDTO", "gl_keyword" }, { "CurrencyDTO", "aa_currency" },
            { "AuxiliaryAccountingDTO", "eap_auxiliaryaccounting" }, { "DepartmentDTO", "aa_department" }, { "PersonDTO", "aa_person" },
            // 053 user card (the marketing organisations a user belongs to)
            { "MarketingOrganDTO", "aa_marketingorgan" },
            // 052 formula guide (the report function catalog)
            { "ReportFormulaDTO", "eap_reportformula" }, { "ReportFormulaTypeDTO", "eap_reportformulatype" }, { "ReportFormulaExtendDTO", "eap_reportformulaextend" },
            // 068/088 the metadata IDE (entities, menus, rights, column sets, lookups, views, toolbars, query schemes, vouchers, reports)
            { "DTOObjDTO", "eap_dto" }, { "DTOPropertyDTO", "eap_dtoproperty" }, { "DTOPackageDTO", "eap_package" },
            { "DTORelationDTO", "eap_dtorelation" }, { "DTOLogDTO", "eap_designdtolog" }, { "MenuInfoDTO", "eap_menu" },
            { "MenuTreeDTO", "eap_menutree" }, { "MenuTreeRelationDTO", "eap_menutreerelation" },
            { "FunctionAuthDTO", "eap_functionauth" }, { "FieldAuthDTO", "eap_fieldauth" },
            { "ColumnSetSolutionDTO", "eap_columnsetsolution" }, { "ColumnSetDTO", "eap_columnset" }, { "RefSetDTO", "eap_refset" },
            { "ViewSetDTO", "eap_viewset" }, { "ViewSetItemDTO", "eap_viewsetitem" }, { "ViewModuleDTO", "eap_viewmodule" },
            { "ViewParameterDTO", "eap_viewparameter" }, { "BusOperationMainDTO", "eap_busoperationmain" },
            { "BusOperationDTO", "eap_busoperation" }, { "SearchInfoAA", "eap_searchinfo_ext" }, { "SearchItemAA", "eap_searchitem_ext" },
            { "SearchItemCtrlInfoAA", "eap_searchitemctrlinfo_ext" }, { "SearchPlanInfoAA", "eap_searchplaninfo_ext" },
            { "SearchPlanItemAA", "eap_searchplanitem_ext" }, { "VoucherInfo", "eap_voucher" }, { "TabInfo", "eap_vouchertab" },
            { "TableInfo", "eap_vouchertable" }, { "TableColumnInfo", "eap_vouchertablecolumn" },
            { "LabelControlInfo", "eap_vouchercontrols" }, { "WebControlInfo", "eap_voucherwebcontrols" },
            { "ReportTemplate", "eap_reporttemplate" }, { "ReportSolution", "eap_reportsolution" }, { "ReportTableCol", "eap_reporttablecol" },
            { "CarriedItemInfo", "eap_reportcarrieditem" }, { "ReportUserCarriedItemDTO", "eap_reportusercarrieditem" },
            { "ReportRelationEntityDTO", "eap_reportrelationentity" }, { "ReportField", "eap_reportfield" },
            { "ReportFilterItemDTO", "eap_reportfilteritem" }, { "ReportMatrixItemDTO", "eap_reportmatrixitem" },
            { "ExportMDSolutionDTO", "eap_exportmdsolution" }, { "ExportMDSolutionItemDTO", "eap_exportmdsolutionitem" },
            { "GroupItemInfo", "eap_searchplanitemgroupinfo_ext" }, { "Eap_EnumDTO", "eap_enum" }, { "SearchPlanInfo", "eap_searchplaninfo_ext" },
            // 082 retail archives (members and their levels, member batches, stores, partners, bank accounts) and 009 barcodes
            { "MemberTypeDTO", "aa_dr_membertype" }, { "MemberDTO", "aa_member" }, { "MemberBatchAddDTO", "aa_dr_memberbatchadd" },
            { "StoreDTO", "aa_dr_store" }, { "PartnerDTO", "aa_partner" }, { "BankAccountDTO", "aa_bankaccount" },
            { "InventoryDTO", "aa_inventory" }, { "InvBarCodeDTO", "aa_invbarcode" },
        };

        /// <summary>"ParentType.Collection" -> the child's property holding the parent's id.</summary>
        private static readonly Dictionary<string, string> childKeys = new Dictionary<string, string>
        {
            // voucher templates: tabs, fields and grids of a voucher, columns of a grid
            { "VoucherInfo.Tabs", "VoucherID" }, { "VoucherInfo.LabelControls", "VoucherID" }, { "VoucherInfo.Tables", "VoucherID" },
            { "TableInfo.Columns", "TableID" },
            { "VoucherMessageRuleDTO.VoucherMessageSendTimeDTOs", "IdSM_VoucherMessageRule" }, { "VoucherMessageRuleDTO.MessageReceiversDTOs", "IdmessageRule" },
            { "DTOObjDTO.DTOPropertyDTOs", "IdDTO" }, { "ColumnSetSolutionDTO.ColumnSetDTOs", "SolutionID" },
            { "BusOperationMainDTO.BusOperationDTOs", "Idbusoperationmain" }, { "ViewSetDTO.ViewSetItemDTOs", "IDViewSet" },
            { "ViewModuleDTO.ViewParameterDTOs", "ParentID" }, { "MenuTreeRelationDTO.FunctionAuthDTOs", "IdEap_MenuTreeRelation" },
            { "MenuTreeRelationDTO.FieldAuthDTOs", "IdEap_MenuTreeRelation" }, { "SearchInfoAA.SearchItemAAs", "SearchId" },
            { "SearchInfoAA.SearchItemCtrlInfoAAs", "IdSearchInfo" }, { "SearchInfoAA.SearchPlanInfoAAs", "SearchId" },
            { "SearchPlanInfoAA.PlanItemAAs", "PlanId" }, { "InventoryDTO.InvBarCodeDTOs", "IdinventoryDTO" }, { "ReportTemplate.BundleFields", "Ideap_reporttemplate" },
            { "ReportSolution.TableCols", "Ideap_reportsolution" }, { "ReportSolution.ReportFilterItemDTOs", "Ideap_reportsolution" },
            { "ReportSolution.CarriedItemInfos", "Ideap_reportsolution" }, { "ExportMDSolutionDTO.Items", "IdExportMDSolutionDTO" }
        };

        /// <summary>Table -> (table, column) pairs whose rows point at it.</summary>
        private static readonly Dictionary<string, KeyValuePair<string, string>[]> references = new Dictionary<string, KeyValuePair<string, string>[]>
        {
            { "eap_package", new[] { new KeyValuePair<string, string>("eap_dto", "idpackage") } }
        };

        /// <summary>The columns a type maps to, with the data type of each (read together, so that a reset never parts them).</summary>
        private class MappedColumns
        {
            public KeyValuePair<string, PropertyInfo>[] Columns;
            public Dictionary<string, Type> Types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        }

        private static readonly ConcurrentDictionary<Type, MappedColumns> columns = new ConcurrentDictionary<Type, MappedColumns>();

        /// <summary>Forgets the column lists read so far (a table may have changed).</summary>
        public static void Reset()
        {
            columns.Clear();
        }

        /// <summary>The table of the DTO type of that name (what the metadata names a DTO by), null if none is known.</summary>
        public static string TableOfName(string dtoName)
        {
            string table;
            return dtoName != null && tables.TryGetValue(dtoName, out table) ? table : null;
        }

        public static string TableOf(Type type)
        {
            string table;
            if (tables.TryGetValue(type.Name, out table))
                return table;
            throw new InvalidOperationException("No table is known for the DTO type " + type.FullName);
        }

        public static string ChildKey(Type parent, string collection)
        {
            string key;
            return childKeys.TryGetValue(parent.Name + "." + collection, out key) ? key : null;
        }

        /// <summary>The property by which a row of the type points at the parent whose collection holds it (the collection's child key,
        /// the parent a type of the same assembly), null when no collection holds the type.</summary>
        public static string ParentKey(Type child)
        {
            foreach (KeyValuePair<string, string> entry in childKeys)
            {
                string[] names = entry.Key.Split('.');
                if (child.Assembly.GetTypes().Where(t => t.Name == names[0]).SelectMany(t => t.GetProperties())
                    .Any(p => p.Name == names[1] && ItemType(p.PropertyType) == child))
                    return entry.Value;
            }
            return null;
        }

        public static IEnumerable<KeyValuePair<string, string>> ReferencesTo(string table)
        {
            KeyValuePair<string, string>[] list;
            return references.TryGetValue(table, out list) ? list : new KeyValuePair<string, string>[0];
        }

        /// <summary>The DTO type of a collection's items (List&lt;X&gt;, IList&lt;X&gt; or a typed list), or null when it holds no DTOs.</summary>
        public static Type ItemType(Type collection)
        {
            Type item = null;
            if (collection.IsGenericType)
            {
                Type definition = collection.GetGenericTypeDefinition();
                if (definition == typeof(List<>) || definition == typeof(IList<>) || definition == typeof(ICollection<>))
                    item = collection.GetGenericArguments()[0];
            }
            else if (typeof(IList).IsAssignableFrom(collection))
            {
                item = collection.GetProperties().Where(p => p.Name == "Item" && p.GetIndexParameters().Length == 1).Select(p => p.PropertyType).FirstOrDefault();
            }
            return item != null && typeof(DTO).IsAssignableFrom(item) ? item : null;
        }

        public static bool IsScalar(Type type)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(object) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(Guid);
        }

        /// <summary>The value as the column takes it: a bool in a number column as 1 / 0, a number in a bool column as true / false.</summary>
        public static object ForColumn(Type type, string column, object value)
        {
            Type columnType;
            if (value == null || value == DBNull.Value || !Mapped(type).Types.TryGetValue(column, out columnType))
                return value;
            if (value is bool && columnType != typeof(bool))
                return (bool)value ? 1 : 0;
            if (columnType == typeof(bool) && !(value is bool) && !(value is string))
                return Convert.ToInt32(value) != 0;
            return value;
        }

        /// <summary>The table's columns (lower case) that the type has a scalar property for.</summary>
        public static KeyValuePair<string, PropertyInfo>[] Columns(Type type)
        {
            return Mapped(type).Columns;
        }

        private static MappedColumns Mapped(Type type)
        {
            return columns.GetOrAdd(type, t =>
            {
                DataTable table = DBSessionFactory.getDBSession().findDataTable("select * from " + TableOf(t) + " where 1=0");
                var result = new List<KeyValuePair<string, PropertyInfo>>();
                var mapped = new MappedColumns();
                foreach (DataColumn column in table.Columns)
                {
                    PropertyInfo property = t.GetProperty(column.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    // a reference to another DTO is kept by its id in the column "id" + the property's name (MemberType -> idmembertype)
                    if (property == null && column.ColumnName.StartsWith("id", StringComparison.OrdinalIgnoreCase))
                    {
                        property = t.GetProperty(column.ColumnName.Substring(2), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                        if (property != null && !typeof(DTO).IsAssignableFrom(property.PropertyType))
                            property = null;
                    }
                    if (property != null && property.CanRead && property.GetIndexParameters().Length == 0
                        && (IsScalar(property.PropertyType) || property.PropertyType == typeof(EnumItem) || typeof(DTO).IsAssignableFrom(property.PropertyType)))
                    {
                        result.Add(new KeyValuePair<string, PropertyInfo>(column.ColumnName.ToLowerInvariant(), property));
                        mapped.Types[column.ColumnName] = column.DataType;
                    }
                }
                mapped.Columns = result.ToArray();
                return mapped;
            });
        }
    }
}
