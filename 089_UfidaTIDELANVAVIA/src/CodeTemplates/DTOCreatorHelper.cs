/*
 * Supplies the string-building helpers that turn column descriptions into C# DTO source, plus
 * small NVelocity engine factories. ColumnSchema carries a column's DbType, name and comment.
 * DbTypeToCS maps the type and the casing helpers reshape the name, then Field, Property and
 * PropComment combine them into member text. The two template readers load dto.vm and
 * dtoPropties.vm from the folder of the assembly that defines the passed object's type, so those
 * files must sit beside that assembly. The factory hands out engines built on NVelocityEngineBase,
 * which fixes the template-cache setting when each engine is constructed.
 */
using System;
using System.Data;
using System.Collections;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using NVelocity.Context;
using NVelocity;
using NVelocity.App ;
using NVelocity.App.Events ;
using NVelocity.Runtime.Resource.Loader;
using NVelocity.Runtime;
using System.Reflection;

namespace CodeTemplates
{
    /// <summary>
    /// Column description consumed by Field, Property and PropComment. The comment may be null or
    /// blank, in which case PropComment produces a default one.
    /// </summary>
    public class ColumnSchema
    {
        private System.Data.DbType dbType;
        private string name;
        private string comment;

        public System.Data.DbType DbType
        {
            get { return dbType; }
            set { dbType = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }
    }

    public class DTOCreatorHelper
    {

        /// <summary>
        /// Maps a DbType to the C# type name written into generated code. Date, DateTime, Time and
        /// DateTime2 all become DateTime, and any value not listed, such as Xml, falls back to
        /// string.
        /// </summary>
        public static string DbTypeToCS(System.Data.DbType type)
        {
            switch (type)
            {

                case System.Data.DbType.AnsiString:
                case System.Data.DbType.String:
                case System.Data.DbType.AnsiStringFixedLength:
                case System.Data.DbType.StringFixedLength:
                    return "string";
                case System.Data.DbType.Boolean:
                    return "bool";
                case System.Data.DbType.Byte:
                case System.Data.DbType.SByte:
                    return "byte";
                case System.Data.DbType.Binary:
                    return "byte[]";
                case System.Data.DbType.Currency:
                case System.Data.DbType.Decimal:
                case System.Data.DbType.VarNumeric:
                    return "decimal";
                case System.Data.DbType.Date:
                case System.Data.DbType.DateTime:
                case System.Data.DbType.Time:
                    return "DateTime";
                case System.Data.DbType.Double:
                    return "double";
                case System.Data.DbType.Guid:
                    return "Guid";
                case System.Data.DbType.Int16:
                    return "short";
                case System.Data.DbType.Int32:
                    return "int";
                case System.Data.DbType.Int64:
                    return "long";
                case System.Data.DbType.Object:
                    return "object";
                case System.Data.DbType.Single:
                    return "float";
                case System.Data.DbType.UInt16:
                    return "ushort";
                case System.Data.DbType.UInt32:
                    return "uint";
                case System.Data.DbType.UInt64:
                    return "ulong";
                case System.Data.DbType.DateTime2:
                    return "DateTime";
                case System.Data.DbType.DateTimeOffset:
                    return "DateTimeOffset";
                default:
                    return "string";

            }
        }

        /// <summary>
        /// Returns the folder of the assembly that defines obj's runtime type, always ending in
        /// "/". For example, a Location of C:\app\bin\Gen.dll is cut at the last backslash and
        /// yields C:\app\bin/. The forward-slash search runs only when no backslash is present.
        /// </summary>
        public static string basePath(Object obj)
        {
            string currPath;
            Assembly nowAssembly = obj.GetType().Assembly;
            currPath = nowAssembly.Location;   //取程序集所在路径
            int i = currPath.LastIndexOf("\\"); //取最后一个“\”在路径字符串中的位置；
            if (i == -1)
            {
                i = currPath.LastIndexOf("/");
            }
            currPath = currPath.Substring(0, i);  //去除程序集文件名，取得其所在文件夹 
            currPath += "/";
            return currPath;
        }


