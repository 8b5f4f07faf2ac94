/*
 * Static helpers that turn metadata property descriptions and database column schemas into C#
 * source fragments for code templates. A table column becomes a DTOPropertyDTO. FieldTypeToCS maps
 * a property's type string to a C# type, and getPrivateFieldString and getPublicPropString build
 * on it, with GetDefaultValue adding initializers. getCloneFieldString emits copy statements for a
 * clone method. DbTypeToCS, Field, Property and PropComment serve ColumnSchema-based templates.
 * The naming helpers change the case of the first letter, add prefixes or suffixes and build file
 * names, and most of them return null for a blank name. The DTO-based generators log a warning
 * when an exception occurs and rethrow it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Ufida.T.EAP.Data;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.MetaInfo;
using System.Data.Common;
using CodeTemplates;
using Ufida.T.EAP.Logging;

namespace Ufida.T.IDE.LANVAVIA
{
    /// <summary>
    /// 元数据采集-DTO帮助记录
    /// </summary>
    public class LocalDTOHelper
    {
        /// <summary>
        /// Shared logger that the catch blocks use to record a warning before the exception
        /// propagates.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger("LocalDTOHelper"); 
        /// <summary>
        /// 把数据库表列值转换到元数据项目
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        public static DTOPropertyDTO getDtoPropertiesByTableColumn(DbTableColumnInfo column)
        {
            // Each call creates a new property with a fresh ObjectID. The column name fills Name,
            // Title and FieldName, and the property is marked with the Manual define level, stored
            // as a byte.
            DTOPropertyDTO dpinfo = new DTOPropertyDTO();
            dpinfo.Name = column.Name;
            dpinfo.ID = ObjectID.NewObjectID().ToString();
            dpinfo.Title = column.Name;
            dpinfo.Type = column.Type;
            dpinfo.NotNull = column.NotNull;
            dpinfo.Uniquely = column.Uniquely;
            dpinfo.FieldName = column.Name;
            dpinfo.DefineLevel = Convert.ToByte((int)(DefineLevel.Manual));
            dpinfo.FieldLength = column.Length;
            dpinfo.DefaultValue = column.DefaultValue;
            return dpinfo;
        }
        /// <summary>
        /// 转换到后台服务器使用的类型(后台警告)
        /// </summary>
        /// <param name="dpinfo"></param>
        /// <returns></returns>
        public static string FieldTypeToCS(DTOPropertyDTO dpinfo)
        {
            try
            {
                // For the numeric kinds, Precision selects the nullable form, e.g. Byte with
                // Precision gives "byte?" and without it "byte". ID maps to object and Enum to
                // EnumItem, and any unlisted type string falls back to "string".
                switch (dpinfo.Type)
                {
                    case "String":
                        return "string";
                    case "Bool":
                        return "bool";
                    case "Byte":
                        if (dpinfo.Precision)
                        {
                            return "byte?";
                        }
                        return "byte";
                    case "Bytes":
                        return "byte[]";
                    case "Date":
                        return "DateTime";
                    case "DateTime":
                        return "DateTime";
                    case "Decimal":
                        if (dpinfo.Precision)
                        {
                            return "decimal?";
                        }
                        return "decimal";
                    case "Double":
                        if (dpinfo.Precision)
                        {
                            return "double?";
                        }
                        return "double";
                    case "ID":
                        return "object";
                    case "Int":
                        if (dpinfo.Precision)
                        {
                            return "int?";
                        }
                        return "int";
                    case "Long":
                        if (dpinfo.Precision)
                        {
                            return "long?";
                        }
                        return "long";
                    case "TimeStamp":
                        return "byte[]";
                    case "Enum":
                        return "EnumItem";
                    case "DTO":
                        // DTO and DTOCollection use the referenced DTO's name, e.g. a ToDTO named
                        // Order gives "Order" or "IList<Order>".
                        DTOObjDTO todto = dpinfo.ToDTO;
                       return todto.Name;
                    case "DTOCollection":
                        DTOObjDTO todto2 = dpinfo.ToDTO;
                        return "IList<" + todto2.Name + ">";

                    default:
                        return "string";
                }
            }
            catch (Exception e)
            {
                // The message is logged as a warning and the exception then goes on to the caller.
                log.Warn(e.Message);
                throw e;
            }
        }

        /// <summary>
        /// 根据匹配项获取私有变量属性设置值
        /// </summary>
        /// <returns></returns>
        public static string getPrivateFieldString(DTOPropertyDTO dpinfo)
        {
            // Builds the type plus the lower-camel name, then either a new-list initializer or a
            // default with no trailing semicolon, e.g. Int named Qty with default 1 gives "int
            // qty=1" and a DTOCollection named Lines of Line gives "IList<Line> lines=new
            // List<Line>()".
            try
            {
                //1.根据类型[根据空类型条目，考虑default]
                string privateField = FieldTypeToCS(dpinfo) + " " + LowerNameForFirstCharacter(dpinfo.Name);
                //2.集合类型的设置
                if (dpinfo.Type.Equals("DTOCollection"))
                {
                    DTOObjDTO todto = dpinfo.ToDTO;
                    privateField += "=new List<" + todto.Name + ">()";
                }
                else
                {
                    privateField += GetDefaultValue(dpinfo);
                } 
                return privateField;
            }
            catch (Exception e)
            {
                log.Warn(e.Message);
                throw e;
            }
        }

        /// <summary>
        /// 克隆操作，obj与dto互转
        /// </summary>
        /// <param name="dpinfo"></param>
        /// <returns></returns>
        public static string getCloneFieldString(DTOPropertyDTO dpinfo)
        {
            try
            {
                string cloneContext = "";
                // A DTO property gets a null-checked clone cast to the sub-DTO's class; a
                // collection gets a loop that adds a clone of each item to dto's list. The
                // embedded CRLFs and eight-space indents place the later lines inside a method
                // body, and the first line carries no indent.
                if (dpinfo.Type.Equals("DTO"))
                {
                    DTOObjDTO subCloneDto = dpinfo.ToDTO;
                    cloneContext += "if(this." + LowerNameForFirstCharacter(dpinfo.Name) + " != null)\r\n";
                    cloneContext += "        {\r\n";
                    cloneContext += "            dto." + LowerNameForFirstCharacter(dpinfo.Name) + " = (" + UpperNameForFirstCharacter(subCloneDto.Name) + ")(this." + LowerNameForFirstCharacter(dpinfo.Name) + ".Clone());\r\n";
                    cloneContext += "        }";
                }
                else if (dpinfo.Type.Equals("DTOCollection"))
                {
                    DTOObjDTO subCloneDto = dpinfo.ToDTO;
                    cloneContext += "foreach(" + UpperNameForFirstCharacter(subCloneDto.Name) + " d in this." + LowerNameForFirstCharacter(dpinfo.Name) + ")\r\n";
                    cloneContext += "        {\r\n";
                    cloneContext += "            dto." + LowerNameForFirstCharacter(dpinfo.Name) + ".Add((" + UpperNameForFirstCharacter(subCloneDto.Name) + ")(d.Clone()));\r\n";
                    cloneContext += "        }";
                }
                else
                {
                    // Every other type is copied by plain assignment, e.g. "dto.qty = this.qty;".
                    cloneContext = "dto." + LowerNameForFirstCharacter(dpinfo.Name) + " = this." + LowerNameForFirstCharacter(dpinfo.Name) + ";";
                }
                return cloneContext;
            }
            catch (Exception e)
            {
                log.Warn(e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Returns an initializer that starts with "=", or an empty string. A non-blank
        /// DefaultValue is pasted in as written, except that Decimal appends M unless the value
        /// already ends in m or M, e.g. "1.5" gives "=1.5M". With no default, Precision gives
        /// "=null" and otherwise nothing; types not listed, including String and Bool, never get an
        /// initializer here.
        /// </summary>
        private static string GetDefaultValue(DTOPropertyDTO dpinfo)
        {
            try
            {
                switch (dpinfo.Type)
                {
                    case "Byte":
                        if (dpinfo.DefaultValue != null && dpinfo.DefaultValue.Trim().Length != 0)
                        {
                            return "=" + dpinfo.DefaultValue;
                        }

                        if (dpinfo.Precision)
                        {
                            return "=null";
                        }
                        return "";
                    case "Decimal":
                        if (dpinfo.DefaultValue != null && dpinfo.DefaultValue.Trim().Length != 0)
                        {
                            bool isEnd = dpinfo.DefaultValue.EndsWith("M", StringComparison.CurrentCultureIgnoreCase);
                            return "=" + (isEnd ? dpinfo.DefaultValue : dpinfo.DefaultValue + "M");
                        }
                        else
                        {
                            if (dpinfo.Precision)
                            {
                                return "=null";
                            }
                            return "";
                        }
                    case "Double":
                        if (dpinfo.DefaultValue != null && dpinfo.DefaultValue.Trim().Length != 0)
                        {
                            return "=" + dpinfo.DefaultValue;
                        }
                        if (dpinfo.Precision)
                        {
                            return "=null";
                        }
                        return "";
                    case "Int":
                        if (dpinfo.DefaultValue != null && dpinfo.DefaultValue.Trim().Length != 0)
                        {
                            return "=" + dpinfo.DefaultValue;
                        }
                        if (dpinfo.Precision)
                        {
                            return "=null";
                        }
                        return "";
                    case "Long":
                        if (dpinfo.DefaultValue != null && dpinfo.DefaultValue.Trim().Length != 0)
                        {
                            return "=" + dpinfo.DefaultValue;
                        }
                        if (dpinfo.Precision)
                        {
                            return "=null";
                        }
                        return "";
                    default:
                        return "";
                }
            }
            catch (Exception e)
            {
                log.Warn(e.Message);
                throw e;
            }
        }

        /// <summary>
        /// 根据匹配项获取公开成员名称
        /// </summary>
        /// <returns></returns>
        public static string getPublicPropString(DTOPropertyDTO dpinfo)
        {
            try
            {
                // E.g. Decimal with Precision and the name amount gives "decimal? Amount".
                return FieldTypeToCS(dpinfo) + " " + UpperNameForFirstCharacter(dpinfo.Name); 
            }
            catch (Exception e)
            {
                log.Warn(e.Message);
                throw e;
            }
        }

        /// <summary>
        /// 转换到后台服务器使用的类型
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string DbTypeToCS(DbType type)
        {
            // Several database types collapse into one keyword: the four string kinds to string;
            // Currency, Decimal and VarNumeric to decimal; Date, DateTime, Time and DateTime2 to
            // DateTime; SByte to byte. Values not listed fall to "string".
            switch (type)
            {
                case DbType.AnsiString:
                case DbType.String:
                case DbType.AnsiStringFixedLength:
                case DbType.StringFixedLength:
                    return "string";
                case DbType.Boolean:
                    return "bool";
                case DbType.Byte:
                case DbType.SByte:
                    return "byte";
                case DbType.Binary:
                    return "byte[]";
                case DbType.Currency:
                case DbType.Decimal:
                case DbType.VarNumeric:
                    return "decimal";
                case DbType.Date:
                case DbType.DateTime:
                case DbType.Time:
                    return "DateTime";
                case DbType.Double:
                    return "double";
                case DbType.Guid:
                    return "Guid";
                case DbType.Int16:
                    return "short";
                case DbType.Int32:
                    return "int";
                case DbType.Int64:
                    return "long";
                case DbType.Object:
                    return "object";
                case DbType.Single:
                    return "float";
                case DbType.UInt16:
                    return "ushort";
                case DbType.UInt32:
                    return "uint";
                case DbType.UInt64:
                    return "ulong";
                case DbType.DateTime2:
                    return "DateTime";
                case DbType.DateTimeOffset:
                    return "DateTimeOffset";
                default:
                    return "string";
            }
        }

        /// <summary>
        /// 定义字段语句
        /// </summary>
        /// <param name="col"></param>
        /// <returns></returns>
        public static string Field(ColumnSchema col)
        {
            // E.g. an Int32 column named OrderId gives "private int orderId;".
            return string.Format("private {0} {1};", DbTypeToCS(col.DbType), LowerNameForFirstCharacter(col.Name));
        }

        /// <summary>
        /// 定义属性语句
        /// </summary>
        /// <param name="col"></param>
        /// <returns></returns>
        public static string Property(ColumnSchema col)
        {
            StringBuilder sb = new StringBuilder();
            // The getter and setter use the lower-camel field name that Field declares, with \n
            // and tabs for layout; e.g. OrderId becomes property OrderId backed by orderId.
            sb.AppendFormat("public {0} {1}", DbTypeToCS(col.DbType), UpperNameForFirstCharacter(col.Name))
             .Append("\n\t\t{\n\t\t\tget { return " + LowerNameForFirstCharacter(col.Name) + ";}")
             .Append("\n\t\t\tset { " + LowerNameForFirstCharacter(col.Name) + " = value;} \n\t\t}");
            return sb.ToString();
        }

        /// <summary>
        /// 属性注释
        /// </summary>
        /// <param name="col"></param>
        /// <returns></returns>
        public static string PropComment(ColumnSchema col)
        {
            // A null or whitespace comment is replaced by a default phrase followed by the column
            // name.
            if (col.Comment == null || col.Comment.Trim() == "")
            {
                return string.Format("得到或设置 {0}", col.Name);
            }
            return col.Comment;
        }

        /// <summary>
        /// 驼峰命名规则
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string LowerNameForFirstCharacter(string name)
        {
            if (name == null || name.Trim() == "")
                return null;
            // Only the first character changes case, e.g. "OrderId" gives "orderId"; null or
            // whitespace gives null.
            return name.Substring(0, 1).ToLower() + name.Remove(0, 1);
        }

        /// <summary>
        /// 驼峰命名规则
        /// </summary>
        /// <param name="into"></param>
        /// <returns></returns>
        public static string getDTOName(DTOObjDTO into)
        {
            string name = into.Name;
            if (name == null || name.Trim() == "")
                return null;
            // E.g. a DTO named "order" gives "Order"; a blank name gives null.
            return name.Substring(0, 1).ToUpper() + name.Remove(0, 1);
        }

        public static string getDTONameWithAscs(DTOObjDTO into,bool page)
        {
            string name = into.Name;
            if (name == null || name.Trim() == "")
                return null;
            // E.g. order with page true gives "OrderEdit.aspx.cs", and with page false
            // "OrderEdit.ascx.cs".
            return name.Substring(0, 1).ToUpper() + name.Remove(0, 1) + "Edit."+(page?"aspx":"ascx")+".cs";
        }

        public static string getDTONameWithAspxForList(DTOObjDTO into)
        {
            string name = into.Name;
            if (name == null || name.Trim() == "")
                return null;
            // E.g. order gives "OrderEdit.aspx".
            return name.Substring(0, 1).ToUpper() + name.Remove(0, 1) + "Edit.aspx";
        }

        public static string getDTONameWithList(DTOObjDTO into,bool page)
        {
            string name = into.Name;
            if (name == null || name.Trim() == "")
                return null;
            // E.g. order with page true gives "OrderList.aspx.cs", and with page false
            // "OrderList.ascx.cs".
            return name.Substring(0, 1).ToUpper() + name.Remove(0, 1) + "List."+(page?"aspx":"ascx")+".cs";
        }

        public static string getDtoPropName(DTOPropertyDTO into)
        {
            string name = into.Name;
            return LowerNameForFirstCharacter(name);
        }

        public static string getDtoPropTitle(DTOPropertyDTO into) 
        {
            // Each of the three recognised relation kinds adds its matching "object" label after
            // two spaces; any other kind leaves the title followed by two spaces.
            string relationTypeName = "";
            if (into != null)
            {
                if (into.RelationType == "关联关系")
                {
                    relationTypeName = "关联关系对象";
                }
                else if (into.RelationType == "聚合关系")
                {
                    relationTypeName = "聚合关系对象";
                }
                else if (into.RelationType == "组合关系")
                {
                    relationTypeName = "组合关系对象";
                }
            }
            string title = into.Title + "  "+relationTypeName;
            
            return title;
        }

        public static bool isNotUserDef(DTOPropertyDTO info)
        {
            // A property counts as user-defined when its DefineLevel is neither Predefine nor
            // Default. The six standard names (id, name, code, ts, Updated, UpdatedBy) are always
            // excluded, with case ignored, so an ID property at Manual level still gives false.
            bool isUserDef = false;
            if (info.DefineLevel != Convert.ToByte((int)(DefineLevel.Predefine))
                && info.DefineLevel != Convert.ToByte((int)(DefineLevel.Default)))
            {
                isUserDef = true;
            }
            if (info.Name.Equals("id", StringComparison.CurrentCultureIgnoreCase)
                || info.Name.Equals("name", StringComparison.CurrentCultureIgnoreCase)
                || info.Name.Equals("code", StringComparison.CurrentCultureIgnoreCase)
                || info.Name.Equals("ts", StringComparison.CurrentCultureIgnoreCase)
                || info.Name.Equals("Updated", StringComparison.CurrentCultureIgnoreCase)
                || info.Name.Equals("UpdatedBy", StringComparison.CurrentCultureIgnoreCase))
            {
                isUserDef = false;
            }
            return isUserDef;
        }

        public static bool isNotDefault(DTOPropertyDTO info)
        {
            // True for every name except the same six standard names that isNotUserDef excludes,
            // compared without case.
            if (info.Name.Equals("id", StringComparison.CurrentCultureIgnoreCase)
                || info.Name.Equals("name", StringComparison.CurrentCultureIgnoreCase)
                || info.Name.Equals("code", StringComparison.CurrentCultureIgnoreCase)
                || info.Name.Equals("ts", StringComparison.CurrentCultureIgnoreCase)
                || info.Name.Equals("Updated", StringComparison.CurrentCultureIgnoreCase)
                || info.Name.Equals("UpdatedBy", StringComparison.CurrentCultureIgnoreCase))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 驼峰命名规则
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string UpperNameForFirstCharacter(string name)
        {
            if (name == null || name.Trim() == "")
                return null;
            return name.Substring(0, 1).ToUpper() + name.Remove(0, 1);
        }

        /// <summary>
        /// 表达式name前缀
        /// </summary>
        /// <param name="name"></param>
        /// <param name="prefix"></param>
        /// <returns></returns>
        public static string Prefix(string name, string prefix)
        {
            // A null prefix returns the name unchanged, but an empty prefix still capitalises it,
            // e.g. ("name","") gives "Name" and ("name","get") gives "getName".
            if (prefix != null)
                return prefix + UpperNameForFirstCharacter(name);
            return name;
        }

        /// <summary>
        /// 表达式name后缀
        /// </summary>
        /// <param name="name"></param>
        /// <param name="suffix"></param>
        /// <returns></returns>
        public static string Suffix(string name, string suffix)
        {
            // A blank suffix leaves the name as is; otherwise the suffix is capitalised, e.g.
            // ("code","value") gives "codeValue".
            if (suffix != null && suffix.Trim() != "")
                return name + UpperNameForFirstCharacter(suffix);
            return name;
        }

        /// <summary>
        /// 表达式name前缀与后缀加入
        /// </summary>
        /// <param name="name"></param>
        /// <param name="prefix"></param>
        /// <param name="suffix"></param>
        /// <returns></returns>
        public static string PrefixAndSuffix(string name, string prefix, string suffix)
        {
            // The prefix is applied first, e.g. ("code","set","value") gives "setCodeValue".
            return Suffix(Prefix(name, prefix), suffix);
        }

        public static string GetCheckListValueNullName(DTOPropertyDTO into)          
        {
            string name = "";
            // Only collection properties get a guard line that returns when value is null; every
            // other type gets an empty string.
            if (into.Type == "DTOCollection")
            {
               return "    if (value == null) return;";
            }
            return name;
        }
    }
}
