// Part of the form-report store stand-in (no platform type): the DTOs of the template and report services as rows of their tables
// (db/schema.sql), a column a field of the DTO's own (its name in lower case); values go as parameters @p0, @p1, ...
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Ufida.T.EAP.Dal;

namespace Ufida.T.EAP.FormReport.Interface
{
    internal static class FormReportStore
    {
        private static PropertyInfo[] Fields(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(p => p.CanWrite).ToArray();
        }

        private static DBSession Session(object[] values)
        {
            DBSession session = DBSessionFactory.getDBSession();
            for (int i = 0; i < values.Length; i++)
                session.addParamenter("@p" + i, values[i] is Enum ? Convert.ToInt32(values[i]) : values[i]);
            return session;
        }

        public static int Exec(string sql, params object[] values)
        {
            return Session(values).executeNonQuery(sql);
        }

        public static List<T> Rows<T>(string sql, params object[] values) where T : new()
        {
            var list = new List<T>();
            foreach (DataRow row in Session(values).findDataTable(sql).Rows)
            {
                T dto = Empty<T>();
                foreach (PropertyInfo field in Fields(typeof(T)))
                    if (row.Table.Columns.Contains(field.Name) && row[field.Name] != DBNull.Value)
                        field.SetValue(dto, field.PropertyType.IsEnum ? Enum.ToObject(field.PropertyType, Convert.ToInt32(row[field.Name]))
                            : Convert.ChangeType(row[field.Name], field.PropertyType));
                list.Add(dto);
            }
            return list;
        }

        /// <summary>The first row, or an empty DTO (texts "") where there is none, as the pages expect of an id the store lacks.</summary>
        public static T First<T>(string sql, params object[] values) where T : new()
        {
            return Rows<T>(sql, values).DefaultIfEmpty(Empty<T>()).First();
        }

        public static T Empty<T>() where T : new()
        {
            T dto = new T();
            foreach (PropertyInfo field in Fields(typeof(T)).Where(f => f.PropertyType == typeof(string)))
                field.SetValue(dto, "");
            return dto;
        }

        public static void Insert(string table, object dto)
        {
            PropertyInfo[] fields = Fields(dto.GetType());
            Exec("insert into " + table + " (" + string.Join(", ", fields.Select(f => f.Name.ToLower())) + ") values ("
                + string.Join(", ", fields.Select((f, i) => "@p" + i)) + ")", fields.Select(f => f.GetValue(dto)).ToArray());
        }

        /// <summary>The ids of a list (';' or ',' between them) in lower case.</summary>
        public static string[] Ids(string ids)
        {
            return (ids ?? "").Split(';', ',').Select(i => i.Trim().ToLower()).Where(i => i.Length > 0).ToArray();
        }
    }
}
