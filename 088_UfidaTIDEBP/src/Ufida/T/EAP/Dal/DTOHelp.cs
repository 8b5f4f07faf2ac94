/*
 * Turns a property's metadata into SQL column types, NOT NULL and default clauses, and whole ALTER
 * TABLE statements for two dialects chosen by isAccess: Access/Jet types such as TEXT, MEMO and
 * CURRENCY, or SQL Server types such as nvarchar, uniqueidentifier and bigint. The two
 * type-mapping methods build their result from the small NOT NULL and default helpers, and the
 * statement builders wrap those fragments with bracketed table and column names. The add path puts
 * defaults inline for most types. On SQL Server the alter path leaves them out, because ALTER
 * COLUMN there cannot carry a default; getUpdateTableColumnDefaultValueStringBy adds one as a
 * separate ADD DEFAULT ... FOR statement.
 */
using System;
using Ufida.T.EAP.MetaInfo;

namespace Ufida.T.EAP.Dal
{
    /// <summary>
    /// 元数据建表辅助类。
    /// </summary>
    public class DTOHelp
    {
        /// <summary>
        /// Pads with spaces on both sides so it can sit between the type and a default clause; a
        /// nullable column yields a single space.
        /// </summary>
        public static string getTableColumnNotNullString(DTOPropertyDTO dpi)
        {
            if (dpi.NotNull)
            {
                return " NOT NULL ";
            }
            return " ";
        }

        /// <summary>
        /// Only Byte, Int, Long, Bool, Decimal, Double and String get a default, compared
        /// case-insensitively; a blank or whitespace-only default, or any other type, yields a
        /// single space.
        /// </summary>
        public static string getTableColumnDefaultValueString(DTOPropertyDTO dpi)
        {
            if (dpi.DefaultValue != null && dpi.DefaultValue.Trim().Length > 0)
            {
                if (dpi.Type.ToLower() == "Byte".ToLower() || dpi.Type.ToLower() == "Int".ToLower() ||
                    dpi.Type.ToLower() == "Long".ToLower() || dpi.Type.ToLower() == "Bool".ToLower() ||
                    dpi.Type.ToLower() == "Decimal".ToLower() || dpi.Type.ToLower() == "Double".ToLower())
                {
                    // Numeric defaults are inserted verbatim, so Int with "5" gives " default 5".
                    return " default " + dpi.DefaultValue;
                }
                else if (dpi.Type.ToLower() == "String".ToLower())
                {
                    // String defaults are wrapped in single quotes as given: "abc" gives " default
                    // 'abc'".
                    return " default '" + dpi.DefaultValue + "'";
                }
            }
            return " ";
        }

        /// <summary>
        /// Same type rules as getTableColumnDefaultValueString, but for SQL Server the value is
        /// parenthesised, matching the ADD DEFAULT (value) FOR form that
        /// getUpdateTableColumnDefaultValueStringBy builds.
        /// </summary>
        public static string getUpdatedTableColumnDefaultValueString(DTOPropertyDTO dpi, bool isAccess)
        {
            if (dpi.DefaultValue != null && dpi.DefaultValue.Trim().Length > 0)
            {
                if (dpi.Type.ToLower() == "Byte".ToLower() || dpi.Type.ToLower() == "Int".ToLower() ||
                    dpi.Type.ToLower() == "Long".ToLower() || dpi.Type.ToLower() == "Bool".ToLower() ||
                    dpi.Type.ToLower() == "Decimal".ToLower() || dpi.Type.ToLower() == "Double".ToLower())
                {
                    // Int with "5" gives " default 5" for Access and " default (5)" otherwise.
                    if (isAccess)
                        return " default " + dpi.DefaultValue;
                    else
                        return " default (" + dpi.DefaultValue + ")";
                }
                else if (dpi.Type.ToLower() == "String".ToLower())
                {
                    if (isAccess)
                        return " default '" + dpi.DefaultValue + "'";
                    else
                        return " default ('" + dpi.DefaultValue + "')";
                }
            }
            return " ";
        }

