/*
 * Builds SQL scripts that export the metadata tied to one menu, then packs them into a zip file.
 * ExportFullSql or ExportDiffSql creates an ExportContext, which looks up the menu's module code.
 * It then creates a BaseExportMetaData subclass that walks the category flags on the DTO. For each
 * enabled category, a BaseExportParam subclass queries the matching record ids and turns them into
 * a where clause, and a service turns that clause and a DTO name into SQL text, keyed by a
 * generated file name. OutputMetaDataZip writes each entry to a staging folder, zips the folder
 * and removes it. ExportMetaDataSolutionBP separately turns a solution's stored item-id text into
 * enum items and display names.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.BAP.Base;
using Ufida.T.IDE.Interface;
using Ufida.T.IDE.BE;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Aop;
using System.IO;
using Ufida.T.EAP.Query.Interface;

namespace Ufida.T.IDE.BP
{
    /// <summary>
    /// Entry point for export; the two Export methods differ only in which BaseExportMetaData
    /// subclass generates the SQL, and their returned dictionary is the input OutputMetaDataZip
    /// expects.
    /// </summary>
    public class ExportMetaDataEditBP : BusinessEntityBpBase<ExportMetaDataBE, CreateNewDTO>, IExportMetaDataService
    {
        /// <summary>
        /// Exports every matching record in full; the ExportContext constructor throws if the menu
        /// code has no view set, so nothing is generated in that case.
        /// </summary>
        public Dictionary<string, string> ExportFullSql(string menuCode, CreateNewDTO dto)
        {
            ExportContext context = new ExportContext(menuCode, dto);
            BaseExportMetaData bemd = new ExportFullMetaData(context);
            bemd.GenerateMetaDataSql();
            return bemd.FileName_Content_Dic;
        }

        /// <summary>
        /// Same flow as ExportFullSql, but ExportDiffMetaData asks IStdDbService for difference SQL
        /// instead of full SQL.
        /// </summary>
        public Dictionary<string, string> ExportDiffSql(string menuCode, CreateNewDTO dto)
        {
            ExportContext context = new ExportContext(menuCode, dto);
            BaseExportMetaData bemd = new ExportDiffMetaData(context);
            bemd.GenerateMetaDataSql();
            return bemd.FileName_Content_Dic;
        }

        /// <summary>
        /// Stages files in path/Code/, zips that folder and returns only the zip file name, not its
        /// full path; for example Name "Sales" and Code "SA01" stage into path/SA01/ and produce
        /// "Sales(SA01)Sql元数据.zip".
        /// </summary>
        public string OutputMetaDataZip(string path, MenuInfoDTO dto, Dictionary<string, string> dic)
        {
            foreach (string key in dic.Keys)
            {
                // Each dictionary key becomes a file name inside the staging folder and its value
                // becomes the file body.
                OutputMetaData(path + "/" + dto.Code + "/", key, dic[key]);
            }
            string zipName = dto.Name + "(" + dto.Code + ")Sql元数据.zip";
            // An earlier archive with the same name is removed first, so the returned name refers
            // to the archive built by this call.
            if (File.Exists(path + "/" + zipName))
                File.Delete(path + "/" + zipName);
            Ufida.T.SM.DBServerOperator.Util.ZipUtility zip = new Ufida.T.SM.DBServerOperator.Util.ZipUtility();
            zip.FolderToZIP = path + "/" + dto.Code + "/";
            zip.FileNameZipped = path + "/" + zipName;
            zip.ZipFolder();
            // The staging folder is deleted recursively after zipping, so only the zip remains
            // under path.
            if (Directory.Exists(path + "/" + dto.Code + "/"))
                Directory.Delete(path + "/" + dto.Code + "/", true);
            return zipName;
        }

        /// <summary>
        /// Creates the folder if needed, which is a no-op when it already exists, and deletes any
        /// existing file so the new content replaces it rather than adding to it.
        /// </summary>
        private void OutputMetaData(string path, string fileName, string content)
        {
            DirectoryInfo dir = Directory.CreateDirectory(path);
            path = dir.FullName + "/" + fileName;
            FileInfo fInfo = new FileInfo(path);
            if (fInfo.Exists)
            {
                fInfo.Delete();
            }
            // Because the file was just deleted, OpenWrite creates it empty and the Seek to the
            // end lands at position zero.
            using (FileStream fs = fInfo.OpenWrite())
            {
                // Text is encoded in the GB2312 code page; characters that code page cannot
                // represent are replaced by the encoder's fallback.
                StreamWriter w = new StreamWriter(fs, Encoding.GetEncoding("GB2312"));
                w.BaseStream.Seek(0, SeekOrigin.End);
                // The header begins with "--", which SQL treats as a line comment, so the time and
                // date line does not break the script that follows it.
                w.Write("--- Sql Entry : ");
                w.Write("{0} {1} \r\n", DateTime.Now.ToLongTimeString(), DateTime.Now.ToLongDateString());
                w.Write(content + "\n");
                w.Flush();
                w.Close();
            }
        }
    }

    /// <summary>
    /// Carries the menu code, the DTO whose boolean fields choose the export categories, and the
    /// module name resolved once at construction.
    /// </summary>
    internal class ExportContext
    {
        private string _menuCode = string.Empty;
        public string MenuCode
        {
            get { return _menuCode; }
            set { _menuCode = value; }
        }

        private CreateNewDTO _dto = null;
        public CreateNewDTO Dto
        {
            get { return _dto; }
            set { _dto = value; }
        }

        public string ModuleName
        {
            get
            {
                return _moduleName;
            }
        }

        /// <summary>
        /// Set only by Init; it stays empty until Init succeeds.
        /// </summary>
        private string _moduleName = string.Empty;
        public Dictionary<string, StringBuilder> _outputFileNameAndContextDic = new Dictionary<string, StringBuilder>();

        public ExportContext(string menuCode, CreateNewDTO dto)
        {
            _menuCode = menuCode;
            _dto = dto;
            Init();
        }

        /// <summary>
        /// Finds the view set whose IDMenu is the id of the menu with this code; single quotes are
        /// doubled so a quote in the code stays inside the SQL literal, and a null code is queried
        /// as an empty string.
        /// </summary>
        public void Init()
        {
            IViewSetService viewSetService = (IViewSetService)ServiceFactory.getService(typeof(IViewSetService));
            int count = 0;
            ViewSetDTO viewSet = (ViewSetDTO)viewSetService.FindFirst(ref count, new ViewSetDTO(), "IDMenu=(select id from eap_Menu where code='" + (_menuCode ?? string.Empty).Replace("'", "''") + "')", 1);
            // Throws if no view set matches, so a context with an empty module name is never
            // handed to the exporters.
            if (viewSet == null)
                throw new Exception("根据MenuCode:" + MenuCode + " 在Eap_ViewSet表中没有找到对应的数据");
            // The upper-cased subsystem code, for example "sa" becoming "SA", is the module part
            // of every generated file name.
            _moduleName = viewSet.SubsystemCode.Code.ToUpper();
        }

        /// <summary>
        /// Reads the declared field first and falls back to the dynamic field only when the
        /// declared one is null; null in both gives false, and a non-bool value fails the cast with
        /// InvalidCastException.
        /// </summary>
        public bool GetPropertyValue(string propertyName)
        {
            object obj = null;
            if (_dto.GetFieldValue(propertyName) != null)
                obj = _dto.GetFieldValue(propertyName);
            else
                obj = _dto.GetDynamicFieldValue(propertyName);
            if (obj == null)
                return false;
            return (bool)obj; 
        }
    }

    /// <summary>
    /// Template for generation: GenerateMetaDataSql decides which files exist and what they are
    /// named, while subclasses decide how each param becomes SQL.
    /// </summary>
    internal abstract class BaseExportMetaData
    {
        private ExportContext _context = null;
        /// <summary>
        /// Filled with Add, so calling GenerateMetaDataSql twice on the same instance throws on the
        /// first repeated file name.
        /// </summary>
        private Dictionary<string, string> _fileName_Content_Dic = new Dictionary<string, string>();
        protected abstract string GeneratePerMetaDataSql(BaseExportParam param);

        public Dictionary<string, string> FileName_Content_Dic
        {
            get { return _fileName_Content_Dic; }
        }

        public BaseExportMetaData(ExportContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Checks the flags in a fixed order; each enabled flag adds one or more files, and because
        /// the names differ only by suffix, they are unique within one run.
        /// </summary>
        public void GenerateMetaDataSql()
        {
            string fileName = string.Empty;
            string mdSql = null;
            // 菜单元数据
            if (_context.GetPropertyValue("MenuMD"))
            {
                fileName = GenerateFileName(_context.ModuleName, "menu");
                mdSql = GeneratePerMetaDataSql(new ExportParam_Menu(_context.MenuCode));
                _fileName_Content_Dic.Add(fileName, mdSql);
            }

            // 工具栏元数据
            if (_context.GetPropertyValue("ToolBarMD"))
            {
                fileName = GenerateFileName(_context.ModuleName, "OP");
                mdSql = GeneratePerMetaDataSql(new ExportParam_ToolBar(_context.MenuCode));
                _fileName_Content_Dic.Add(fileName, mdSql);
            }

            // 实体元数据
            if (_context.GetPropertyValue("EntityMD"))
            {
                fileName = GenerateFileName(_context.ModuleName, "DTO");
                mdSql = GeneratePerMetaDataSql(new ExportParam_Entity(_context.MenuCode));
                _fileName_Content_Dic.Add(fileName, mdSql);
            }

            // 单据与编码方案元数据
            if (_context.GetPropertyValue("VoucherMD"))
            {
                fileName = GenerateFileName(_context.ModuleName, "Vou");
                mdSql = GeneratePerMetaDataSql(new ExportParam_Voucher(_context.MenuCode));
                _fileName_Content_Dic.Add(fileName, mdSql);

                // Mix joins the three generated outputs in coding, voucher type, print setting
                // order, with no separator added between them.
                fileName = GenerateFileName(_context.ModuleName, "Mix");
                // 编码方案
                mdSql = GeneratePerMetaDataSql(new ExportParam_Coding(_context.MenuCode));
                // 单据类型
                mdSql += GeneratePerMetaDataSql(new ExportParam_VoucherType(_context.MenuCode));
                // 打印方案
                mdSql += GeneratePerMetaDataSql(new ExportParam_PrintSetting(_context.MenuCode));
                _fileName_Content_Dic.Add(fileName, mdSql);
            }

            // 视图元数据
            if (_context.GetPropertyValue("ViewSetMD"))
            {
                fileName = GenerateFileName(_context.ModuleName, "VS");
                mdSql = GeneratePerMetaDataSql(new ExportParam_ViewSet(_context.MenuCode));
                _fileName_Content_Dic.Add(fileName, mdSql);
            }

            // 查询元数据
            if (_context.GetPropertyValue("SearchMD"))
            {
                fileName = GenerateFileName(_context.ModuleName, "Query");
                mdSql = GeneratePerMetaDataSql(new ExportParam_Search(_context.MenuCode));
                _fileName_Content_Dic.Add(fileName, mdSql);
            }

            // 列集元数据
            if (_context.GetPropertyValue("ColumnSetMD"))
            {
                fileName = GenerateFileName(_context.ModuleName, "col");
                mdSql = GeneratePerMetaDataSql(new ExportParam_ColumnSet(_context.MenuCode));
                _fileName_Content_Dic.Add(fileName, mdSql);
            }

            // 参照列集元数据
            if (_context.GetPropertyValue("RefSetMD"))
            {
                fileName = GenerateFileName(_context.ModuleName, "Ref");
                mdSql = GeneratePerMetaDataSql(new ExportParam_RefSet(_context.MenuCode));
                _fileName_Content_Dic.Add(fileName, mdSql);
            }

            // 权限元数据
            if (_context.GetPropertyValue("AuthMD"))
            {

                fileName = GenerateFileName(_context.ModuleName, "FR");
                mdSql = GeneratePerMetaDataSql(new ExportParam_MenuTreeRelation(_context.MenuCode));
                _fileName_Content_Dic.Add(fileName, mdSql);

                fileName = GenerateFileName(_context.ModuleName, "MR");
                mdSql = GeneratePerMetaDataSql(new ExportParam_FieldAuth(_context.MenuCode));
                _fileName_Content_Dic.Add(fileName, mdSql);

                // ExportParam_DataAuth returns an empty query, so DR is generated with the where
                // clause "1=2" and an empty DTO name.
                fileName = GenerateFileName(_context.ModuleName, "DR");
                mdSql = GeneratePerMetaDataSql(new ExportParam_DataAuth(_context.MenuCode));
                _fileName_Content_Dic.Add(fileName, mdSql);

            }
        }

        /// <summary>
        /// With module "SA" and type "menu", this returns "Data_DPRD01_SA_menu_NL.sql".
        /// </summary>
        public string GenerateFileName(string moduleName, string busTypeName)
        {
            string fileName = "{0}_{1}_{2}_{3}_{4}.sql";
            return string.Format(fileName, "Data", "DPRD01", moduleName, busTypeName, "NL");
        }
    }

    internal class ExportFullMetaData : BaseExportMetaData
    {
        public ExportFullMetaData(ExportContext context)
            : base(context)
        {

        }

        /// <summary>
        /// A null param gives an empty string; Generate must run before DtoName and WhereSql are
        /// read, because both stay empty until it does.
        /// </summary>
        protected override string GeneratePerMetaDataSql(BaseExportParam param)
        {
            if (param == null)
                return string.Empty;
            param.Generate();
            IDTOPersisterHelper service = ServiceFactory.getService(typeof(IDTOPersisterHelper)) as IDTOPersisterHelper;
            // The service is resolved on each call and receives the DTO name together with the id
            // filter built by the param.
            return service.GetExportMetaSql(param.DtoName, param.WhereSql);
        }
    }

    internal class ExportDiffMetaData : BaseExportMetaData
    {
        public ExportDiffMetaData(ExportContext context)
            : base(context)
        {

        }

        protected override string GeneratePerMetaDataSql(BaseExportParam param)
        {
            if (param == null)
                return string.Empty;
            param.Generate();
            IStdDbService stdDbService = ServiceFactory.getService(typeof(IStdDbService)) as IStdDbService;
            // Same as the full export, except that the DTO name and filter go to the
            // difference-SQL method.
            return stdDbService.GetExportDiffMetaSql(param.DtoName, param.WhereSql);
        }
    }

    /// <summary>
    /// Subclasses supply a query whose first column holds record ids, plus the DTO name to export;
    /// Generate turns those ids into an "id in (...)" filter.
    /// </summary>
    internal abstract class BaseExportParam
    {
        private string _whereSql = string.Empty;

        public string WhereSql
        {
            get { return _whereSql; }
        }

        private string _dtoName = string.Empty;

        public string DtoName
        {
            get { return _dtoName; }
        }

        protected string _menuCode = string.Empty;
        protected abstract string GetWhereSql();
        protected abstract string GetDtoName();
        public BaseExportParam(string menuCode)
        {
            // Quotes are doubled once here, so every subclass can place _menuCode inside '...'
            // directly; a null code stays null and concatenates as empty text.
            _menuCode = menuCode == null ? null : menuCode.Replace("'", "''");
        }

        /// <summary>
        /// Builds the filter first and the DTO name second; both properties keep their empty
        /// defaults until this is called.
        /// </summary>
        public void Generate()
        {
            _whereSql = GetWhereSqlParam();
            _dtoName = GetDtoName();
        }

        /// <summary>
        /// Falls back to "1=2", which matches no row, when the query is empty, returns nothing, or
        /// every first-column value is null or empty, since DBNull also yields an empty string.
        /// </summary>
        private string GetWhereSqlParam()
        {
            _whereSql = "1=2";
            string sql = GetWhereSql();
            if (string.IsNullOrEmpty(sql))
            {
                return _whereSql;
            }
            IBusOperationService baseServie = ServiceFactory.getService(typeof(IBusOperationService)) as IBusOperationService;
            System.Data.DataTable dt = baseServie.FindDataTable(sql);
            if (dt == null || dt.Rows.Count == 0)
            {
                return _whereSql;
            }

            string ids = string.Empty;

            // Only column 0 is read, and repeated ids are kept. For example, rows "a1" and "b2"
            // give " id in ('a1','b2')".
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                if (dr[0] == null || string.IsNullOrEmpty(dr[0].ToString()))
                    continue;
                ids += "'" + dr[0].ToString() + "',";
            }
            if (string.IsNullOrEmpty(ids))
            {
                return _whereSql;
            }

            // Removes the trailing comma left by the loop before the list is wrapped in "id in
            // (...)".
            ids = ids.TrimEnd(',');
            _whereSql = " id in (" + ids + ")";

            return _whereSql;
        }
    }

    // 菜单
    internal class ExportParam_Menu : BaseExportParam
    {
        public ExportParam_Menu(string menuCode)
            : base(menuCode)
        {

        }

        protected override string GetWhereSql()
        {
            // Selects the id of the menu itself; exported as MenuInfoDTO.
            return "select m.id from eap_menu m  where m.Code='" + _menuCode + "'";
        }

        protected override string GetDtoName()
        {
            return "MenuInfoDTO";
        }
    }

    // 工具栏
    internal class ExportParam_ToolBar : BaseExportParam
    {
        public ExportParam_ToolBar(string menuCode)
            : base(menuCode)
        {

        }

        protected override string GetWhereSql()
        {
            // Keeps operations for the menu whose ViewType is one of two fixed ids; menus without
            // operations give a null ViewType, which fails the IN test, so they yield no rows.
            return "select b.id from EAP_Menu m left join EAP_BusOperationMain b on m.id=b.idMenu where m.Code='" + _menuCode + "' and b.ViewType in ('10CBC494-559A-4C38-97E9-CC8523FB906A','E9E4A568-D220-4860-819F-A467337C0EF2')";
        }

        protected override string GetDtoName()
        {
            return "BusOperationMainDTO";
        }
    }

    // 实体
    internal class ExportParam_Entity : BaseExportParam
    {
        public ExportParam_Entity(string menuCode)
            : base(menuCode)
        {

        }

        protected override string GetWhereSql()
        {
            // Follows menu to view set to the item named templateName, then to the voucher with
            // that name and the DTO the voucher names; null ids from unmatched joins are skipped
            // later.
            return "select dto.ID as dtoID from EAP_Menu m left join  Eap_ViewSet v on m.id=v.IDMenu left join Eap_ViewSetItem vi on v.ID=vi.IDViewSet left join EAP_Voucher vch on vi.ParameterValue=vch.name left join eap_DTO dto on vch.DtoName=dto.Name  where m.Code='" + _menuCode + "' and vi.Name='templateName'";
        }

        protected override string GetDtoName()
        {
            return "DTOObjDTO";
        }
    }

    // 单据
    internal class ExportParam_Voucher : BaseExportParam
    {
        public ExportParam_Voucher(string menuCode)
            : base(menuCode)
        {

        }

        protected override string GetWhereSql()
        {
            // Same chain as the entity query, but it stops at the voucher and returns its id.
            return "select vch.Id as voucherID from EAP_Menu m left join  Eap_ViewSet v on m.id=v.IDMenu left join Eap_ViewSetItem vi on v.ID=vi.IDViewSet left join EAP_Voucher vch on vi.ParameterValue=vch.name  where m.Code='" + _menuCode + "' and vi.Name='templateName'";
        }

        protected override string GetDtoName()
        {
            return "VoucherInfo";
        }
    }

    // 视图
    internal class ExportParam_ViewSet : BaseExportParam
    {
        public ExportParam_ViewSet(string menuCode)
            : base(menuCode)
        {

        }

        protected override string GetWhereSql()
        {
            // Has no filter on the item name, so each view set id repeats once per item and
            // appears that many times in the id list.
            return "select v.ID  from EAP_Menu m left join  Eap_ViewSet v on m.id=v.IDMenu left join Eap_ViewSetItem vi on v.ID=vi.IDViewSet where m.Code='" + _menuCode + "'";
        }

        protected override string GetDtoName()
        {
            return "ViewSetDTO";
        }
    }

    // 查询方案
    internal class ExportParam_Search : BaseExportParam
    {
        public ExportParam_Search(string menuCode)
            : base(menuCode)
        {

        }

        protected override string GetWhereSql()
        {
            // Follows the view set item named searchName to the search scheme whose Name equals
            // its parameter value.
            return "select s.Id as sID from EAP_Menu m left join  Eap_ViewSet v on m.id=v.IDMenu left join Eap_ViewSetItem vi on v.ID=vi.IDViewSet left join EAP_SearchInfo_Ext s on vi.ParameterValue=s.Name  where m.Code='" + _menuCode + "' and vi.Name='searchName'";
        }

        protected override string GetDtoName()
        {
            return "SearchInfoAA";
        }
    }

    // 列集方案
    internal class ExportParam_ColumnSet : BaseExportParam
    {
        public ExportParam_ColumnSet(string menuCode)
            : base(menuCode)
        {

        }

        protected override string GetWhereSql()
        {
            // Selects many columns, but GetWhereSqlParam reads only the first one, c.Id.
            return "select c.Id as columnsetID ,c.*, v.ID, vi.ID as viID, vi.Name,vi.ParameterValue from EAP_Menu m left join  Eap_ViewSet v on m.id=v.IDMenu left join Eap_ViewSetItem vi on v.ID=vi.IDViewSet left join Eap_ColumnSetSolution c on c.Name=vi.ParameterValue  where m.Code='" + _menuCode + "' and vi.Name='columnsetName'";
        }

        protected override string GetDtoName()
        {
            return "ColumnSetSolutionDTO";
        }
    }

    // 参照列集
    internal class ExportParam_RefSet : BaseExportParam
    {
        public ExportParam_RefSet(string menuCode)
            : base(menuCode)
        {

        }

        protected override string GetWhereSql()
        {
            // Matches reference sets whose datasourceKey is "ref" plus the DTO name from the
            // template chain; for example, DTO "X" matches key "refX".
            return "select id from eap_refset where datasourceKey in (select 'ref'+dto.name from EAP_Menu m left join  Eap_ViewSet v on m.id=v.IDMenu left join Eap_ViewSetItem vi on v.ID=vi.IDViewSet left join EAP_Voucher vch on vi.ParameterValue=vch.name left join eap_DTO dto on vch.DtoName=dto.Name  where m.Code='" + _menuCode + "' and vi.Name='templateName')";
        }

        protected override string GetDtoName()
        {
            return "RefSetDTO";
        }
    }

    // 菜单树形列表
    internal class ExportParam_MenuTreeRelation : BaseExportParam
    {
        public ExportParam_MenuTreeRelation(string menuCode)
            : base(menuCode)
        {

        }

        protected override string GetWhereSql()
        {
            // Reads menu tree relations directly by their MenuCode column.
            return "select id from Eap_MenuTreeRelation where MenuCode='" + _menuCode + "'";
        }

        protected override string GetDtoName()
        {
            return "MenuTreeRelationDTO";
        }
    }

    // 功能权限
    internal class ExportParam_FunctionAuth : BaseExportParam
    {
        public ExportParam_FunctionAuth(string menuCode)
            : base(menuCode)
        {
        }

        protected override string GetWhereSql()
        {
            // DISTINCT removes repeated ids before they reach the id list.
            return "select distinct ID from EAP_FunctionAuth where menuCode='" + _menuCode + "'";
        }

        protected override string GetDtoName()
        {
            return "FunctionAuthDTO";
        }
    }

    // 数据权限
    internal class ExportParam_DataAuth : BaseExportParam
    {
        public ExportParam_DataAuth(string menuCode)
            : base(menuCode)
        {

        }

        protected override string GetWhereSql()
        {
            // Empty query and DTO name; through GetWhereSqlParam this yields the "1=2" filter.
            return "";
        }

        protected override string GetDtoName()
        {
            return "";
        }
    }

    // 字段权限
    internal class ExportParam_FieldAuth : BaseExportParam
    {
        public ExportParam_FieldAuth(string menuCode)
            : base(menuCode)
        {

        }

        protected override string GetWhereSql()
        {
            // Reads field authorities directly by their menuCode column.
            return "select ID from eap_FieldAuth where menuCode='" + _menuCode + "'";
        }

        protected override string GetDtoName()
        {
            return "FieldAuthDTO";
        }
    }

    // 编码方案
    internal class ExportParam_Coding : BaseExportParam
    {
        public ExportParam_Coding(string menuCode)
            : base(menuCode)
        {

        }

        protected override string GetWhereSql()
        {
            // Selects coding rule relations for the voucher type whose code equals the menu code.
            return "select id from SM_CodingRuleRelationWithPrefixion where idvouchertype in (select id from SM_VoucherType where code='" + _menuCode + "')";
        }

        protected override string GetDtoName()
        {
            return "CodingRuleRelationWithPrefixionDTO";
        }
    }

    // 单据类型
    internal class ExportParam_VoucherType : BaseExportParam
    {
        public ExportParam_VoucherType(string menuCode)
            : base(menuCode)
        {

        }

        protected override string GetWhereSql()
        {
            // Selects voucher types whose code equals the menu code, the same match the coding
            // query uses.
            return "select id from SM_VoucherType where code='" + _menuCode + "'";
        }

        protected override string GetDtoName()
        {
            return "VoucherTypeDTO";
        }
    }

    // 打印方案
    internal class ExportParam_PrintSetting : BaseExportParam
    {
        public ExportParam_PrintSetting(string menuCode)
            : base(menuCode)
        {
        }

        protected override string GetWhereSql()
        {
            // Empty query and DTO name, so its part of the Mix file is built from the "1=2"
            // filter.
            return "";
        }

        protected override string GetDtoName()
        {
            return "";
        }
    }


    // 导出元数据方案
    public class ExportMetaDataSolutionBP : BusinessEntityBpBase<ExportMetaDataSolutionBE, ExportMetaDataSolution>, IExportMetaDataSolutionService
    {
        /// <summary>
        /// Loads the solution, then fills EnumItemLst with the ExportMetaDataEnum items whose ids
        /// appear in its Items text.
        /// </summary>
        public override ExportMetaDataSolution FindById(object id)
        {
            ExportMetaDataSolution result = base.FindById(id);
            Ufida.T.EAP.Domains.EnumObj solutionEnum = GetExportSolution();
            result.EnumItemLst = GetEnumItemLst(result.Items, solutionEnum);
            return result;
        }

        private Ufida.T.EAP.Domains.EnumObj GetExportSolution()
        {
            Ufida.T.EAP.Interface.IEnumService service = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IEnumService)) as Ufida.T.EAP.Interface.IEnumService;
            return service.getEnumByName("ExportMetaDataEnum");
        }

        /// <summary>
        /// Uses a case-insensitive substring test, so an item matches when its id appears anywhere
        /// in the text and no separator is required; results follow the enum's item order, so ids
        /// "c,a" against items A, B, C give A, C.
        /// </summary>
        private List<Ufida.T.EAP.Domains.EnumItem> GetEnumItemLst(string ids, Ufida.T.EAP.Domains.EnumObj solutionEnum)
        {
            List<Ufida.T.EAP.Domains.EnumItem> lst = new List<Ufida.T.EAP.Domains.EnumItem>();
            string temp = ids.ToLower();
            foreach (Ufida.T.EAP.Domains.EnumItem item in solutionEnum.Items)
            {
                if (temp.Contains(item.Id.ToLower()))
                {
                    lst.Add(item);
                }
            }
            return lst;
        }

        /// <summary>
        /// Joins item names with commas; an empty list gives an empty string.
        /// </summary>
        private string GetEnumItemDess(List<Ufida.T.EAP.Domains.EnumItem> itemLst)
        {
            string dess = "";
            foreach (Ufida.T.EAP.Domains.EnumItem item in itemLst)
            {
                dess += item.Name + ",";
            }
            return dess.TrimEnd(',');
        }

        /// <summary>
        /// Replaces each row's Items id text with comma-separated enum names for display; an empty
        /// or missing result is returned unchanged.
        /// </summary>
        public override Ufida.T.EAP.Data.UFTable FindTable(string selectField, string whereOql)
        {
            Ufida.T.EAP.Data.UFTable result = base.FindTable(selectField, whereOql);
            if (result == null || result.DataTable == null || result.DataTable.Rows.Count == 0)
                return result;
            Ufida.T.EAP.Domains.EnumObj solutionEnum = GetExportSolution();
            List<Ufida.T.EAP.Domains.EnumItem> itemLst;
            foreach (System.Data.DataRow dr in result.DataTable.Rows)
            {
                itemLst = GetEnumItemLst(dr["Items"].ToString(), solutionEnum);
                dr["Items"] = GetEnumItemDess(itemLst);
            }
            return result;
        }
    }
}