        public static string templateDTOCode(Object obj)
        {
            // Reads the whole dto.vm template as text using the system default ANSI code page.
            // FileMode.Open throws if the file is absent, and the using blocks dispose both
            // streams even on failure.
            using (FileStream fs = new FileStream(basePath(obj) + "dto.vm", FileMode.Open, FileAccess.Read))
            {
                using (StreamReader sw = new StreamReader(fs, System.Text.Encoding.Default))
                {
                    return sw.ReadToEnd(); //读取流中的内容
                }
            }
        }

        public static string templateDTOProtiesCode(Object obj)
        {
         
            // Same read as templateDTOCode, but for the dtoPropties.vm file.
            using (FileStream fs = new FileStream(basePath(obj) + "dtoPropties.vm", FileMode.Open, FileAccess.Read))
            {
                using (StreamReader sw = new StreamReader(fs, System.Text.Encoding.Default))
                {
                    string dtoprotiesvm = sw.ReadToEnd(); //读取流中的内容
                    return dtoprotiesvm;
                }
            }
        }

        public static string Field(ColumnSchema col)
        {
            // Builds a private field declaration from the mapped type and the name with its first
            // letter lower-cased; for Int32 and UserName the result is "private int userName;". A
            // blank name makes the helper return null, which string.Format writes as nothing.
            return string.Format("private {0} {1};", DbTypeToCS(col.DbType), LowerNameForFirstCharacter(col.Name));
        }

        public static string Property(ColumnSchema col)
        {
           // Builds a property whose name has its first letter upper-cased, with a getter and
           // setter over the same lower-cased name that Field produces, so both must come from the
           // same column to match. The \n and \t sequences set the layout: three tabs before get
           // and set, and two before the braces.
           StringBuilder sb=  new StringBuilder();
           sb.AppendFormat("public {0} {1}",DbTypeToCS(col.DbType),UpperNameForFirstCharacter (col.Name ));
           sb.Append("\n\t\t{\n\t\t\tget { return "+LowerNameForFirstCharacter(col.Name)+";}").  Append("\n\t\t\tset { " + LowerNameForFirstCharacter(col.Name) + " = value;} \n\t\t}");
            return sb.ToString() ;
        }

        public static string PropComment(ColumnSchema col)
        {
            // Uses the column's own comment when it has visible text. Otherwise it returns a fixed
            // Chinese phrase followed by the column name.
            if (col.Comment == null || col.Comment.Trim() == "")
            {
                return string.Format("得到或设置 {0}", col.Name);
            }
            else
                return col.Comment;
        }

        /// <summary>
        /// 根据传入的名字，驼峰命名,首字母小写,返回被驼峰命名后的字段名 
        /// </summary>
        /// <param name="name">字段名字</param>
        /// <returns>被驼峰命名后的字段名</returns>
        public static string LowerNameForFirstCharacter(string name)
        {
            // Only the first character changes and the rest is kept as is, so "UserID" becomes
            // "userID". Null or whitespace-only input gives null rather than an empty string.
            if (name == null || name.Trim() == "") return null;
            return name[0].ToString().ToLower() + name.Remove(0, 1);
        }

        /// <summary>
        /// 返回首字母大写命名规范的字符串
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string UpperNameForFirstCharacter(string name)
        {
            if (name == null || name.Trim() == "") return null;
            // Mirror of LowerNameForFirstCharacter: "userId" becomes "UserId", and null or
            // whitespace-only input gives null.
            return name[0].ToString().ToUpper() + name.Remove(0, 1);
        }

        public static string Prefix(string name, string prefix)
        {
            // Any non-null prefix, even an empty one, triggers capitalisation of the name:
            // Prefix("id", "m") gives "mId" and Prefix("id", "") gives "Id". A null prefix returns
            // the name untouched.
            if (prefix != null)
                return prefix + UpperNameForFirstCharacter(name); 
            return name;
        }