        /// <summary>
        /// Column type for altering an existing column. Only Long, Decimal and Double on Access
        /// also carry an inline default; SQL Server types never do.
        /// </summary>
        public static string getUpdateTableColumnString(DTOPropertyDTO dpi, bool isAccess)
        {
            if (dpi.Type.ToLower() == "ID".ToLower())
            {
                if (isAccess)
                    return "TEXT(36)" + getTableColumnNotNullString(dpi);
                else
                    return "uniqueidentifier" + getTableColumnNotNullString(dpi);
            }
            else if (dpi.Type.ToLower() == "String".ToLower())
            {
                if (isAccess)
                {
                    // Access TEXT holds under 255 characters, so FieldLength 300 becomes MEMO,
                    // while SQL Server keeps nvarchar up to 3999; 300 gives nvarchar(300), and
                    // 4000 or more gives ntext.
                    if (dpi.FieldLength < 255)
                        return "TEXT(" + dpi.FieldLength + ")" + getTableColumnNotNullString(dpi);
                    else
                        return "MEMO" + getTableColumnNotNullString(dpi);
                }
                else
                {
                    if (dpi.FieldLength < 4000)
                        return "nvarchar(" + dpi.FieldLength + ")" + getTableColumnNotNullString(dpi);
                    else
                        return "ntext" + getTableColumnNotNullString(dpi);
                }
            }
            else if (dpi.Type.ToLower() == "Int".ToLower())
            {
                if (isAccess)
                    return "INTEGER" + getTableColumnNotNullString(dpi);
                else
                    return "int" + getTableColumnNotNullString(dpi);
            }
            else if (dpi.Type.ToLower() == "TimeStamp".ToLower())
            {
                // Access has no row-version type, so a timestamp is kept in a LONG column there.
                if (isAccess)
                    return "LONG" + getTableColumnNotNullString(dpi);
                else
                    return "timestamp" + getTableColumnNotNullString(dpi);
            }
            else if (dpi.Type.ToLower() == "Long".ToLower())
            {
                if (isAccess)
                    return "LONG" + getTableColumnNotNullString(dpi) + getTableColumnDefaultValueString(dpi);
                else
                    return "bigint" + getTableColumnNotNullString(dpi);
            }
            else if (dpi.Type.ToLower() == "Decimal".ToLower())
            {
                if (isAccess)
                    return "CURRENCY" + getTableColumnNotNullString(dpi) + getTableColumnDefaultValueString(dpi);
                else
                    return "decimal(28, 14)" + getTableColumnNotNullString(dpi);
            }
            else if (dpi.Type.ToLower() == "Double".ToLower())
            {
                if (isAccess)
                    return "DOUBLE" + getTableColumnNotNullString(dpi) + getTableColumnDefaultValueString(dpi);
                else
                    return "float" + getTableColumnNotNullString(dpi);
            }
            else if (dpi.Type.ToLower() == "Bool".ToLower())
            {
                if (isAccess)
                    return "BYTE" + getTableColumnNotNullString(dpi);
                else
                    return "tinyint" + getTableColumnNotNullString(dpi);
            }
            else if (dpi.Type.ToLower() == "Byte".ToLower())
            {
                if (isAccess)
                    return "BYTE" + getTableColumnNotNullString(dpi);
                else
                    return "tinyint" + getTableColumnNotNullString(dpi);
            }
            else if (dpi.Type.ToLower() == "Bytes".ToLower())
            {
                if (isAccess)
                    return "LONGBINARY" + getTableColumnNotNullString(dpi);
                else
                    return "image" + getTableColumnNotNullString(dpi);
            }
            else if (dpi.Type.ToLower() == "DateTime".ToLower())
            {
                // In this alter mapping, SQL Server keeps DateTime and Date as datetime, whereas
                // getAddTableColumnString creates them as char(19) and char(10).
                if (isAccess)
                    return "Text(19)" + getTableColumnNotNullString(dpi);
                else
                    return "datetime" + getTableColumnNotNullString(dpi);
            }
            else if (dpi.Type.ToLower() == "Date".ToLower())
            {
                if (isAccess)
                    return "TEXT(10)" + getTableColumnNotNullString(dpi);
                else
                    return "datetime" + getTableColumnNotNullString(dpi);
            }
            else if (dpi.Type.ToLower() == "Enum".ToLower())
            {
                if (isAccess)
                {
                    return "TEXT(36)" + getTableColumnNotNullString(dpi);
                }
                else
                {
                    // A Global define level stores the enum reference as char(36) text; any other
                    // level stores a uniqueidentifier.
                    if (dpi.DefineLevel == System.Convert.ToByte(Domains.DefineLevel.Global))
                        return "char(36)" + getTableColumnNotNullString(dpi);
                    else
                        return "uniqueidentifier" + getTableColumnNotNullString(dpi);
                }
            }
            else
            {
                // Unknown types fall back to a 200-character text column with no NOT NULL clause,
                // whatever NotNull says.
                if (isAccess)
                    return "TEXT(200)";
                else
                    return "nvarchar(200)";
            }
        }

