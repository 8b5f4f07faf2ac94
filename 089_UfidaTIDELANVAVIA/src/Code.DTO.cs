/*
 * Generates C# source files for data-transfer objects from stored metadata and registers them in a
 * project file, and also hosts web controllers for editing menus and DTO metadata.
 * DTOCreateCode.createCodebyDTOObj loads each requested DTO definition, resolves an output folder
 * with getCreatePath, fills two templates and writes them to disk. It then either adds both files
 * to a live Visual Studio project or edits the .csproj XML through updateCsprojFile.
 * MenuEditController and MenuListController edit and browse a menu tree whose parent link is the
 * SupMenuID column, with the value "root" standing for the top level. NewDTOMetaDataEditController
 * builds new DTO definitions that start with seven standard properties, and its Ajax method calls
 * into the generator with itself as the template context.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.BAP.Web.BaseInfo.List;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.DataAccess;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.SystemObject;
using System.IO;
using System.Collections;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.EAP.DataStruct;
using Ufida.T.SM.AccountOption.Interface;
using AjaxPro;
using Ufida.T.BAP.Base;

namespace Ufida.T.IDE.LANVAVIA
{
    /// <summary>
    /// String constants for the property type names used in this file: DTOPropertyDTO.Type is
    /// compared with "DTO" and "DTOCollection", and InitDTOProperty assigns "ID", "String",
    /// "TimeStamp" and "DateTime".
    /// </summary>
    public class DataFieldDict
    {
        public const string ID = "ID";
        public const string String = "String";
        public const string Int = "Int";
        public const string Long = "Long";
        public const string Double = "Double";
        public const string Decimal = "Decimal";
        public const string Date = "Date";
        public const string DateTime = "DateTime";
        public const string Byte = "Byte";
        public const string TimeStamp = "TimeStamp";
        public const string Bytes = "Bytes";
        public const string Bool = "Bool";
        public const string Enum = "Enum";

        public const string DTO = "DTO";
        public const string DTOCollection = "DTOCollection";

        public const string SysInfo = "SysInfo";
        public const string DTOProp = "DTOProp";
        public const string Express = "Express";
    }

    /// <summary>
    /// Writes DTO source files and registers them in a project, using templates and metadata
    /// services. The three static fields below are shared by every call.
    /// </summary>
    public class DTOCreateCode
    {
        /// <summary>
        /// When true, the output folder comes from projectFileName and new files are added through
        /// project.ProjectItems. When false, the folder comes from the package's Vsproj path and
        /// the .csproj XML is edited instead.
        /// </summary>
        private static bool designModeInVs = false;
        private static EnvDTE.Project project = null;
        private static string projectFileName = null;

        /// <summary>
        /// Returns the folder, ending in a backslash, that generated files for package p go into,
        /// and creates the folder if it is missing. It throws if the package's project folder does
        /// not exist.
        /// </summary>
        private static String getCreatePath(DTOPackageDTO p)
        {
            string path = null;
            try
            {
                int index;
                if (designModeInVs)
                {
                    // Keeps everything before the last backslash, so a project file path such as
                    // C:\src\App\App.csproj gives C:\src\App.
                    index = projectFileName.LastIndexOf("\\");
                    path = projectFileName.Substring(0, index);
                    path += "\\";
                    if (designModeInVs)
                    {
                        // In design mode each package gets its own subfolder named after the
                        // package.
                        path += p.Name + "\\";
                    }
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }

                else
                {
                    if ((p.Vsproj != null) && (p.Vsproj.Trim().Length > 0))
                    {
                        // Vsproj holds the project file path, and its directory is the base folder
                        // for output.
                        path = p.Vsproj;
                        index = path.LastIndexOf("\\");
                        path = path.Substring(0, index);

                        if (!Directory.Exists(path))
                        {
                            throw new Exception("不存在的项目项目路径:" + path);
                        }
                    }
                    else
                    {
                        // With no Vsproj, path is still null. Directory.Exists returns false for
                        // null, so this branch always throws, and the message shows an empty path.
                        if (!Directory.Exists(path))
                        {
                            throw new Exception("不存在的项目项目路径:" + path);
                        }
                    }
                    path += "\\";
                    // In this branch designModeInVs is false, so the package subfolder is not
                    // added and files go straight into the project folder.
                    if (designModeInVs)
                    {
                        path += p.Name + "\\";
                    }
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }
            }
            finally
            {
            }

            return path;
        }

        /// <summary>
        /// Registers two generated source files in a project file, adding each only if no existing
        /// Compile entry already names the same file. The file is rewritten in place even when
        /// nothing was added.
        /// </summary>
        private static void updateCsprojFile(string projectFile, string file1, string file2, string dependUp)
        {
            try
            {

                // The document is later saved back over the same project file, so any change made
                // to doc ends up on disk.
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities that the
                // project file references.
                doc.XmlResolver = null;
                // A null or blank name becomes "", and File.Exists("") is false, so the exception
                // reports the original value.
                string fileName = ((projectFile == null) || (projectFile.Trim().Length == 0)) ? "" : projectFile;
                if (!File.Exists(fileName))
                {
                    throw new Exception("不存在的项目文件:" + projectFile);
                }
                StringBuilder sb = new StringBuilder("");
                string s;
                // Lines are read as GB2312 and joined with no separators, so line breaks are lost
                // before parsing. The file is written back with the same encoding.
                using (StreamReader sr = new StreamReader(fileName, Encoding.GetEncoding("GB2312")))
                {
                    while (null != (s = sr.ReadLine()))
                    {
                        sb.Append(s);
                    }

                }
                doc.LoadXml(sb.ToString());
                System.Xml.XmlElement root = doc.DocumentElement;
                // The target group is the first ItemGroup that already has a Compile child. A
                // project with no such group leaves xn1 null, and the loops below need it set.
                System.Xml.XmlNodeList igl = root.GetElementsByTagName("ItemGroup");
                System.Xml.XmlNode xn1 = null;
                foreach (System.Xml.XmlNode xx in igl)
                {
                    foreach (System.Xml.XmlNode xnn in xx.ChildNodes)
                    {
                        if (xnn.Name == "Compile")
                        {
                            xn1 = xx;
                            break;
                        }
                    }
                    if (xn1 != null)
                    {
                        break;
                    }
                }

                bool f1 = false;
                // Only the chosen ItemGroup is searched, so a Compile entry for the same file in
                // another ItemGroup is not seen and a second entry is added here.
                foreach (System.Xml.XmlNode xn in xn1.ChildNodes)
                {
                    if (xn.Name == "Compile")
                    {
                        string inc = xn.Attributes["Include"].Value;
                        // Matching is by whole file name or by path suffix starting at a backslash,
                        // so an existing Include of "Foo.cs" does not match "MyFoo.cs".
                        if (file1 == inc || file1.EndsWith("\\" + inc))
                        {
                            f1 = true;
                            break;
                        }
                    }
                }
                if (!f1)
                {
                    // The element is created in the root's namespace. Without that, the new
                    // element would carry an empty xmlns and MSBuild would not read it as a
                    // Compile item.
                    System.Xml.XmlElement item1 = doc.CreateElement("Compile", doc.DocumentElement.NamespaceURI);
                    item1.SetAttribute("Include", file1);
                    xn1.AppendChild(item1);
                }


                bool f2 = false;
                foreach (System.Xml.XmlNode xn in xn1.ChildNodes)
                {
                    if (xn.Name == "Compile")
                    {
                        string inc = xn.Attributes["Include"].Value;
                        // file2 is matched against entries that may include the file1 entry
                        // appended just above. The two names differ (X.cs against X.Propties.cs),
                        // so that entry cannot match.
                        if (file2 == inc || file2.EndsWith("\\" + inc))
                        {
                            f2 = true;
                            break;
                        }
                    }
                }
                if (!f2)
                {
                    System.Xml.XmlElement item2 = doc.CreateElement("Compile", doc.DocumentElement.NamespaceURI);
                    item2.SetAttribute("Include", file2);
                    // DependentUpon makes the properties file appear nested under the main DTO
                    // file in the project tree.
                    System.Xml.XmlNode node2 = doc.CreateElement("DependentUpon", doc.DocumentElement.NamespaceURI);
                    node2.InnerText = dependUp;
                    item2.AppendChild(node2);
                    xn1.AppendChild(item2);
                }

                using (TextWriter sw = new StreamWriter(fileName, false, Encoding.GetEncoding("GB2312")))
                {
                    doc.Save(sw);

                }
            }
            catch (Exception e)
            {
                throw e;
            }

        }

        /// <summary>
        /// Generates code for one or more DTOs whose IDs are joined by '|' and returns the output
        /// folder of the last one processed. For example, "A|B|" is trimmed to "A|B" and split into
        /// A and B. An empty inID yields one empty ID, which is still looked up. obj is handed to
        /// the template selectors.
        /// </summary>
        public static string createCodebyDTOObj(string inID, object obj)
        {
            String path="";
            string[] ids = inID.TrimEnd('|').Split('|');
            foreach (string id in ids)
            {
                // The service and the engine are fetched again on each pass of the loop, so each
                // DTO gets a fresh engine.
                IDTOObjService service = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.IDE.Interface.IDTOObjService)) as Ufida.T.IDE.Interface.IDTOObjService;
                DTOObjDTO dto = service.FindById(id);

                // The returned path reflects only the last ID. File names below call getCreatePath
                // again, which gives the same folder.
                path = getCreatePath(dto.Package);

                CodeTemplates.INVelocityEngine engine = CodeTemplates.NVelocityEngineFactory.CreateNVelocityMemoryEngine(true);

                // Template variables: ns is the DTO package namespace, helper is a LocalDTOHelper,
                // dtoInfo is the DTO definition, and usings is added below.
                IDictionary map = new Hashtable();
                map.Clear();
                map.Add("ns", dto.Package.Ns);
                map.Add("helper", new LocalDTOHelper());
                map.Add("dtoInfo", dto);

                Hashtable hd = new Hashtable();
                System.Collections.ArrayList setsu = new System.Collections.ArrayList();
                // Collects the namespaces of packages that hold DTOs referenced by DTO or
                // DTOCollection properties, with duplicates removed. For example, two properties
                // pointing into the same package add one entry. The DTO's own namespace is not
                // excluded.
                foreach (DTOPropertyDTO p in dto.DTOPropertyDTOs)
                {
                    if (p.Type == "DTO" || p.Type == "DTOCollection")
                    {
                        IDTOPackageService packageService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.IDE.Interface.IDTOPackageService)) as Ufida.T.IDE.Interface.IDTOPackageService;
                        DTOPackageDTO packageDto = packageService.FindById(p.ToDTO.IDPackage.ToString());
                        if (!setsu.Contains(packageDto.Ns))
                        {
                            setsu.Add(packageDto.Ns);
                        }
                    }
                }

                map.Add("usings", setsu);

                string file1 = getCreatePath(dto.Package) + dto.Name + ".cs";
                // The main file is written only when it does not exist yet, so an existing X.cs on
                // disk is left as is, while X.Propties.cs below is overwritten on every run.
                if (!System.IO.File.Exists(file1))
                {
                    TextWriter sw3 = new StreamWriter(file1, false, Encoding.GetEncoding("GB2312"));
                    engine.Process(map, sw3, CodeTemplates.DTOCreatorHelper.templateDTOCode(obj));
                    sw3.Flush();
                    sw3.Close();
                }

                string file2 = getCreatePath(dto.Package) + dto.Name + ".Propties.cs";
                TextWriter sw4 = new StreamWriter(file2, false, Encoding.GetEncoding("GB2312"));
                engine.Process(map, sw4, CodeTemplates.DTOCreatorHelper.templateDTOProtiesCode(obj));
                sw4.Flush();
                sw4.Close();


                // Both files are registered either way. In design mode full paths go to the live
                // project. Otherwise the bare file names go into the .csproj, because they sit
                // directly in the project folder.
                if (designModeInVs)
                {
                    EnvDTE.ProjectItem item1 = project.ProjectItems.AddFromFile(file1);
                    EnvDTE.ProjectItem item2 = project.ProjectItems.AddFromFile(file2);
                }
                else
                {
                    String file1a = dto.Name + ".cs";
                    String file2a = dto.Name + ".Propties.cs";
                    // The properties file is marked as dependent on the main file, which has the
                    // same name as file1a.
                    String dependUp = dto.Name + ".cs";
                    updateCsprojFile(dto.Package.Vsproj, file1a, file2a, dependUp);
                }

            }
            return path;
        }
    }

    #region 菜单维护相关Controller

    /// <summary>
    /// 菜单编辑Controller
    /// </summary>
    [ClientObject("Ufida.T.IDE.Client.MenuEdit")]
    public class MenuEditController : Ufida.T.BAP.Web.BaseInfo.Card.BaseInfoCardController<IIDEMenuService, MenuInfoDTO>
    {
        #region IVoucher Members

        /// <summary>
        /// Adds the page script after the base scripts, with a path relative to the controller
        /// configuration folder.
        /// </summary>
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            this.AddJsFile(this.ControllerConfigFolder + "../Js/MenuEdit.js");
        }


        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            // The selected tree node value becomes InitArgument before base processing runs, and
            // GetInstance later receives it as args.
            if (data.ContainsKey("NodeValue")) this.InitArgument = data["NodeValue"];

            base.InitAjaxProcess(data);
        }

        /// <summary>
        /// Creates a new menu DTO. When opened under a tree node other than "root", that node value
        /// becomes the parent menu, so a menu created at the root has no SupMenuID set here.
        /// </summary>
        public override MenuInfoDTO GetInstance(object args)
        {
            MenuInfoDTO dto = this.CurrentService.GetInstance(args);
            if (args != null && args.ToString() != "root")
            {
                dto.SupMenuID = args.ToString();
            }
            return dto;
        }

        #endregion

        #region IVoucherManager Members

        protected override void SetToolbarState()
        {

        }

        /// <summary>
        /// Resets the process metadata cache, removes every entry from the default MemoryCache,
        /// then clears all VCache data, so menu changes take effect without stale cached values.
        /// </summary>
        protected override void SetVoucherControlState()
        {
            IProcessService metaDataService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.IDE.Interface.IProcessService)) as Ufida.T.IDE.Interface.IProcessService;
            metaDataService.ResetMetaDataCache();
            System.Runtime.Caching.ObjectCache cache = System.Runtime.Caching.MemoryCache.Default;
            foreach (KeyValuePair<string, object> item in cache)
            {
                cache.Remove(item.Key);
            }
            Ufida.T.EAP.VCache.CacheManager.ClearAll();
        }


        protected override void SetVoucherState()
        {
            //设置单据状态
            IAccountOptionService accOption = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            // Only when the AllowCustomerDevelop account option is true does a TFlag of 1 lock the
            // card. Otherwise TFlag has no effect here.
            if ((bool)accOption.GetAccValue(typeof(bool), "AllowCustomerDevelop"))
            {
                if (GetDTO().TFlag == 1)
                {
                    VoucherInfo.SetFieldValue("ReadOnly", true);
                }
            }
        }
        #endregion

        #region 自定义方法
        /// <summary>
        /// 用于删除末级菜单
        /// </summary>
        [AjaxPro.AjaxMethod]
        public void Delete(string menuCode)
        {
            // sum is passed by reference and filled by FindFirst. A value above one means more
            // than one menu has the code.
            int sum = 0;
            // Single quotes are doubled before the code goes into the SQL text. For example, a'b
            // becomes code='a''b'. A null menuCode gives code=''.
            MenuInfoDTO dto = CurrentService.FindFirst(ref sum, new MenuInfoDTO(), string.Format("code='{0}'", menuCode == null ? null : menuCode.Replace("'", "''")), 1);
            if (dto == null) throw new Exception("根据menuCode：" + menuCode + " 没有找到相应的数据");
            if (sum > 1) throw new Exception("根据menuCode：" + menuCode + " 找到了多条数据");
            // Only leaf menus, where EndGrade is true, can be deleted. A parent must have its
            // children removed first.
            if (!dto.EndGrade) throw new Exception("不能删除父菜单");
            CurrentService.Delete(dto);
        }
        #endregion

        public override void SetDTO(MenuInfoDTO dto)
        {
            // The parent-menu control is limited before the base class binds the DTO.
            LoadPage(dto);
            base.SetDTO(dto);
        }

        /// <summary>
        /// Stops a menu from picking itself as its parent by excluding its own ID from both the
        /// drop-down and the reference lookup. Only the menu itself is excluded, not its
        /// descendants.
        /// </summary>
        private void LoadPage(MenuInfoDTO dto)
        {
            LabelControlInfo lci = VoucherInfo.FindLabelControl("SupMenuID");
            if (lci != null)
            {
                string where = string.Format("ID!='{0}'", dto.ID);
                lci.SetFieldValue("DropDownWhere", where);
                lci.SetFieldValue("RefWhere", where);
            }
        }
    }


    /// <summary>
    /// 菜单列表Controller
    /// </summary>
    [ClientObject("Ufida.T.IDE.Client.MenuList")]
    public class MenuListController : Ufida.T.BAP.Web.BaseInfo.List.BaseInfoListController<IIDEMenuService, MenuInfoDTO>, Ufida.T.BAP.Web.Base.ITree
    {
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            this.AddJsFile(this.ControllerConfigFolder + "../Js/MenuList.js");
        }

        /// <summary>
        /// On first load the list shows top-level menus, meaning those with a null or empty parent.
        /// Postbacks keep whatever filter is already set.
        /// </summary>
        protected override void InitTemplateInfo()
        {
            base.InitTemplateInfo();
            if (!this.IsPostBack)
            {
                base.DefaultWhereSql = " (MenuInfoDTO.SupMenuID IS NULL OR MenuInfoDTO.SupMenuID='') ";
            }
        }

        protected override void InitSearchSql()
        {
            // Advanced search and export both use the saved advanced search SQL for MenuList.
            // Other requests leave SearchSql unchanged.
            if (this.GetQueryString("searchStyle") == "Advanced" ||
                 this.Action == "Export")
            {
                this.SearchSql = Ufida.T.BAP.Web.Manager.SearchControlManager.GetSeachSql("MenuList", SearchStyle.Advanced);
            }
        }

        /// <summary>
        /// The base processing runs first, and the SearchSql set after it replaces any search value
        /// the base set.
        /// </summary>
        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            base.InitAjaxProcess(data);
            if (data.ContainsKey("NodeValue"))
            {
                //分页请求或菜单树请求
                string nodeValue = data["NodeValue"].ToString();
                // For the value "root" this filters top-level menus. Any other value filters
                // children of that parent, with quotes doubled. The order clause is appended after
                // the filter.
                this.SearchSql = nodeValue == "root" ? "MenuInfoDTO.SupMenuID IS NULL OR MenuInfoDTO.SupMenuID=''" : "MenuInfoDTO.SupMenuID ='" + nodeValue.Replace("'", "''") + "'";
                this.SearchSql += this.OrderSql;
            }
            else if (!data.ContainsKey("Action"))  //initList请求
            {
                // A request with neither NodeValue nor Action is the initial list load, which gets
                // the same top-level filter as InitTemplateInfo.
                base.DefaultWhereSql = " (MenuInfoDTO.SupMenuID IS NULL OR MenuInfoDTO.SupMenuID='') ";
            }
        }

        #region ITree Members

        public string AddUrl
        {
            get { return ""; }
        }

        /// <summary>
        /// Loads one page of child menus for a clicked tree node, using the page index and size
        /// sent by the client. The fields come from the MenuList column settings, and the same
        /// parent filter as InitAjaxProcess is used.
        /// </summary>
        public Ufida.T.BAP.Web.Base.AjaxAction.ResponseData AjaxClickEvent(Dictionary<string, object> data)
        {
            string nodeValue = data["NodeValue"].ToString();
            string where = nodeValue == "root" ? "(MenuInfoDTO.SupMenuID IS NULL OR MenuInfoDTO.SupMenuID='')" : "MenuInfoDTO.SupMenuID ='" + nodeValue.Replace("'", "''") + "'";
            where += this.OrderSql;
            string fields = ColumnSetHelp.GetSelectFieldsByColumnSet("MenuInfoDTO", "MenuInfoDTO", this.BusinessCode);
            this.PageIndex = Convert.ToInt32(data["PageIndex"]);
            this.PageSize = Convert.ToInt32(data["PageSize"]);
            // The page size is applied before FindPage so the requested size is used for this
            // page.
            this.UpdatePageSize();
            Ufida.T.EAP.Data.UFTable table = this.FindPage(fields, where);
            return new Ufida.T.BAP.Web.Base.AjaxAction.ResponseData() { Data = table };
        }

        public void Delete(object value, int level)
        {
        }

        public string FunctionCode
        {
            get { return ""; }
        }

        /// <summary>
        /// Returns tree children for a node. For "root" it returns all top-level menus, leaves
        /// included. Under any other node it returns only children with EndGrade=0, so leaf menus
        /// are not added as nodes below the first level.
        /// </summary>
        public IList<Ufida.T.BAP.Web.Base.TreeNodeInfo> GetData(object value, int level)
        {
            IIDEMenuService menuService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IIDEMenuService)) as IIDEMenuService;
            string nodeValue = value.ToString();
            Ufida.T.EAP.Data.UFTable table = menuService.FindTable("ID,Code,Name,EndGrade", nodeValue == "root" ? "(SupMenuID IS NULL OR SupMenuID='')" : "SupMenuID='" + nodeValue.Replace("'", "''") + "' and EndGrade=0");
            IList<Ufida.T.BAP.Web.Base.TreeNodeInfo> nodes = new List<Ufida.T.BAP.Web.Base.TreeNodeInfo>();
            if (table != null && table.Count > 0)
            {
                for (int i = 0; i < table.Count; i++)
                {
                    // Each node shows code and name, so code 01 with name System gives "01
                    // System". The node value is the Code, and EndGrade 1 marks a leaf.
                    Ufida.T.BAP.Web.Base.TreeNodeInfo node = new Ufida.T.BAP.Web.Base.TreeNodeInfo()
                    {
                        IsLeaf = Convert.ToInt32(table[i]["EndGrade"]) == 1,
                        Text = string.Format("{0} {1}", table[i]["Code"], table[i]["Name"]),
                        Value = table[i]["Code"].ToString()
                    };
                    nodes.Add(node);
                }
            }
            return nodes;
        }

        public string RootName
        {
            get { return "菜单"; }
        }

        public bool Visible
        {
            get { return true; }
        }

        #endregion
    }
    #endregion




    #region 引用档案相关Controller

    /// <summary>
    /// 新建数据模型编辑Controller
    /// </summary>
    [ClientObject("Ufida.T.IDE.Client.NewDTOMetaDataEdit")]
    public class NewDTOMetaDataEditController : BaseInfoCardController<IDTOObjService, DTOObjDTO>
    {
        #region 方法

        /// <summary>
        /// Appends seven standard properties to a new DTO definition: ID, Code, Name, Ts, Updated,
        /// UpdatedBy and CreatedTime, with SortNo 0 to 6 in that order. Each property gets a new
        /// object ID and New status, and its type and define-level enum items are looked up by
        /// fixed keys.
        /// </summary>
        private void InitDTOProperty(DTOObjDTO dto)
        {
            Ufida.T.EAP.Interface.IEnumService service = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IEnumService)) as Ufida.T.EAP.Interface.IEnumService;
            //id
            DTOPropertyDTO p = new DTOPropertyDTO();
            p.ID = Ufida.T.EAP.Domains.ObjectID.NewObjectID();
            p.Status = Ufida.T.EAP.Domains.DTOStatus.New;
            p.Name = "ID";
            p.Title = "主键";
            p.FieldName = "id";
            // A FieldLength of -1 is used for ID, Ts and CreatedTime. Code uses 30, Name 200, and
            // Updated and UpdatedBy 32.
            p.FieldLength = -1;
            // Only the ID property is NotNull. None of the seven is Uniquely or
            // SupportMutiLanguage.
            p.NotNull = true;
            p.Uniquely = false;
            p.SupportMutiLanguage = false;
            // Unlike the other six, ID does not set DefineLevel, so it keeps the default value of
            // DTOPropertyDTO.
            p.SortNo = 0;
            p.Type = "ID";
            p.Typeemu = service.getEnumItem("518E3C9E-BCD2-4CB3-9C0C-AC6326DF7EFB");
            p.DefineLevelEmu = service.getEnumItem("25443C6C-2517-4F5D-A47F-C8DB0F2265CB");
            dto.DTOPropertyDTOs.Add(p);

            //编码
            DTOPropertyDTO code = new DTOPropertyDTO();
            code.ID = Ufida.T.EAP.Domains.ObjectID.NewObjectID();
            code.Status = Ufida.T.EAP.Domains.DTOStatus.New;
            code.Name = "Code";
            code.Title = "编码";
            code.FieldName = "Code";
            code.FieldLength = 30;
            code.NotNull = false;
            code.Uniquely = false;
            code.SupportMutiLanguage = false;
            code.DefineLevel = 0;
            code.SortNo = 1;
            code.Type = "String";
            code.Typeemu = service.getEnumItem("C2BDD751-65C8-4003-B0DA-B15CCCA33AA2");
            code.DefineLevelEmu = service.getEnumItem("25443C6C-2517-4F5D-A47F-C8DB0F2265CB");
            dto.DTOPropertyDTOs.Add(code);

            //名称
            DTOPropertyDTO name = new DTOPropertyDTO();
            name.ID = Ufida.T.EAP.Domains.ObjectID.NewObjectID();
            name.Status = Ufida.T.EAP.Domains.DTOStatus.New;
            name.Name = "Name";
            name.Title = "名称";
            name.FieldName = "Name";
            name.FieldLength = 200;
            name.NotNull = false;
            name.Uniquely = false;
            name.SupportMutiLanguage = false;
            name.DefineLevel = 0;
            name.SortNo = 2;
            name.Type = "String";
            name.Typeemu = service.getEnumItem("C2BDD751-65C8-4003-B0DA-B15CCCA33AA2");
            name.DefineLevelEmu = service.getEnumItem("25443C6C-2517-4F5D-A47F-C8DB0F2265CB");
            dto.DTOPropertyDTOs.Add(name);

            //分布时间戳
            DTOPropertyDTO ts = new DTOPropertyDTO();
            ts.ID = Ufida.T.EAP.Domains.ObjectID.NewObjectID();
            ts.Status = Ufida.T.EAP.Domains.DTOStatus.New;
            ts.Name = "Ts";
            ts.Title = "分布时间戳";
            ts.FieldName = "Ts";
            ts.FieldLength = -1;
            ts.NotNull = false;
            ts.Uniquely = false;
            ts.SupportMutiLanguage = false;
            ts.DefineLevel = 0;
            ts.SortNo = 3;
            ts.Type = "TimeStamp";
            ts.Typeemu = service.getEnumItem("FF5D40C8-AC6E-480A-811A-BB8223131296");
            ts.DefineLevelEmu = service.getEnumItem("25443C6C-2517-4F5D-A47F-C8DB0F2265CB");
            dto.DTOPropertyDTOs.Add(ts);

            //更新时间
            DTOPropertyDTO updated = new DTOPropertyDTO();
            updated.ID = Ufida.T.EAP.Domains.ObjectID.NewObjectID();
            updated.Status = Ufida.T.EAP.Domains.DTOStatus.New;
            updated.Name = "Updated";
            updated.Title = "更新时间";
            updated.FieldName = "Updated";
            updated.FieldLength = 32;
            updated.NotNull = false;
            updated.Uniquely = false;
            updated.SupportMutiLanguage = false;
            updated.DefineLevel = 0;
            updated.SortNo = 4;
            updated.Type = "DateTime";
            updated.Typeemu = service.getEnumItem("BC8FB428-FEB6-4A7D-B909-F394D94271C5");
            updated.DefineLevelEmu = service.getEnumItem("25443C6C-2517-4F5D-A47F-C8DB0F2265CB");
            dto.DTOPropertyDTOs.Add(updated);

            //更新者
            DTOPropertyDTO updatedby = new DTOPropertyDTO();
            updatedby.ID = Ufida.T.EAP.Domains.ObjectID.NewObjectID();
            updatedby.Status = Ufida.T.EAP.Domains.DTOStatus.New;
            updatedby.Name = "UpdatedBy";
            updatedby.Title = "更新者";
            updatedby.FieldName = "UpdatedBy";
            updatedby.FieldLength = 32;
            updatedby.NotNull = false;
            updatedby.Uniquely = false;
            updatedby.SupportMutiLanguage = false;
            updatedby.DefineLevel = 0;
            updatedby.SortNo = 5;
            updatedby.Type = "String";
            updatedby.Typeemu = service.getEnumItem("C2BDD751-65C8-4003-B0DA-B15CCCA33AA2");
            updatedby.DefineLevelEmu = service.getEnumItem("25443C6C-2517-4F5D-A47F-C8DB0F2265CB");
            dto.DTOPropertyDTOs.Add(updatedby);

            //CreatedTime
            DTOPropertyDTO createdtime = new DTOPropertyDTO();
            createdtime.ID = Ufida.T.EAP.Domains.ObjectID.NewObjectID();
            createdtime.Status = Ufida.T.EAP.Domains.DTOStatus.New;
            createdtime.Name = "CreatedTime";
            createdtime.Title = "CreatedTime";
            createdtime.FieldName = "CreatedTime";
            createdtime.FieldLength = -1;
            createdtime.NotNull = false;
            createdtime.Uniquely = false;
            createdtime.SupportMutiLanguage = false;
            createdtime.DefineLevel = 0;
            createdtime.SortNo = 6;
            createdtime.Type = "DateTime";
            createdtime.Typeemu = service.getEnumItem("BC8FB428-FEB6-4A7D-B909-F394D94271C5");
            createdtime.DefineLevelEmu = service.getEnumItem("25443C6C-2517-4F5D-A47F-C8DB0F2265CB");
            dto.DTOPropertyDTOs.Add(createdtime);

        }

        #region IVoucher Members

        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            this.AddJsFile(this.ControllerConfigFolder + "../Js/NewDTOMetaDataEdit.js");
        }

        /// <summary>
        /// The Generate action takes the edited DTO from the request data, has the service create
        /// its data, and shows the same DTO again as the view. Every other action goes to the base
        /// handler.
        /// </summary>
        protected override void ExecuteAjaxAction(Ufida.T.BAP.Web.Base.AjaxAction.AjaxActionContext ctx)
        {
            if (Action == "Generate")
            {
                DTOObjDTO dto = ((Dictionary<string, object>)ctx.RequestData)["dto"] as DTOObjDTO;
                CurrentService.CreateDtoData(dto);
                ViewDto = dto;
            }
            else
                base.ExecuteAjaxAction(ctx);
        }

        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            // Stores the tree node value as InitArgument before base processing, and GetInstance
            // later reads it as the package ID.
            if (data.ContainsKey("NodeValue")) this.InitArgument = data["NodeValue"];
            base.InitAjaxProcess(data);
        }

        /// <summary>
        /// Creates a new DTO definition. Any args other than null or "root" is treated as a package
        /// ID and sets both Package and IDPackage. The seven standard properties are then added
        /// whatever args is.
        /// </summary>
        public override DTOObjDTO GetInstance(object args)
        {
            DTOObjDTO dto = CurrentService.GetInstance(args);
            if (args != null && args.ToString() != "root")
            {
                IDTOPackageService sv = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.IDE.Interface.IDTOPackageService)) as Ufida.T.IDE.Interface.IDTOPackageService;
                DTOPackageDTO pack = sv.FindById(args.ToString());
                dto.Package = pack;
                dto.IDPackage = args.ToString();
            }
            this.InitDTOProperty(dto);
            return dto;
        }
        #endregion

        #region IVoucherManager Members

        protected override void SetToolbarState()
        {
        }

        protected override void SetVoucherControlState()
        {
        }


        protected override void SetVoucherState()
        {
            //设置单据状态
            IAccountOptionService accOption = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            // Same rule as the menu card: a TFlag of 1 makes the card read-only only while
            // AllowCustomerDevelop is on.
            if ((bool)accOption.GetAccValue(typeof(bool), "AllowCustomerDevelop"))
            {
                if (this.GetDTO().TFlag == 1)
                {
                    VoucherInfo.SetFieldValue("ReadOnly", true);
                }
            }
        }

        protected override void InitVoucher()
        {
            base.InitVoucher();
        }

        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
            // Names the client-side function to run when a reference field changes.
            VoucherInfo.OnRefChanged = "OnRefChangedHander";
        }


        #endregion

        #region 自定义方法

        /// <summary>
        /// Ajax lookup of a package by ID for the client script, returning whatever FindById
        /// returns for that ID.
        /// </summary>
        [AjaxPro.AjaxMethod]
        public DTOPackageDTO GetDTOPackageById(string id)
        {
            IDTOPackageService dtopservice = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.IDE.Interface.IDTOPackageService)) as Ufida.T.IDE.Interface.IDTOPackageService;
            DTOPackageDTO dtoPackage = dtopservice.FindById(id);
            return dtoPackage;
        }

        /// <summary>
        /// Ajax entry point for code generation. inID is the '|'-joined list of DTO IDs, and this
        /// controller is passed as obj to the template selectors.
        /// </summary>
        [AjaxPro.AjaxMethod]
        public string createCodebyDTOObj(string inID)
        {
            return DTOCreateCode.createCodebyDTOObj(inID, this);
        }

        #endregion
        #endregion

    }
    #endregion
}