        public static string Suffix(string name, string suffix)
        {
            // Unlike Prefix, a blank suffix is ignored. Otherwise the suffix is capitalised and
            // appended, so Suffix("user", "dto") gives "userDto".
            if (suffix != null && suffix.Trim() != "")
                return name + UpperNameForFirstCharacter(suffix);
            return name;
        }

        /// <summary>
        /// 前缀或后缀
        /// </summary>
        /// <param name="name"></param>
        /// <param name="prefix"></param>
        /// <param name="suffix"></param>
        /// <returns></returns>
        public static string PrefixAndSuffix(string name, string prefix,string suffix)
        {
            // Prefix is applied first, then Suffix on its result: PrefixAndSuffix("name", "m",
            // "list") goes to "mName" and then "mNameList".
            return Suffix(Prefix(name, prefix), suffix);
        }
    }

    public class  NVelocityEngineFactory
      {
            /// <summary>
            /// 创建使用模板文件的引擎
            /// </summary>
            /// <param name="templateDirectory">模板文件目录</param>
            /// <param name="cacheTemplate">设置为 true 缓存模板，为 false 则每次使用模板都重新加载</param>
            /// <returns>返回加载模板文件的 VelocityEngine</returns>
            public static INVelocityEngine CreateNVelocityFileEngine(string templateDirectory, bool cacheTemplate)
            {
                // Each factory method only constructs a new engine and passes the arguments
                // through, so no engine is reused between calls.
                return new NVelocityFileEngine(templateDirectory, cacheTemplate);
            }

            /// <summary>
            /// 创建加载嵌入模板资源的引擎
            /// </summary>
            /// <returns>返回加载模板文件的 VelocityEngine</returns>
            /// <param name="assemblyName">程序集名称</param>
            /// <param name="cacheTemplate">设置为 true 缓存模板，为 false 则每次使用模板都重新加载</param>
            public static INVelocityEngine CreateNVelocityAssemblyEngine(string assemblyName, bool cacheTemplate)
            {
                return new NVelocityAssemblyEngine(assemblyName, cacheTemplate);
            }

            /// <summary>
            /// 创建使用内存模板的引擎
            /// </summary>
            /// <param name="cacheTemplate">设置为 true 缓存模板，为 false 则每次使用模板都重新加载</param>
            /// <returns>返回加载内存模板字符串的 VelocityEngine</returns>
            public static INVelocityEngine CreateNVelocityMemoryEngine(bool cacheTemplate)
            {
                return new NVelocityMemoryEngine(cacheTemplate);
            }
    }

    public abstract class NVelocityEngineBase : VelocityEngine
        {
            /// <summary>
            /// 构造 NVelocity 引擎基类，子类可通过此构造函数设置模板缓存
            /// </summary>
            /// <param name="cacheTemplate">设置为 true 缓存模板，为 false 则每次使用模板都重新加载</param>
            protected NVelocityEngineBase(bool cacheTemplate)
            {
                // ToLower turns the bool's "True" or "False" into lower case before it is stored
                // as the cache property.
                SetProperty("assembly.resource.loader.cache", cacheTemplate.ToString().ToLower());
            }


            #region Private Function

            /// <summary>
            /// 根据传入的字典数据构造引擎字段数据
            /// </summary>
            /// <param name="context">字段数据的字典数据</param>
            /// <returns>返回字段数据容器</returns>
            protected static IContext CreateContext(IDictionary context)
            {
                // Copies the caller's entries into a new Hashtable before wrapping it, so later
                // changes to the caller's dictionary do not reach the context. A null dictionary
                // makes the Hashtable constructor throw.
                return new NVelocity.VelocityContext(new Hashtable(context)) ;
            }

            #endregion
        }
}