        /// <summary>
        /// Column type for a new column. Unlike the alter mapping, most types also carry their
        /// default inline for both dialects; timestamps, binary data and Access dates and enums
        /// never do.
        /// </summary>
        public static string getAddTableColumnString(DTOPropertyDTO dpi, bool isAccess)
        {
            if (dpi.Type.ToLower() == "ID".ToLower())
            {
                if (isAccess)
                    return "TEXT(36)" + getTableColumnNotNullString(dpi) + getTableColumnDefaultValueString(dpi);
                else
                    return "uniqueidentifier" + getTableColumnNotNullString(dpi) + getTableColumnDefaultValueString(dpi);
            }
            else if (dpi.Type.ToLower() == "String".ToLower())
            {
                if (isAccess)
                {
                    // The same length limits as the alter mapping: under 255 gives Access TEXT(n),
                    // under 4000 gives SQL Server nvarchar(n), and larger lengths give MEMO or
                    // ntext.
                    if (dpi.FieldLength < 255)
                        return "TEXT(" + dpi.FieldLength + ")" + getTableColumnNotNullString(dpi) + getTableColumnDefaultValueString(dpi);
                    else
                        return "MEMO" + getTableColumnNotNullString(dpi) + getTableColumnDefaultValueString(dpi);
                }
                else
                {
                    if (dpi.FieldLength < 4000)
                        return "nvarchar(" + dpi.FieldLength + ")" + getTableColumnNotNullString(dpi) + getTableColumnDefaultValueString(dpi);
                    else
                        return "ntext" + getTableColumnNotNullString(dpi) + getTableColumnDefaultValueString(dpi);
                }
            }
            else if (dpi.Type.ToLower() == "Int".ToLower())
            {
                if (isAccess)
                    return "INTEGER" + getTableColumnNotNullString(dpi) + getTableColumnDefaultValueString(dpi);
                else
                    return "int" + getTableColumnNotNullString(dpi) + getTableColumnDefaultValueString(dpi);
            }
            else if (dpi.Type.ToLower() == "TimeStamp".ToLower())
            {
                // A timestamp column never gets a default.
                if (isAccess)
                    return "LONG" + getTableColumnNotNullString(dpi);
                else
                    return "timestamp" + getTableColumnNotNullString(dpi);
            }
            else if (dpi.Type.ToLower() == "Long".ToLower())
            {
                if (isAccess)
                    return "LONG" + getTableColumnNotNullString(dpi)+getTableColumnDefaultValueString(dpi);
                else
                    return "bigint" + getTableColumnNotNullString(dpi) + getTableColumnDefaultValueString(dpi);
            }
            else if (dpi.Type.ToLower() == "Decimal".ToLower())
            {
                if (isAccess)
                    return "CURRENCY" + getTableColumnNotNullString(dpi) + getTableColumnDefaultValueString(dpi);
                else
                    return "decimal(28, 14)" + getTableColumnNotNullString(dpi) + getTableColumnDefaultValueString(dpi);
            }
            else if (dpi.Type.ToLower() == "Double".ToLower())
            {
                if (isAccess)
                    return "DOUBLE" + getTableColumnNotNullString(dpi) + getTableColumnDefaultValueString(dpi);
                else
                    return "float" + getTableColumnNotNullString(dpi) + getTableColumnDefaultValueString(dpi);
            }
            else if (dpi.Type.ToLower() == "Bool".ToLower())
            {
                if (isAccess)
                    return "BYTE" + getTableColumnNotNullString(dpi) + getTableColumnDefaultValueString(dpi);
                else
                    return "tinyint" + getTableColumnNotNullString(dpi) + getTableColumnDefaultValueString(dpi);
            }
            else if (dpi.Type.ToLower() == "Byte".ToLower())
            {
                if (isAccess)
                    return "BYTE" + getTableColumnNotNullString(dpi) + getTableColumnDefaultValueString(dpi);
                else
                    return "tinyint" + getTableColumnNotNullString(dpi) + getTableColumnDefaultValueString(dpi);
            }
            else if (dpi.Type.ToLower() == "Bytes".ToLower())
            {
                if (isAccess)
                    return "LONGBINARY" + getTableColumnNotNullString(dpi);
                else
                    return "image" + getTableColumnNotNullString(dpi);
            }
            else if (dpi.Type.ToLower() == "DateTime".ToLower())
            {
                // New date columns on SQL Server are fixed-length text, 19 characters for DateTime
                // and 10 for Date, not datetime; only the SQL Server branch appends a default.
                if (isAccess)
                    return "Text(19)" + getTableColumnNotNullString(dpi);
                else
                    return "char(19)" + getTableColumnNotNullString(dpi) + getTableColumnDefaultValueString(dpi);
            }
            else if (dpi.Type.ToLower() == "Date".ToLower())
            {
                if (isAccess)
                    return "TEXT(10)" + getTableColumnNotNullString(dpi);
                else
                    return "char(10)" + getTableColumnNotNullString(dpi) + getTableColumnDefaultValueString(dpi);
            }
            else if (dpi.Type.ToLower() == "Enum".ToLower())
            {
                if (isAccess)
                {
                    return "TEXT(36)" + getTableColumnNotNullString(dpi);
                }
                else
                {
                    if (dpi.DefineLevel == System.Convert.ToByte(Domains.DefineLevel.Global))
                        return "char(36)" + getTableColumnNotNullString(dpi) + getTableColumnDefaultValueString(dpi);
                    else
                        return "uniqueidentifier" + getTableColumnNotNullString(dpi) + getTableColumnDefaultValueString(dpi);
                }
            }
            else
            {
                if (isAccess)
                    return "TEXT(200)";
                else
                    return "nvarchar(200)";
            }
        }

