// Part of the data stand-in (no platform type): where the persister stand-in keeps each DTO type, i.e. the platform's
// object-relational metadata for the DTOs the parts save: the table of a type, the key by which a child collection's
// rows point at their parent, the references that forbid a delete, and the columns a type maps to (those of its
// table that have a public scalar property of the same name).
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
            // 098 formulas (periods, ledger keywords, currencies, auxiliary items and the archives they name)
            { "PeriodDTO", "sm_period" }, { "KeyWordDTO", "gl_keyword" }, { "CurrencyDTO", "aa_currency" },
            { "AuxiliaryAccountingDTO", "eap_auxiliaryaccounting" }, { "DepartmentDTO", "aa_department" }, { "PersonDTO", "aa_person" },
        };

        /// <summary>"ParentType.Collection" -> the child's property holding the parent's id.</summary>
        private static readonly Dictionary<string, string> childKeys = new Dictionary<string, string>
        {
        };

        /// <summary>Table -> (table, column) pairs whose rows point at it.</summary>
        private static readonly Dictionary<string, KeyValuePair<string, string>[]> references = new Dictionary<string, KeyValuePair<string, string>[]>
        {
        };

        private static readonly ConcurrentDictionary<Type, KeyValuePair<string, PropertyInfo>[]> columns = new ConcurrentDictionary<Type, KeyValuePair<string, PropertyInfo>[]>();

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

        public static IEnumerable<KeyValuePair<string, string>> ReferencesTo(string table)
        {
            KeyValuePair<string, string>[] list;
            return references.TryGetValue(table, out list) ? list : new KeyValuePair<string, string>[0];
        }

        /// <summary>The DTO type of a collection's items (List&lt;X&gt; or a typed list), or null when it holds no DTOs.</summary>
        public static Type ItemType(Type collection)
        {
            if (!typeof(IList).IsAssignableFrom(collection))
                return null;
            Type item = collection.IsGenericType ? collection.GetGenericArguments()[0]
                : collection.GetProperties().Where(p => p.Name == "Item" && p.GetIndexParameters().Length == 1).Select(p => p.PropertyType).FirstOrDefault();
            return item != null && typeof(DTO).IsAssignableFrom(item) ? item : null;
        }

        public static bool IsScalar(Type type)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(object) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(Guid);
        }

        /// <summary>The table's columns (lower case) that the type has a scalar property for.</summary>
        public static KeyValuePair<string, PropertyInfo>[] Columns(Type type)
        {
            return columns.GetOrAdd(type, t =>
            {
                DataTable table = DBSessionFactory.getDBSession().findDataTable("select * from " + TableOf(t) + " where 1=0");
                var result = new List<KeyValuePair<string, PropertyInfo>>();
                foreach (DataColumn column in table.Columns)
                {
                    PropertyInfo property = t.GetProperty(column.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (property != null && property.CanRead && property.GetIndexParameters().Length == 0 && IsScalar(property.PropertyType))
                        result.Add(new KeyValuePair<string, PropertyInfo>(column.ColumnName.ToLowerInvariant(), property));
                }
                return result.ToArray();
            });
        }
    }
}
