/*
 * Creates and copies view sets, which are ViewSetDTO records each holding ViewSetItemDTO parameter
 * items, for the menus of runtime-defined entities. CreateByDtoInfo branches on the entity's
 * "menutype" dynamic field to build three view sets in turn, each on a fixed layout ID. For each
 * view set it loads that layout's view parameters from IViewParameterService, fills their values
 * from the entity's dynamic fields, keeps those that have a value, and passes the result to
 * Create. Copy branches on the menu type in a ParamContext: it clones every view set of the source
 * menu onto the new menu and rewrites names, ownership and selected parameter values. GetDtoParam,
 * IsDtoParam, AddDtoParams and GetEnumItem are the helpers these paths share, and
 * FindTableByParent and FindExportList are plain reads.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.IDE.BE;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.SystemObject;

#endregion

namespace Ufida.T.IDE.BP
{
    /// <summary>
    /// 视图
    /// </summary>
    public class ViewSetBP : BusinessEntityBpBase<ViewSetBE, ViewSetDTO>, IViewSetService
    {
        
        /// <summary>
        /// 获取表结构，供导出数据角色调用
        /// 该函数不需要考虑power功能
        /// </summary>
        /// <param name="parentCode"></param>
        /// <returns></returns>
        public Ufida.T.EAP.Data.UFTable FindTableByParent(string selectedFields, string parentCode)
        {
            string strFilter = "";
            // selectedFields is pasted straight into the SQL text, so it is accepted only when
            // every character is a word character, whitespace, comma, dot, square bracket or
            // asterisk. For example "[name], title" passes and "name;x" fails on the semicolon.
            // Null or empty input skips the check.
            if (!string.IsNullOrEmpty(selectedFields) && !Regex.IsMatch(selectedFields, @"^[\w\s,\.\[\]\*]+$"))
            {
                // The exception message is the parameter name only.
                throw new ArgumentException("selectedFields");
            }
            DBSession db = DBSessionFactory.getDBSession();
            // An empty or null selectedFields selects "*". Rows always come back ordered by the
            // [name] column.
            return db.findTable(string.Format(
                "select {0} from eap_viewset where {1} order by [name]",
                string.IsNullOrEmpty(selectedFields) ? "*" : selectedFields, strFilter));
        }
        #region IExportable 成员

        /// <summary>
        /// 获取导出视图
        /// </summary>
        /// <returns></returns>
        public IList FindExportList()
        {
            // Both arguments are empty. In the other FindList calls in this class the second
            // argument is the filter text, so no condition is given here.
            return Be.FindList(string.Empty, string.Empty);
        }

        #endregion

        #region 实体上下文运行时创建视图

        /// <summary>
        /// Runtime entry point. Menu type "1" produces list, card and search view sets. Menu type
        /// "2" produces voucher edit, list and search view sets. Any other value, including null,
        /// creates nothing. Each helper builds and creates its own view set independently, in the
        /// order shown.
        /// </summary>
        public void CreateByDtoInfo(DTOObjDTO dtoinfo)
        {
            string strMenuType = dtoinfo.GetDynamicFieldValue("menutype") as string;
            if (strMenuType == "1")
            {
                CreateListByDtoInfo(dtoinfo);
                CreateCardByDtoInfo(dtoinfo);
                CreateSearchByDtoInfo(dtoinfo);
            }
            else if (strMenuType == "2")
            {
                CreateVoucherByDtoInfo(dtoinfo);
                CreateVoucherListByDtoInfo(dtoinfo);
                CreateVoucherSearchByDtoInfo(dtoinfo);
            }
        }

        /// <summary>
        /// Builds the "&lt;menucode&gt;_list" view set for menu type "1". Its layout depends on the
        /// arch type code. Items come from two sources: the layout's own view parameters, filled
        /// from dynamic fields, and then the DTO access parameters built by GetDtoParam, which are
        /// resolved to ParameterType enum items by key name.
        /// </summary>
        private void CreateListByDtoInfo(DTOObjDTO dtoinfo)
        {
            ViewSetDTO viewSetDto = new ViewSetDTO();
            viewSetDto.ID = ObjectID.NewObjectID();

            //新建视图集
            string strmenucode = dtoinfo.GetDynamicFieldValue("menucode") as string;
            string strleftclassmenucode = dtoinfo.GetDynamicFieldValue("leftclassmenucode") as string;
            string listrelafield = dtoinfo.GetDynamicFieldValue("listrelafield") as string;
            string treeparentfield = dtoinfo.GetDynamicFieldValue("treeparentfield") as string;

            // For example, menucode "Dept" gives "Dept_list". A null menucode gives "_list",
            // because string concatenation treats null as empty.
            viewSetDto.Name = strmenucode + "_list";
            viewSetDto.Title = dtoinfo.Title;
            viewSetDto.Status = DTOStatus.New;
            string strSubSystemCode = dtoinfo.GetFieldValue("modulecode") as string;
            // The subsystem is looked up by code inside a fixed enum. GetEnumItem returns null
            // when no item's code matches, which leaves SubsystemCode null.
            viewSetDto.SubsystemCode = GetEnumItem("078E6AF3-105B-476D-8E08-8B8114EF3524", strSubSystemCode);
            viewSetDto.IDMenu = dtoinfo.GetDynamicFieldValue("menuid") as string;
            viewSetDto.IDDTOPackage = dtoinfo.IDPackage;

            string strarchtypecode = dtoinfo.GetDynamicFieldValue("archtypecode") as string;
            // Arch type codes 1–3 give the tree list layout and 4 gives the flat list layout. Any
            // other code gives "", so the parameter query below asks for parentID=''.
            viewSetDto.IDViewModule = GetListIdViewModuleByArchType(strarchtypecode);
            viewSetDto.ViewURL = dtoinfo.GetDynamicFieldValue("menuurl") as string;
            viewSetDto.ViewController = string.Empty;

            //新建视图集对应的视图参数集或者拓展属性集
            IViewParameterService service = ServiceFactory.getService(typeof(IViewParameterService)) as IViewParameterService;
            // Loads the view parameters defined under the chosen layout. The layout ID is
            // concatenated into the filter text.
            IList plist = service.FindList(string.Empty, "parentID='" + viewSetDto.IDViewModule + "'");

            foreach (ViewParameterDTO viewParamDto in plist)
            {
                ViewSetItemDTO viewsetItemDto = new ViewSetItemDTO();
                viewsetItemDto.ID = ObjectID.NewObjectID();
                viewsetItemDto.Status = DTOStatus.New;
                viewsetItemDto.Name = viewParamDto.Name;
                // Codes are upper-cased so that stored IDs in any case match the upper-case
                // literals. A parameter whose code matches no case keeps a null ParameterValue and
                // is not added at the test below.
                switch (viewParamDto.ParameterCode.Id.ToUpper())
                {
                    case "9CB1E186-281E-4122-A215-C879A9A98D7C":
                        viewsetItemDto.ParameterValue = dtoinfo.GetDynamicFieldValue("columnsetsolution") as string;
                        break;
                    case "5A1D58AD-3462-49B8-897D-E335F9BBB1AD":
                        viewsetItemDto.ParameterValue = dtoinfo.GetDynamicFieldValue("searchname") as string;
                        // When "searchname" is empty or missing, the entity's Name is used as the
                        // search name.
                        if (string.IsNullOrEmpty(viewsetItemDto.ParameterValue))
                        {
                            viewsetItemDto.ParameterValue = dtoinfo.Name;
                        }
                        break;
                    case "2459037C-69CC-40EA-8C36-91D3CCA74E78":
                        viewsetItemDto.ParameterValue = dtoinfo.GetDynamicFieldValue("vouchername") as string;
                        break;
                }
                viewsetItemDto.ParameterCode = viewParamDto.ParameterCode;
                if (viewsetItemDto.ParameterCode == null)
                    continue;
                viewsetItemDto.IDViewSet = viewSetDto.ID;
                viewsetItemDto.Memo = viewParamDto.ParameterCode.Name;
                // Only a null value excludes the item here, so a parameter filled with an empty
                // string is still added.
                if (viewsetItemDto.ParameterValue != null)
                {
                    viewSetDto.ViewSetItemDTOs.Add(viewsetItemDto);
                }
            }

            //拓展属性在末尾添加对应的DTO访问参数
            string strModuleAndDtoName= string.Empty;
            string leftclassentitycode = dtoinfo.GetDynamicFieldValue("leftclassentitycode") as string;
            // "1" when the entity has a left-class entity code, otherwise "0". GetDtoParam uses
            // this to choose between the LeftClassMenuCode and LeftClassMenuCode2 keys.
            string leftclassarchWithbtn = string.IsNullOrEmpty(leftclassentitycode) ? "0" : "1";

            // Only arch type "3" needs a tree DTO name. It is taken from "leftclassarchdtoname",
            // falling back to "leftclassentitycode". For other types it stays empty, and
            // GetDtoParam ignores it.
            if (strarchtypecode == "3")
            {
                strModuleAndDtoName = dtoinfo.GetDynamicFieldValue("leftclassarchdtoname") as string; ;
                if (string.IsNullOrEmpty(strModuleAndDtoName))
                {
                    strModuleAndDtoName = leftclassentitycode;
                }
            }

            // Worked example: arch type "2", entity "Dept", empty treeparentfield gives
            // ListDTOName=Dept, TreeParentField=idparent, ArchType=2. Each key is then added as
            // one item named after the key.
            Hashtable dtoParamItemDTOs = GetDtoParam(strarchtypecode,dtoinfo.Name, strModuleAndDtoName, strleftclassmenucode, leftclassarchWithbtn, listrelafield, treeparentfield);
            IEnumService enumservice = null;
            // Hashtable enumeration follows hash order, not insertion order, so these items are
            // appended in no fixed sequence.
            foreach (string pkey in dtoParamItemDTOs.Keys)
            {
                ViewSetItemDTO viewsetItemDto = new ViewSetItemDTO();
                viewsetItemDto.ID = Guid.NewGuid();
                viewsetItemDto.Status = DTOStatus.New;
                viewsetItemDto.Name = pkey;

                viewsetItemDto.ParameterValue = dtoParamItemDTOs[pkey] as string;
                // Keys with null or empty values are dropped before any enum lookup. For example,
                // arch type "3" with no tree DTO name loses its TreeDTOName item.
                if (string.IsNullOrEmpty(viewsetItemDto.ParameterValue))
                    continue;
                
                // The enum service is resolved only once, and only when at least one key has a
                // value.
                if (enumservice == null)
                {
                    enumservice = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
                }
                // The key doubles as the item name within the "ParameterType" enum. A key with no
                // matching enum item yields null and is skipped just below.
                viewsetItemDto.ParameterCode = enumservice.getEnumItembyEnumNameItemName("ParameterType", pkey);

                if (viewsetItemDto.ParameterCode == null)
                    continue;

                viewsetItemDto.IDViewSet = viewSetDto.ID;
                viewsetItemDto.Memo = pkey;
                viewSetDto.ViewSetItemDTOs.Add(viewsetItemDto);
            }

            //保存视图
            Create(viewSetDto);
        }
        /// <summary>
        /// 依据档案类型转换到列表视图布局ID
        /// </summary>
        /// <param name="archCode"></param>
        /// <returns></returns>
        private string GetListIdViewModuleByArchType(string archCode)
        {
            // Arch types "1", "2" and "3" share one list layout and "4" has its own. Any other
            // value, including null, returns an empty string. The first ID is the one AddDtoParams
            // and IsDtoParam test for the tree-list case.
            switch (archCode)
            {
                //单表档案、多树形单表档案、左右结构单表档案支持树形列表
                case "1":
                case "2":
                case "3":
                    return "302A7FFC-E8C5-4FAC-81DF-D4F2B102D75D";
                //单据支持平铺列表
                case "4":
                    return "F006534E-B234-4B03-9C4B-0200543C0A98";
            }

            return "";
        }

        /// <summary>
        /// Builds the "&lt;menucode&gt;_card" view set on a fixed layout. Of that layout's
        /// parameters, only the one filled from "vouchername" can get a value. A DTOName item
        /// carrying the entity name is then appended.
        /// </summary>
        private void CreateCardByDtoInfo(DTOObjDTO dtoinfo)
        {
            ViewSetDTO viewSetDto = new ViewSetDTO();
            viewSetDto.ID = ObjectID.NewObjectID();

            //新建视图集
            string strmenucode = dtoinfo.GetDynamicFieldValue("menucode") as string;
            viewSetDto.Name = strmenucode + "_card";
            viewSetDto.Title = dtoinfo.Title;
            viewSetDto.Status = DTOStatus.New;
            string strSubSystemCode = dtoinfo.GetDynamicFieldValue("modulecode") as string;
            viewSetDto.SubsystemCode = GetEnumItem("078E6AF3-105B-476D-8E08-8B8114EF3524", strSubSystemCode);
            viewSetDto.IDMenu = dtoinfo.GetFieldValue("menuid") as string;
            viewSetDto.IDDTOPackage = dtoinfo.IDPackage;
            // AddDtoParams and IsDtoParam test for this same layout ID when handling the DTOName
            // item during arch copies.
            viewSetDto.IDViewModule = "3A776A05-C253-4AFE-94D2-600F33D38FB9";
            viewSetDto.ViewURL = dtoinfo.GetDynamicFieldValue("menuurl") as string;
            viewSetDto.ViewController = string.Empty;
 
            //新建视图集对应的视图参数集或者拓展属性集
            string strmenutype = dtoinfo.GetDynamicFieldValue("menutype") as string;
            IViewParameterService service = ServiceFactory.getService(typeof(IViewParameterService)) as IViewParameterService;
            IList plist = service.FindList(string.Empty, "parentID='" + viewSetDto.IDViewModule + "'");

            foreach (ViewParameterDTO viewParamDto in plist)
            {
                ViewSetItemDTO viewsetItemDto = new ViewSetItemDTO();
                viewsetItemDto.ID = ObjectID.NewObjectID();
                viewsetItemDto.Status = DTOStatus.New;
                viewsetItemDto.Name = viewParamDto.Name;
                // Only one parameter code is filled here. Every other parameter keeps a null value
                // and is skipped at the emptiness test below.
                switch (viewParamDto.ParameterCode.Id.ToUpper())
                {
                    case "2459037C-69CC-40EA-8C36-91D3CCA74E78":
                        viewsetItemDto.ParameterValue = dtoinfo.GetDynamicFieldValue("vouchername") as string;
                        break;
                }
                // Parameters whose value is null or empty are not turned into items.
                if (string.IsNullOrEmpty(viewsetItemDto.ParameterValue))
                    continue;
                viewsetItemDto.ParameterCode = viewParamDto.ParameterCode;
                viewsetItemDto.IDViewSet = viewSetDto.ID;
                viewsetItemDto.Memo = viewParamDto.ParameterCode.Name;
            
                viewSetDto.ViewSetItemDTOs.Add(viewsetItemDto);
           
             }

            // The DTOName item is always built, but it is added only when the entity name is
            // non-empty.
            ViewSetItemDTO viewsetItemDto1 = new ViewSetItemDTO();
            viewsetItemDto1.ID = Guid.NewGuid();
            viewsetItemDto1.Status = DTOStatus.New;
            viewsetItemDto1.Name = "DTOName";
            viewsetItemDto1.ParameterValue = dtoinfo.Name;
            IEnumService enumservice = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
            // This enum item ID is the same parameter code that CopyArch overwrites with the new
            // entity name and that IsDtoParam reports for both the tree-list and card layouts.
            EnumItem enumitem = enumservice.getEnumItem("188EA9AF-F1F1-4E41-8BFD-5EED2D978A98");
            viewsetItemDto1.ParameterCode = enumitem;
            viewsetItemDto1.IDViewSet = viewSetDto.ID;
            viewsetItemDto1.Memo = enumitem.Name;
            if (!string.IsNullOrEmpty(viewsetItemDto1.ParameterValue))
            {
                viewSetDto.ViewSetItemDTOs.Add(viewsetItemDto1);
            }

            //保存视图
            Create(viewSetDto);
        }

        /// <summary>
        /// Builds the "&lt;menucode&gt;_search" view set on the search layout, which CopyVoucher
        /// also identifies as search. Only the search-name parameter is filled, falling back to the
        /// entity name, so it is present whenever the layout defines it and the entity has a name.
        /// </summary>
        private void CreateSearchByDtoInfo(DTOObjDTO dtoinfo)
        {
            ViewSetDTO viewSetDto = new ViewSetDTO();
            viewSetDto.ID = ObjectID.NewObjectID();

            //新建视图集
            string strmenucode = dtoinfo.GetDynamicFieldValue("menucode") as string;
            viewSetDto.Name = strmenucode + "_search";
            viewSetDto.Title = dtoinfo.Title;
            viewSetDto.Status = DTOStatus.New;
            string strSubSystemCode = dtoinfo.GetFieldValue("modulecode") as string;
            viewSetDto.SubsystemCode = GetEnumItem("078E6AF3-105B-476D-8E08-8B8114EF3524", strSubSystemCode);
            viewSetDto.IDMenu = dtoinfo.GetDynamicFieldValue("menuid") as string;
            viewSetDto.IDDTOPackage = dtoinfo.IDPackage;
            // Same layout ID as the voucher search view set, so both menu types create search
            // views on one layout.
            viewSetDto.IDViewModule = "1647DD4E-E4D2-4B19-874D-2E853619E9A0";
            viewSetDto.ViewURL = dtoinfo.GetDynamicFieldValue("menuurl") as string;
            viewSetDto.ViewController = string.Empty;

            //新建视图集对应的视图参数集或者拓展属性集
            IViewParameterService service = ServiceFactory.getService(typeof(IViewParameterService)) as IViewParameterService;
            IList plist = service.FindList(string.Empty, "parentID='" + viewSetDto.IDViewModule + "'");

            foreach (ViewParameterDTO viewParamDto in plist)
            {
                ViewSetItemDTO viewsetItemDto = new ViewSetItemDTO();
                viewsetItemDto.ID = ObjectID.NewObjectID();
                viewsetItemDto.Status = DTOStatus.New;
                viewsetItemDto.Name = viewParamDto.Name;
                switch (viewParamDto.ParameterCode.Id.ToUpper())
                {
                    case "5A1D58AD-3462-49B8-897D-E335F9BBB1AD":
                        viewsetItemDto.ParameterValue = dtoinfo.GetDynamicFieldValue("searchname") as string;
                        if (string.IsNullOrEmpty(viewsetItemDto.ParameterValue))
                        {
                            viewsetItemDto.ParameterValue = dtoinfo.Name;
                        }
                        break;
                }
                if (string.IsNullOrEmpty(viewsetItemDto.ParameterValue))
                    continue;
                viewsetItemDto.ParameterCode = viewParamDto.ParameterCode;
                viewsetItemDto.IDViewSet = viewSetDto.ID;
                viewsetItemDto.Memo = viewParamDto.ParameterCode.Name;

                viewSetDto.ViewSetItemDTOs.Add(viewsetItemDto);
          
            }

            //保存视图
            Create(viewSetDto);
        }

        /// <summary>
        /// Builds the "&lt;menucode&gt;_edit" view set on the layout that CopyVoucher treats as the
        /// edit layout. Four parameter codes can be filled: the voucher name, the column set
        /// solution, the search name (with no fallback to the entity name) and the entity name. A
        /// DTOName item follows, as in the card view set.
        /// </summary>
        private void CreateVoucherByDtoInfo(DTOObjDTO dtoinfo)
        {
            ViewSetDTO viewSetDto = new ViewSetDTO();
            viewSetDto.ID = ObjectID.NewObjectID();

            //新建视图集
            string strmenucode = dtoinfo.GetDynamicFieldValue("menucode") as string;
            viewSetDto.Name = strmenucode + "_edit";
            viewSetDto.Title = dtoinfo.Title;
            viewSetDto.Status = DTOStatus.New;
            string strSubSystemCode = dtoinfo.GetDynamicFieldValue("modulecode") as string;
            viewSetDto.SubsystemCode = GetEnumItem("078E6AF3-105B-476D-8E08-8B8114EF3524", strSubSystemCode);
            viewSetDto.IDMenu = dtoinfo.GetFieldValue("menuid") as string;
            viewSetDto.IDDTOPackage = dtoinfo.IDPackage;
            viewSetDto.IDViewModule = "B6D7170F-03BA-4F94-8E2D-CA861B8D7673";
            viewSetDto.ViewURL = dtoinfo.GetDynamicFieldValue("menuurl") as string;
            viewSetDto.ViewController = string.Empty;

            //新建视图集对应的视图参数集或者拓展属性集
            IViewParameterService service = ServiceFactory.getService(typeof(IViewParameterService)) as IViewParameterService;
            IList plist = service.FindList(string.Empty, "parentID='" + viewSetDto.IDViewModule + "'");

            foreach (ViewParameterDTO viewParamDto in plist)
            {
                ViewSetItemDTO viewsetItemDto = new ViewSetItemDTO();
                viewsetItemDto.ID = ObjectID.NewObjectID();
                viewsetItemDto.Status = DTOStatus.New;
                viewsetItemDto.Name = viewParamDto.Name;
                switch (viewParamDto.ParameterCode.Id.ToUpper())
                {
                    case "2459037C-69CC-40EA-8C36-91D3CCA74E78":
                        viewsetItemDto.ParameterValue = dtoinfo.GetDynamicFieldValue("vouchername") as string;
                        break;
                    case "9CB1E186-281E-4122-A215-C879A9A98D7C":
                        // The dynamic field key here is written "columnsetSolution"; the list
                        // creators use "columnsetsolution".
                        viewsetItemDto.ParameterValue = dtoinfo.GetDynamicFieldValue("columnsetSolution") as string;
                        break;
                    case "5A1D58AD-3462-49B8-897D-E335F9BBB1AD":
                        viewsetItemDto.ParameterValue = dtoinfo.GetDynamicFieldValue("searchname") as string;
                        break;
                    case "3EFED776-EBCD-4AF9-BA94-680865E283A7":
                        // This code is filled with the entity name directly, so it is kept
                        // whenever the entity has a non-empty name.
                        viewsetItemDto.ParameterValue = dtoinfo.Name;
                        break;
                }
                if (string.IsNullOrEmpty(viewsetItemDto.ParameterValue))
                    continue;
                viewsetItemDto.ParameterCode = viewParamDto.ParameterCode;
                viewsetItemDto.IDViewSet = viewSetDto.ID;
                viewsetItemDto.Memo = viewParamDto.ParameterCode.Name;

                viewSetDto.ViewSetItemDTOs.Add(viewsetItemDto);
            
            }

            // Same DTOName item as in CreateCardByDtoInfo, built from the same enum item and added
            // only when the entity name is non-empty.
            ViewSetItemDTO viewsetItemDto1 = new ViewSetItemDTO();
            viewsetItemDto1.ID = Guid.NewGuid();
            viewsetItemDto1.Status = DTOStatus.New;
            viewsetItemDto1.Name = "DTOName";
            viewsetItemDto1.ParameterValue = dtoinfo.Name;
            IEnumService enumservice = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
            EnumItem enumitem = enumservice.getEnumItem("188EA9AF-F1F1-4E41-8BFD-5EED2D978A98");
            viewsetItemDto1.ParameterCode = enumitem;
            viewsetItemDto1.IDViewSet = viewSetDto.ID;
            viewsetItemDto1.Memo = enumitem.Name;
            if (!string.IsNullOrEmpty(viewsetItemDto1.ParameterValue))
            {
                viewSetDto.ViewSetItemDTOs.Add(viewsetItemDto1);
            }

            //保存视图
            Create(viewSetDto);
        }

        /// <summary>
        /// Builds the voucher "&lt;menucode&gt;_list" view set on the layout that CopyVoucher
        /// treats as the list layout. Only the column set and search-name codes are considered, and
        /// a DTOName item is appended. It shares its name pattern with the arch list view set.
        /// </summary>
        private void CreateVoucherListByDtoInfo(DTOObjDTO dtoinfo)
        {
            ViewSetDTO viewSetDto = new ViewSetDTO();
            viewSetDto.ID = ObjectID.NewObjectID();

            //新建视图集
            string strmenucode = dtoinfo.GetDynamicFieldValue("menucode") as string;
            viewSetDto.Name = strmenucode + "_list";
            viewSetDto.Title = dtoinfo.Title;
            viewSetDto.Status = DTOStatus.New;
            string strSubSystemCode = dtoinfo.GetFieldValue("modulecode") as string;
            viewSetDto.SubsystemCode = GetEnumItem("078E6AF3-105B-476D-8E08-8B8114EF3524", strSubSystemCode);
            viewSetDto.IDMenu = dtoinfo.GetDynamicFieldValue("menuid") as string;
            viewSetDto.IDDTOPackage = dtoinfo.IDPackage;
            viewSetDto.IDViewModule = "2996A66C-92FB-42DE-96A6-0FCD3639FAA2";
            viewSetDto.ViewURL = dtoinfo.GetDynamicFieldValue("menuurl") as string;
            viewSetDto.ViewController = string.Empty;

            //新建视图集对应的视图参数集或者拓展属性集
            IViewParameterService service = ServiceFactory.getService(typeof(IViewParameterService)) as IViewParameterService;
            IList plist = service.FindList(string.Empty, "parentID='" + viewSetDto.IDViewModule + "'");

            foreach (ViewParameterDTO viewParamDto in plist)
            {
                ViewSetItemDTO viewsetItemDto = new ViewSetItemDTO();
                viewsetItemDto.ID = ObjectID.NewObjectID();
                viewsetItemDto.Status = DTOStatus.New;
                viewsetItemDto.Name = viewParamDto.Name;
                switch (viewParamDto.ParameterCode.Id.ToUpper())
                {
                    case "9CB1E186-281E-4122-A215-C879A9A98D7C":
                        viewsetItemDto.ParameterValue = dtoinfo.GetDynamicFieldValue("columnsetsolution") as string;
                        break;
                    case "5A1D58AD-3462-49B8-897D-E335F9BBB1AD":
                        // The search name is assigned only to a parameter named "searchName",
                        // compared without case. Other parameters with this code keep a null value
                        // and are dropped at the null test below.
                        if (string.Compare(viewParamDto.Name, "searchName", true) == 0)
                        {
                            viewsetItemDto.ParameterValue = dtoinfo.GetDynamicFieldValue("searchname") as string;
                        }
                        break;
                    default:
                        // In C#, continue inside a switch continues the enclosing foreach, so
                        // parameters with any other code are skipped entirely.
                        continue;
                }
                viewsetItemDto.ParameterCode = viewParamDto.ParameterCode;
                if (viewsetItemDto.ParameterCode == null)
                    continue;
                viewsetItemDto.IDViewSet = viewSetDto.ID;
                viewsetItemDto.Memo = viewParamDto.ParameterCode.Name;
                // As in the arch list view set, only a null value excludes the item, and an empty
                // string from "columnsetsolution" is still added.
                if (viewsetItemDto.ParameterValue != null)
                {
                    viewSetDto.ViewSetItemDTOs.Add(viewsetItemDto);
                }
            }

            ViewSetItemDTO viewsetItemDto1 = new ViewSetItemDTO();
            viewsetItemDto1.ID = Guid.NewGuid();
            viewsetItemDto1.Status = DTOStatus.New;
            viewsetItemDto1.Name = "DTOName";
            viewsetItemDto1.ParameterValue = dtoinfo.Name;
            IEnumService enumservice = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
            EnumItem enumitem = enumservice.getEnumItem("188EA9AF-F1F1-4E41-8BFD-5EED2D978A98");
            viewsetItemDto1.ParameterCode = enumitem;
            viewsetItemDto1.IDViewSet = viewSetDto.ID;
            viewsetItemDto1.Memo = enumitem.Name;
            if (!string.IsNullOrEmpty(viewsetItemDto1.ParameterValue))
            {
                viewSetDto.ViewSetItemDTOs.Add(viewsetItemDto1);
            }

            //保存视图
            Create(viewSetDto);
        }

        /// <summary>
        /// Builds the voucher "&lt;menucode&gt;_search" view set on the shared search layout. Only
        /// a parameter named "searchName" gets the "searchname" field, with no fallback to the
        /// entity name, so an entity without that field yields a view set with no items.
        /// </summary>
        private void CreateVoucherSearchByDtoInfo(DTOObjDTO dtoinfo)
        {
            ViewSetDTO viewSetDto = new ViewSetDTO();
            viewSetDto.ID = ObjectID.NewObjectID();

            //新建视图集
            string strmenucode = dtoinfo.GetDynamicFieldValue("menucode") as string;
            viewSetDto.Name = strmenucode + "_search";
            viewSetDto.Title = dtoinfo.Title;
            viewSetDto.Status = DTOStatus.New;
            string strSubSystemCode = dtoinfo.GetFieldValue("modulecode") as string;
            viewSetDto.SubsystemCode = GetEnumItem("078E6AF3-105B-476D-8E08-8B8114EF3524", strSubSystemCode);
            viewSetDto.IDMenu = dtoinfo.GetDynamicFieldValue("menuid") as string;
            viewSetDto.IDDTOPackage = dtoinfo.IDPackage;
            viewSetDto.IDViewModule = "1647DD4E-E4D2-4B19-874D-2E853619E9A0";
            viewSetDto.ViewURL = dtoinfo.GetDynamicFieldValue("menuurl") as string;
            viewSetDto.ViewController = string.Empty;

            //新建视图集对应的视图参数集或者拓展属性集
            IViewParameterService service = ServiceFactory.getService(typeof(IViewParameterService)) as IViewParameterService;
            IList plist = service.FindList(string.Empty, "parentID='" + viewSetDto.IDViewModule + "'");

            foreach (ViewParameterDTO viewParamDto in plist)
            {
                ViewSetItemDTO viewsetItemDto = new ViewSetItemDTO();
                viewsetItemDto.ID = ObjectID.NewObjectID();
                viewsetItemDto.Status = DTOStatus.New;
                viewsetItemDto.Name = viewParamDto.Name;
                switch (viewParamDto.ParameterCode.Id.ToUpper())
                {
                    case "5A1D58AD-3462-49B8-897D-E335F9BBB1AD":
                        if (string.Compare(viewParamDto.Name, "searchName", true) == 0)
                        {
                            viewsetItemDto.ParameterValue = dtoinfo.GetDynamicFieldValue("searchname") as string;
                        }
                        break;
                }
                if (string.IsNullOrEmpty(viewsetItemDto.ParameterValue))
                    continue;
                viewsetItemDto.ParameterCode = viewParamDto.ParameterCode;
                viewsetItemDto.IDViewSet = viewSetDto.ID;
                viewsetItemDto.Memo = viewParamDto.ParameterCode.Name;

                viewSetDto.ViewSetItemDTOs.Add(viewsetItemDto);
            }

            //保存视图
            Create(viewSetDto);
        }

        #endregion

        #region 功能范围

        /// <summary>
        /// Dispatches on the menu type code: "1" copies arch view sets and "2" copies voucher view
        /// sets. Any other code copies nothing and returns false. Both helpers return true once
        /// their loop finishes.
        /// </summary>
        public bool Copy(ParamContext pc)
        {
            bool isSucc = false;
            if (pc.MenuType.Code == "1")
            {
                isSucc = CopyArch(pc);
            }
            else if (pc.MenuType.Code == "2")
            {
                isSucc = CopyVoucher(pc);
            }
            return isSucc;
        }

        /// <summary>
        /// Clones every view set of the original menu onto the new menu and entity. Each item is
        /// repointed and its value overridden from pc where a matching key exists. AddDtoParams
        /// then rebuilds the DTO access items, and the clone is passed to viewsetService.Create.
        /// The checks below throw with messages before any query runs.
        /// </summary>
        private bool CopyArch(ParamContext pc)
        {
            if (pc == null)
                throw new Exception("传递的ParamContext参数上下文为空！");
            if (pc.Menudto == null)
                throw new Exception("新创建的菜单不存在！");
            if (pc.Dtoobjdto == null)
                throw new Exception("新创建的实体不存在！");
            VoucherInfo sourceVoucherInfo = pc.SourceVoucherInfo;
            MenuInfoDTO originalMenuDto = pc.CopyOriginalMenuDto;
            if (originalMenuDto == null)
                throw new Exception("在页面设置的复制中，" + sourceVoucherInfo.Name + "对应的菜单不存在！");

            IViewSetService viewsetService = ServiceFactory.getService(typeof(IViewSetService)) as IViewSetService;
            // Loads the source menu's view sets by its menu ID.
            IList viewSetDTOs = viewsetService.FindList(string.Empty, "idmenu='" + originalMenuDto.ID.ToString() + "'");
            for (int i = 0; i < viewSetDTOs.Count; i++)
            {
                ViewSetDTO viewSetDTO = viewSetDTOs[i] as ViewSetDTO;

                ViewSetDTO copydto = viewSetDTO.Clone() as ViewSetDTO;

                copydto.ID = Guid.NewGuid().ToString();
                copydto.Status = DTOStatus.New;
                // The new name keeps only the second '_' segment of the old one. With menu code
                // "Emp", "Dept_list" becomes "Emp_list" and "A_B_card" becomes "Emp_B". A name
                // without '_' such as "Dept" falls to the else branch and becomes "Emp_0", using
                // the loop index.
                string[] numbers = copydto.Name.Split('_');
                if (numbers != null && numbers.Length > 1)
                {
                    copydto.Name = pc.Menudto.Code + "_" + numbers[1];
                }
                else
                {
                    copydto.Name = pc.Menudto.Code + "_" + i;
                }
                copydto.IDMenu = pc.Menudto.ID;
                copydto.Title = pc.Menudto.Name;
                copydto.IDDTOPackage = pc.Dtoobjdto.IDPackage;
                // The subsystem is looked up from pc.ModuleCode in the same enum the create
                // methods use.
                copydto.SubsystemCode = GetEnumItem("078E6AF3-105B-476D-8E08-8B8114EF3524", pc.ModuleCode);
                copydto.ViewURL = pc.Menudto.RequestUrl;

                bool hasError = false;
                for (int j = 0; j < copydto.ViewSetItemDTOs.Count; j++)
                {
                    // A null ParameterCode becomes "", which matches none of the comparisons
                    // below. The item is still repointed and given a new ID.
                    string pID = copydto.ViewSetItemDTOs[j].ParameterCode == null ? "" : copydto.ViewSetItemDTOs[j].ParameterCode.Id;
                    // When an arch type is set, items that IsDtoParam reports are left untouched
                    // here: their ID, IDViewSet and Status stay as cloned. AddDtoParams is
                    // expected to replace them with freshly built items.
                    if (pc.ArchType != null && IsDtoParam(pID, "" + copydto.IDViewModule))
                    {
                        continue;
                    }

                    copydto.ViewSetItemDTOs[j].IDViewSet = copydto.ID;
                    copydto.ViewSetItemDTOs[j].Status = DTOStatus.New;

                    if (string.Compare(pID, "9CB1E186-281E-4122-A215-C879A9A98D7C", true) == 0)
                    {
                        // Per-item overrides are keyed by the source item's ID. For example, an
                        // item with ID X is overridden from "columnsetsolution_X". When the key is
                        // absent, the cloned value stays.
                        if (pc.DynamicPropertys.ContainsKey("columnsetsolution_" + copydto.ViewSetItemDTOs[j].ID))
                        {
                            copydto.ViewSetItemDTOs[j].ParameterValue = pc.DynamicPropertys["columnsetsolution_" + copydto.ViewSetItemDTOs[j].ID] as string;
                        }
                    }
                    else if (string.Compare(pID, "5A1D58AD-3462-49B8-897D-E335F9BBB1AD", true) == 0)
                    {
                        if (pc.DynamicPropertys.ContainsKey("searchname_" + copydto.ViewSetItemDTOs[j].ID))
                        {
                            copydto.ViewSetItemDTOs[j].ParameterValue = pc.DynamicPropertys["searchname_" + copydto.ViewSetItemDTOs[j].ID] as string;
                        }
                    }
                    else if (string.Compare(pID, "188EA9AF-F1F1-4E41-8BFD-5EED2D978A98", true) == 0)
                    {
                        // The DTO name parameter always takes the new entity's name, with no
                        // lookup in pc.
                        copydto.ViewSetItemDTOs[j].ParameterValue = pc.Dtoobjdto.Name;
                    }
                    else if (string.Compare(pID, "2459037C-69CC-40EA-8C36-91D3CCA74E78", true) == 0)
                    {
                        // The voucher name override uses a single "templateName" key, not a
                        // per-item key, so every item with this code gets the same value.
                        if (pc.DynamicPropertys.ContainsKey("templateName"))
                        {
                            copydto.ViewSetItemDTOs[j].ParameterValue = pc.DynamicPropertys["templateName"] as string;
                        }
                    }

                    // The new ID is assigned last because the override keys above are built from
                    // the source item's ID. Renewing it earlier would make those lookups miss.
                    copydto.ViewSetItemDTOs[j].ID = Guid.NewGuid().ToString();
                }

                //增加新增参数
                AddDtoParams(pc, copydto);

                copydto.ViewController = string.Empty;
                viewsetService.Create(copydto);
            }

            return true;
        }

        /// <summary>
        /// Same validation and renaming as CopyArch, but only three layouts are handled: edit, list
        /// and search, as marked below. A view set on any other layout is renamed in memory but
        /// never created. Overrides here use plain keys such as "searchname", not per-item keys,
        /// and the result is saved through this class's own Create.
        /// </summary>
        private bool CopyVoucher(ParamContext pc)
        {
            if (pc == null)
                throw new Exception("传递的ParamContext参数上下文为空！");
            if (pc.Menudto == null)
                throw new Exception("新创建的菜单不存在！");
            if (pc.Dtoobjdto == null)
                throw new Exception("新创建的实体不存在！");
            VoucherInfo sourceVoucherInfo = pc.SourceVoucherInfo;
            MenuInfoDTO originalMenuDto = pc.CopyOriginalMenuDto;
            if (originalMenuDto == null)
                throw new Exception("在页面设置的复制中，" + sourceVoucherInfo.Name + "对应的菜单不存在！");

            IViewSetService viewsetService = ServiceFactory.getService(typeof(IViewSetService)) as IViewSetService;
            IList viewSetDTOs = viewsetService.FindList(string.Empty, "idmenu='" + originalMenuDto.ID.ToString() + "'");

            for (int i = 0; i < viewSetDTOs.Count; i++)
            {
                ViewSetDTO viewSetDTO = viewSetDTOs[i] as ViewSetDTO;

                ViewSetDTO copydto = viewSetDTO.Clone() as ViewSetDTO;
                copydto.ID = Ufida.T.EAP.Domains.ObjectID.NewObjectID();
                copydto.Status = DTOStatus.New;
                string[] numbers = copydto.Name.Split('_');
                if (numbers != null && numbers.Length > 1)
                {
                    copydto.Name = pc.Menudto.Code + "_" + numbers[1];
                }
                else
                {
                    copydto.Name = pc.Menudto.Code + "_" + i;
                }
                copydto.IDMenu = pc.Menudto.ID;
                copydto.Title = pc.Menudto.Name;
                copydto.IDDTOPackage = pc.Dtoobjdto.IDPackage;
                copydto.SubsystemCode = GetEnumItem("078E6AF3-105B-476D-8E08-8B8114EF3524", pc.ModuleCode);
                copydto.ViewURL = pc.Menudto.RequestUrl;
                copydto.ViewController = string.Empty;

                // Holds the dynamic property key for the current case and is reassigned in each
                // case that uses it.
                string strDynamicPropertyName = string.Empty;

                //edit视图布局
                if (string.Compare(copydto.IDViewModule.ToString(), "B6D7170F-03BA-4F94-8E2D-CA861B8D7673", true) == 0)
                {
                    foreach (ViewSetItemDTO viewsetitemDto in copydto.ViewSetItemDTOs)
                    {
                        string strKey = viewsetitemDto.ParameterCode.Id.ToUpper();
                        switch (strKey)
                        {
                            case "2459037C-69CC-40EA-8C36-91D3CCA74E78":
                                if (pc.DynamicPropertys.ContainsKey("templateName"))
                                {
                                    viewsetitemDto.ParameterValue = pc.DynamicPropertys["templateName"] as string;
                                }
                                break;
                            case "9CB1E186-281E-4122-A215-C879A9A98D7C":
                                strDynamicPropertyName = "columnsetsolution";
                                if (pc.DynamicPropertys.ContainsKey(strDynamicPropertyName))
                                {
                                    viewsetitemDto.ParameterValue = pc.DynamicPropertys[strDynamicPropertyName] as string;
                                }
                                break;
                            case "5A1D58AD-3462-49B8-897D-E335F9BBB1AD":
                                strDynamicPropertyName = "searchname";
                                if (pc.DynamicPropertys.ContainsKey(strDynamicPropertyName))
                                {
                                    viewsetitemDto.ParameterValue = pc.DynamicPropertys[strDynamicPropertyName] as string;
                                }
                                break;
                            case "3EFED776-EBCD-4AF9-BA94-680865E283A7":
                                viewsetitemDto.ParameterValue = pc.Dtoobjdto.Name;
                                break;
                            // Items with any other code skip the three lines after the switch, so
                            // they keep their cloned ID, IDViewSet and Status.
                            default:
                                continue;
                        }
                        viewsetitemDto.IDViewSet = copydto.ID;
                        viewsetitemDto.ID = ObjectID.NewObjectID();
                        viewsetitemDto.Status = DTOStatus.New;
                    }

                    // The edit and list layouts get an extra DTOName item carrying the new entity
                    // name. The search layout does not.
                    ViewSetItemDTO viewsetItemDto1 = new ViewSetItemDTO();
                    viewsetItemDto1.ID = ObjectID.NewObjectID();
                    viewsetItemDto1.Status = DTOStatus.New;
                    viewsetItemDto1.Name = "DTOName";
                    viewsetItemDto1.ParameterValue = pc.Dtoobjdto.Name;
                    IEnumService enumservice = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
                    EnumItem enumitem = enumservice.getEnumItem("188EA9AF-F1F1-4E41-8BFD-5EED2D978A98");
                    viewsetItemDto1.ParameterCode = enumitem;
                    viewsetItemDto1.IDViewSet = copydto.ID;
                    viewsetItemDto1.Memo = enumitem.Name;
                    if (!string.IsNullOrEmpty(viewsetItemDto1.ParameterValue))
                    {
                        copydto.ViewSetItemDTOs.Add(viewsetItemDto1);
                    }
                    // This calls the class's inherited Create, whereas CopyArch calls Create on
                    // the resolved IViewSetService.
                    Create(copydto);
                }
                //list视图布局
                else if (string.Compare(copydto.IDViewModule.ToString(), "2996A66C-92FB-42DE-96A6-0FCD3639FAA2", true) == 0)
                {
                    foreach (ViewSetItemDTO viewsetitemDto in copydto.ViewSetItemDTOs)
                    {
                        string strKey = viewsetitemDto.ParameterCode.Id.ToUpper();
                        switch (strKey)
                        {
                            case "9CB1E186-281E-4122-A215-C879A9A98D7C":
                                strDynamicPropertyName = "columnsetsolution";
                                if (pc.DynamicPropertys.ContainsKey(strDynamicPropertyName))
                                {
                                    viewsetitemDto.ParameterValue = pc.DynamicPropertys[strDynamicPropertyName] as string;
                                }
                                break;
                            case "5A1D58AD-3462-49B8-897D-E335F9BBB1AD":
                                strDynamicPropertyName = "searchname";
                                if (pc.DynamicPropertys.ContainsKey(strDynamicPropertyName))
                                {
                                    viewsetitemDto.ParameterValue = pc.DynamicPropertys[strDynamicPropertyName] as string;
                                }
                                break;
                            default:
                                continue;
                        }
                        viewsetitemDto.IDViewSet = copydto.ID;
                        viewsetitemDto.ID = ObjectID.NewObjectID();
                        viewsetitemDto.Status = DTOStatus.New;
                    }

                    ViewSetItemDTO viewsetItemDto1 = new ViewSetItemDTO();
                    viewsetItemDto1.ID = ObjectID.NewObjectID();
                    viewsetItemDto1.Status = DTOStatus.New;
                    viewsetItemDto1.Name = "DTOName";
                    viewsetItemDto1.ParameterValue = pc.Dtoobjdto.Name;
                    IEnumService enumservice = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
                    EnumItem enumitem = enumservice.getEnumItem("188EA9AF-F1F1-4E41-8BFD-5EED2D978A98");
                    viewsetItemDto1.ParameterCode = enumitem;
                    viewsetItemDto1.IDViewSet = copydto.ID;
                    viewsetItemDto1.Memo = enumitem.Name;
                    if (!string.IsNullOrEmpty(viewsetItemDto1.ParameterValue))
                    {
                        copydto.ViewSetItemDTOs.Add(viewsetItemDto1);
                    }
                    // Same closing steps as the edit branch: a DTOName item is added when the
                    // entity name is non-empty, and the clone is created.
                    Create(copydto);
                }
                //search视图布局
                else if (string.Compare(copydto.IDViewModule.ToString(), "1647DD4E-E4D2-4B19-874D-2E853619E9A0", true) == 0)
                {
                    foreach (ViewSetItemDTO viewsetitemDto in copydto.ViewSetItemDTOs)
                    {
                        string strKey = viewsetitemDto.ParameterCode.Id.ToUpper();
                        switch (strKey)
                        {
                            case "5A1D58AD-3462-49B8-897D-E335F9BBB1AD":
                                strDynamicPropertyName = "searchname";
                                if (pc.DynamicPropertys.ContainsKey(strDynamicPropertyName))
                                {
                                    viewsetitemDto.ParameterValue = pc.DynamicPropertys[strDynamicPropertyName] as string;
                                }
                                break;
                            default:
                                continue;
                        }
                        viewsetitemDto.IDViewSet = copydto.ID;
                        viewsetitemDto.ID = ObjectID.NewObjectID();
                        viewsetitemDto.Status = DTOStatus.New;
                    }
                    // The search layout is created with only its search-name item repointed.
                    Create(copydto);
                }

            }
            return true;
        }

        /// <summary>
        /// Indexes the clone's existing items by lower-cased parameter code ID. When two items
        /// share a code, the first one stays in the index. For the tree-list layout it regenerates
        /// the DTO access items through GetDtoParam. For the card layout it regenerates the DTOName
        /// item. In both cases a same-code existing item is swapped for the new one, and only when
        /// an arch type is set. Other layouts are left unchanged.
        /// </summary>
        private void AddDtoParams(ParamContext pc, ViewSetDTO newdto)
        {
            //复制dto访问参数
            Hashtable oldParamHash = new Hashtable();
            foreach (ViewSetItemDTO item in newdto.ViewSetItemDTOs)
            {
                // Lower-casing makes the later lookups by code insensitive to case.
                string pId = item.ParameterCode.Id.ToLower();
                if (!oldParamHash.Contains(pId))
                {
                    oldParamHash.Add(pId, item);
                }
            }

            if (pc.ArchType != null && string.Compare("" + newdto.IDViewModule, "302A7FFC-E8C5-4FAC-81DF-D4F2B102D75D", true) == 0)
            {
                string leftclasscode = pc.LeftClassMenuDto == null ? string.Empty : pc.LeftClassMenuDto.Code;
                string strarchtypecode = pc.ArchType == null ? string.Empty : pc.ArchType.Code;

                string leftArchDtoName = string.Empty;
                string leftclassarchWithbtn = string.Empty;
                string strListrelaField = pc.ListRelaField;
                string strTreeparentField = pc.TreeParentField;
                // For arch type "3" with the button flag "1", names are derived from the new
                // objects. Entity "Emp" and menu code "E01" give "EmpClass" and "E01Class". With
                // any other flag, the supplied left-class DTO name and the left-class menu's code
                // are used. For other arch types the flag stays "", which GetDtoParam does not
                // read.
                if (strarchtypecode == "3")
                {
                    if (pc.LeftClassArchWithBtn == "1")
                    {
                        leftArchDtoName = pc.Dtoobjdto.Name + "Class";
                        leftclasscode = pc.Menudto.Code + "Class";
                    }
                    else
                    {
                        leftArchDtoName = pc.LeftClassArchDtoName;
                    }
                    leftclassarchWithbtn = pc.LeftClassArchWithBtn;
                }
                // Uses the same key set as the runtime list creator, so copied and created list
                // views carry the same kinds of DTO access items.
                Hashtable dtoParamItemDTOs = GetDtoParam(pc.ArchType.Code, pc.Dtoobjdto.Name, leftArchDtoName, leftclasscode, leftclassarchWithbtn,strListrelaField,strTreeparentField);
                foreach (string pkey in dtoParamItemDTOs.Keys)
                {
                    ViewSetItemDTO viewsetItemDto = new ViewSetItemDTO();
                    viewsetItemDto.ID = Guid.NewGuid();
                    viewsetItemDto.Status = DTOStatus.New;
                    viewsetItemDto.Name = pkey;
                    viewsetItemDto.ParameterValue = dtoParamItemDTOs[pkey] as string;

                    IEnumService enumservice = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
                    // Each key is resolved to the ParameterType enum item of the same name.
                    viewsetItemDto.ParameterCode = enumservice.getEnumItembyEnumNameItemName("ParameterType", pkey);

                    viewsetItemDto.IDViewSet = newdto.ID;
                    viewsetItemDto.Memo = pkey;
                    // An empty generated value neither adds an item nor removes the cloned one
                    // with that code.
                    if (!string.IsNullOrEmpty(viewsetItemDto.ParameterValue))
                    {
                        string strid=viewsetItemDto.ParameterCode.Id.ToLower();
                        if (oldParamHash.Contains(strid))
                        {
                            // Removal is by the indexed item reference, so the fresh item takes
                            // the old one's place at the end of the list.
                            newdto.ViewSetItemDTOs.Remove(oldParamHash[strid] as ViewSetItemDTO);
                        }

                        newdto.ViewSetItemDTOs.Add(viewsetItemDto);
                    }
                }
            }
            else
            {
                // Card layout: only the DTOName item is regenerated, with the new entity name,
                // replacing any cloned item with the same code.
                if (pc.ArchType != null && string.Compare("" + newdto.IDViewModule, "3A776A05-C253-4AFE-94D2-600F33D38FB9", true) == 0)
                {
                    ViewSetItemDTO viewsetItemDto1 = new ViewSetItemDTO();
                    viewsetItemDto1.ID = Guid.NewGuid();
                    viewsetItemDto1.Status = DTOStatus.New;
                    viewsetItemDto1.Name = "DTOName";
                    viewsetItemDto1.ParameterValue = pc.Dtoobjdto.Name;
                    IEnumService enumservice = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
                    EnumItem enumitem = enumservice.getEnumItem("188EA9AF-F1F1-4E41-8BFD-5EED2D978A98");
                    viewsetItemDto1.ParameterCode = enumitem;
                    viewsetItemDto1.IDViewSet = newdto.ID;
                    viewsetItemDto1.Memo = enumitem.Name;
                    if (!string.IsNullOrEmpty(viewsetItemDto1.ParameterValue))
                    {
                        string strid = viewsetItemDto1.ParameterCode.Id.ToLower();
                        if (oldParamHash.Contains(strid))
                        {
                            newdto.ViewSetItemDTOs.Remove(oldParamHash[strid] as ViewSetItemDTO);
                        }
                        newdto.ViewSetItemDTOs.Add(viewsetItemDto1);
                    }
                }
            }
        }

        /// <summary>
        /// 是否参数需要用户输入
        /// 不需要
        /// 参数ID、其他上下文参数、DTO名称参数
        /// </summary>
        /// <returns></returns>
        private bool IsDtoParam(string paramid, string IdViewModule)
        {
            bool retVal = false;

            if (string.Compare(IdViewModule, "302A7FFC-E8C5-4FAC-81DF-D4F2B102D75D", true) == 0)
            {
                if (string.Compare(paramid, "188EA9AF-F1F1-4E41-8BFD-5EED2D978A98", true) == 0)
                {
                    retVal = true;
                }
                else if (string.Compare(paramid, "AB26152A-722B-4D52-B702-962708039356", true) == 0)
                {
                    retVal = true;
                }
                else if (string.Compare(paramid, "3917472C-2E4B-4688-8B7C-ECC48743AF48", true) == 0)
                {
                    retVal = true;
                }
            }
            else if (string.Compare(IdViewModule, "3A776A05-C253-4AFE-94D2-600F33D38FB9", true) == 0)
            {
                if (string.Compare(paramid, "188EA9AF-F1F1-4E41-8BFD-5EED2D978A98", true) == 0)
                {
                    retVal = true;
                }
            }

            return retVal;
        }

        /// <summary>
        /// 构造DTO访问相关参数
        /// </summary>
        /// <param name="DtoName"></param>
        /// <param name="ClassDtoName"></param>
        /// <param name="LeftClassMenuCode"></param>
        /// <returns></returns>
        private Hashtable GetDtoParam(string archtypeCode, string dtoname ,string classdtoname, string leftclassmenucode, string leftclassarchwithbtn, string listRelaField, string treeparentfield)
        {
            Hashtable hashDtoParams = new Hashtable();
            if (archtypeCode == "1")
            {
                hashDtoParams.Add("DTOName", dtoname);
                hashDtoParams.Add("ArchType", "1");
            }
            else if (archtypeCode == "2")
            {
                hashDtoParams.Add("ListDTOName", dtoname);
                // A missing tree parent field defaults to "idparent".
                if (string.IsNullOrEmpty(treeparentfield))
                {
                    hashDtoParams.Add("TreeParentField", "idparent");
                }
                else
                {
                    hashDtoParams.Add("TreeParentField", treeparentfield);
                }
                hashDtoParams.Add("ArchType", "2");
            }
            else if (archtypeCode == "3")
            {
                hashDtoParams.Add("TreeDTOName", classdtoname);
                hashDtoParams.Add("ListDTOName", dtoname);
                // Only the exact value "1" selects LeftClassMenuCode. "0", "" or null select
                // LeftClassMenuCode2.
                if (leftclassarchwithbtn == "1")
                {
                    hashDtoParams.Add("LeftClassMenuCode", leftclassmenucode);
                }
                else
                {
                    hashDtoParams.Add("LeftClassMenuCode2", leftclassmenucode);
                }
                // A missing list relation field defaults to "idClassArchClass".
                if (string.IsNullOrEmpty(listRelaField))
                {
                    hashDtoParams.Add("ListRelaField", "idClassArchClass");
                }
                else
                {
                    hashDtoParams.Add("ListRelaField", listRelaField);
                }

                hashDtoParams.Add("LeftClassArchWithBtn", leftclassarchwithbtn);
                hashDtoParams.Add("ArchType", "3");
            }
            else if (archtypeCode == "4")
            {
                hashDtoParams.Add("DTOName", dtoname);
                hashDtoParams.Add("ArchType", "4");
            }
            return hashDtoParams;
        }

        /// <summary>
        /// Fetches the items of the given enum with GetEnumItems(enumid, 0) and returns the first
        /// whose Code equals code, ignoring case. It returns null when nothing matches, including
        /// when the enum has no items.
        /// </summary>
        private EnumItem GetEnumItem(string enumid, string code)
        {
            IEnumService svr = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
            EnumItem[] eis = svr.GetEnumItems(enumid, 0);

            foreach (EnumItem ei in eis)
            {
                if (string.Compare(ei.Code, code, true) == 0)
                {
                    return ei;
                }
            }
            return null;
        }

        #endregion

        public ViewSetBP()
        {
        }
    }
}