        /// <summary>
        /// Default clause used when altering an Access column. A NOT NULL column with no default
        /// gets 0 for numeric types or '' for String, so existing rows can satisfy the constraint;
        /// other types get nothing.
        /// </summary>
        public static string getDefaultString(DTOPropertyDTO dpi)
        {
            string defaultValue = dpi.DefaultValue;
            if (dpi.NotNull)
            {
                if (defaultValue == null || defaultValue.Trim().Length == 0)
                {
                    if (dpi.Type.ToLower() == "Byte".ToLower() || dpi.Type.ToLower() == "Int".ToLower() ||
                        dpi.Type.ToLower() == "Long".ToLower() || dpi.Type.ToLower() == "Bool".ToLower() ||
                        dpi.Type.ToLower() == "Decimal".ToLower() || dpi.Type.ToLower() == "Double".ToLower())
                    {
                        return " default 0";
                    }
                    else if (dpi.Type.ToLower() == "String".ToLower())
                    {
                        return " default ''";
                    }
                }
                else
                {
                    // Unlike getTableColumnDefaultValueString, a given default is used for any
                    // type: it is quoted only for String and inserted raw otherwise.
                    return dpi.Type.ToLower() == "String".ToLower() ? " default '" + defaultValue + "'" : " default " + defaultValue;
                }
            }
            else
            {
                if (defaultValue == null || defaultValue.Trim().Length == 0)
                {
                    return "";
                }
                else
                {
                    return dpi.Type.ToLower() == "String".ToLower() ? " default '" + defaultValue + "'" : " default " + defaultValue;
                }
            }
            // Reached only by a NOT NULL, defaultless column whose type is neither numeric nor
            // String.
            return "";
        }

        /// <summary>
        /// Access sets the default through ALTER COLUMN. SQL Server adds a default constraint:
        /// table T, field Qty, Int default 5 gives "alter table [T] add  default (5) for Qty with
        /// values", and WITH VALUES also fills existing rows.
        /// </summary>
        public static string getUpdateTableColumnDefaultValueStringBy(DTOObjDTO di, DTOPropertyDTO dpi,bool isAccess)
        {
            string str = "";
            if (isAccess)
            {
                str = "alter table [" + di.TableName + "] alter column [" + dpi.FieldName + "] " + getUpdatedTableColumnDefaultValueString(dpi,isAccess);
                return str;
            }
            else
            {
                str = "alter table [" + di.TableName + "] add " + getUpdatedTableColumnDefaultValueString(dpi, isAccess) +" for " + dpi.FieldName +" with values";
                return str;
            }
        }

        public static string getUpdateTableColumnStringBy(DTOObjDTO di, DTOPropertyDTO dpi, bool isAccess)
        {
            string str = "alter table [" + di.TableName + "] alter column [" + dpi.FieldName + "] " + getUpdateTableColumnString(dpi,isAccess);
            // On Access it appends getDefaultString only when the type fragment has no default
            // yet, which avoids a second default for Long, Decimal and Double. Int, NotNull, no
            // default gives "... alter column [F] INTEGER NOT NULL  default 0".
            if (isAccess && getUpdateTableColumnString(dpi, isAccess).IndexOf(" default ") < 0)
            {
                str += getDefaultString(dpi);
            }
            return str;
        }

        /// <summary>
        /// Builds a bracketed column definition without a table name, as used inside a column list.
        /// </summary>
        public static string getCreateNewTableColumnStringBy(DTOPropertyDTO dpi, bool isAccess)
        {
            string str = "[" + dpi.FieldName + "] " + getAddTableColumnString(dpi, isAccess); ;
            return str;
        }

        public static string getCreateTableColumnStringBy(DTOObjDTO di, DTOPropertyDTO dpi, bool isAccess)
        {
            // Adds the column with the full add mapping, including any inline default.
            string str = "alter table [" + di.TableName + "] add ["+dpi.FieldName+"] "+getAddTableColumnString(dpi, isAccess);
            return str;
        }

        /// <summary>
        /// Drops the named column; no type information is needed.
        /// </summary>
        public static string getDeleteTableColumnStringBy(DTOObjDTO di, DTOPropertyDTO dpi)
        {
            string str = "alter table [" + di.TableName + "] drop column [" + dpi.FieldName + "]";
            return str;
        }
    }
}
