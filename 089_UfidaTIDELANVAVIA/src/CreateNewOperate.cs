/*
 * Builds a new menu entry and its backing metadata from a menu generated by a menu template. The
 * constructor loads the source menu by code and fills a ParamContext from the original menu's
 * dynamic fields. It then clones the source menu into a new menu with its own ID, code, name and
 * request URL, and adds any type-specific data. Create() then saves the menu and fills a
 * CreateNewDTO record from the context. It asks IProcessService to create the DTO, table and
 * archive or voucher; on failure it deletes what it can and rethrows, and on success it clears the
 * metadata and memory caches. The steps in Init must run in their fixed order, because later steps
 * read context values and the cloned menu that earlier steps set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.EAP.MetaInfo;
using System.Collections;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.AppBase;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.IDE.Interface;
using IVoucherService = Ufida.T.IDE.Interface.IVoucherService; // both namespaces imported have an IVoucherService: this file means the IDE one
using Ufida.T.EAP.VCache;
using System.Runtime.Caching;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.EAP.SystemObject.TongGrid;
using TableInfo = Ufida.T.EAP.SystemObject.TongGrid.TableInfo; // both namespaces imported have a TableInfo: the edit table (IEditTableService) is the TongGrid one
using Ufida.T.BAP.Base;

namespace Ufida.T.IDE.LANVAVIA
{
    /// <summary>
    /// 新建功能操作
    /// </summary>
    public class CreateNewOperate
    {
        #region 参数

        /// <summary>
        /// 利用菜单模板生成的菜单-最原初始的参数-如档案类型信息、模块编码等
        /// </summary>
        MenuInfoDTO _orgMenuDto = null;

        /// <summary>
        /// 利用菜单模板生成的菜单-原初始的参数-模块编码-即Java版系统ID
        /// </summary>
        string _orgSysId = "IDE";

        /// <summary>
        /// 利用菜单模板生成的菜单-原初始的参数-菜单编码-即Java版系统ID
        /// </summary>
        string _orgMId = "IDE20";

        /// <summary>
        /// 来源菜单-来源于克隆的菜单-即菜单模板对应的菜单信息
        /// </summary>
        MenuInfoDTO _sourceMenuDto = null;
        
        /// <summary>
        /// 菜单操作类
        /// </summary>
        MenuInfoDTOOperator _menuInfoDtoOperator = new MenuInfoDTOOperator();

        /// <summary>
        /// 上下文对象
        /// </summary>
        ParamContext _context = null;
        
        /// <summary>
        /// 由菜单模板生成的新菜单-当做持久化的菜单
        /// </summary>
        MenuInfoDTO _persistMenuDto = null;
        
        #endregion

        #region 参数方法

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="orgSysId"></param>
        /// <param name="orgMId"></param>
        public CreateNewOperate(MenuInfoDTO dto, string orgSysId, string orgMId)
        {
            // The original menu must not be null, because every Init step reads its Code, Name,
            // Visibility or dynamic fields.
            _orgMenuDto = dto;
            _orgSysId = orgSysId;
            _orgMId = orgMId;
            // Init runs inside the constructor, so a missing entity code, archive type or source
            // menu throws before Create can be called.
            Init();
        }

        /// <summary>
        /// 初始化方法
        /// </summary>
        void Init()
        {
            //目前只支持档案类型、单据类型- 实体编码必传；1-注册完菜单后会把存在注册过程中的数据移动到模块IDE下，这样会对创建过程产生影响
            //1.1获取原Java版系统对应的菜单
            _sourceMenuDto = _menuInfoDtoOperator.GetMenuInfoDto("code='" + EscapeSql(_orgMId) + "'");
            //1.2初始化上下文对象
            InitContextParam();
            // The source menu is placed in the context before the persisted menu is built, because
            // the clone is made from it.
            _context.SourceMenuDto = _sourceMenuDto;
            //1.3初始化持久化的菜单对象
            InitPersistMenuDto();
            // Later steps read Menudto for the new menu's Code and ID, so it must point at the
            // clone and not at the source menu.
            _context.Menudto = _persistMenuDto;
            //1.6初始化菜单类型、档案类型等其他信息，该操作需要放在以上初始化方法后进行
            AfterInterContextParam();
            //1.7检查菜单注册对象
            CheckMDSolution(_context.MDSolutionDTO);
        }

        /// <summary>
        /// 初始化上下文参数
        /// </summary>
        void InitContextParam()
        {
            // A fresh context is made on every init, so the DynamicPropertys keys added later
            // cannot already be present.
            _context = new ParamContext();

            //1.2.1菜单类型对象
            if (_orgMenuDto.GetDynamicFieldValue("idmenutype") != null)
            {
                // The menu type is looked up through the enum service by item id. Its Code then
                // selects the branch everywhere else: "1" archive, "2" voucher, "3" report, "4"
                // user-defined.
                _context.MenuType = GetEnumItem(_orgMenuDto.GetDynamicFieldValue("idmenutype").ToString());
            }
            //1.2.2实体编码
            if (_orgMenuDto.GetDynamicFieldValue("entitycode") != null)
            {
                _context.EntityCode = _orgMenuDto.GetDynamicFieldValue("entitycode").ToString();
            }
            //1.2.3复制原型元数据
            if (_orgMenuDto.GetDynamicFieldValue("idcopyoriginal") != null)
            {
                // idcopyoriginal takes precedence; idrptoriginal is read only when no copy
                // original is set.
                _context.CopyOriginal = _orgMenuDto.GetDynamicFieldValue("idcopyoriginal").ToString();
            }
            else if(_orgMenuDto.GetDynamicFieldValue("idrptoriginal")!=null)
            {
                _context.CopyOriginal = _orgMenuDto.GetDynamicFieldValue("idrptoriginal").ToString();
            }
            //1.2.4自定义出口
            if (_orgMenuDto.GetDynamicFieldValue("DefinePage") != null)
            {
                // Holds the custom page URL, which SaveCreateNewDto copies for type "4" menus.
                _context.DefinePageUrl = _orgMenuDto.GetDynamicFieldValue("DefinePage").ToString();
            }

            //1.2.5赋值档案类型对象
            if (_orgMenuDto.GetDynamicFieldValue("idbaseinfotype") != null)
            {
                _context.ArchType = GetEnumItem(_orgMenuDto.GetDynamicFieldValue("idbaseinfotype").ToString());
            }

            //1.2.6模块编码
            _context.ModuleCode = _orgSysId;
            // When no solution id is set, MDSolutionDTO stays unset. Create_MenuInfo then always
            // creates the menu, and AddRefUserDefine always inserts its row.
            if (_orgMenuDto.GetDynamicFieldValue("idexportmdsolutiondto") != null)
            {
                IExportMDSolutionService mdSolutionService = ServiceFactory.getService(typeof(IExportMDSolutionService)) as IExportMDSolutionService;
                // The solution is loaded by id through the export-solution service, and
                // CheckMDSolution later validates it.
                _context.MDSolutionDTO = mdSolutionService.FindById(_orgMenuDto.GetDynamicFieldValue("idexportmdsolutiondto").ToString());
            }

            //详情支持
            if (_context.MenuType.Code == "2" && _orgMenuDto.GetDynamicFieldValue("detailentitycode") != null)
            {
                // Only voucher menus take a detail entity, read from text holding ["Code","…"]
                // pairs.
                string voucherJson = _orgMenuDto.GetDynamicFieldValue("detailentitycode").ToString();
                //[\"Code\",\"Gr_PayACRActVouch_SS\"],[\"Name\",\"
                int len = voucherJson.IndexOf("[\"Code\",\"");
                // Example: for [["Code","AB"],["Name","x"]] the Code marker is at 1, and adding 9
                // (its length) gives 10. The Name marker is at 12, so Substring(10, 2) yields
                // "AB". The Name marker must follow, otherwise the length is negative and
                // Substring throws.
                if (len > -1)
                { 
                    len = len + 9;
                    int len1 = voucherJson.IndexOf("\"],[\"Name\",");
                    _context.FirstDetailDtoName=voucherJson.Substring(len,len1-len);
                }
            }

            // The advanced switches are read before the entity-code check, so they are filled even
            // for menu types without an entity.
            InitContextParam_Advance();

            // Report ("3") and user-defined ("4") menus may have no entity code; every other type
            // must have one.
            if (_context.MenuType.Code != "3" &&_context.MenuType.Code != "4" && string.IsNullOrEmpty(_context.EntityCode))
            {
                throw new Exception("实体编码不能为空");
            }
            else if (!string.IsNullOrEmpty(_context.EntityCode))
            { 
                // The entity code is normalised to end in "DTO" in upper case. For example, "Cust"
                // becomes "CustDTO" and "Custdto" becomes "CustDTO".
                if (!_context.EntityCode.EndsWith("dto",StringComparison.CurrentCultureIgnoreCase))
                {
                    _context.EntityCode = _context.EntityCode.Substring(0, _context.EntityCode.Length) + "DTO";
                }
                else
                {
                    _context.EntityCode = _context.EntityCode.Substring(0, _context.EntityCode.Length - 3) + "DTO";
                }
            }
        }

        /// <summary>
        /// 需要在后续初始化方法
        /// </summary>
        void AfterInterContextParam()
        {
            // This runs after InitPersistMenuDto because the archive branch may call
            // NewLeftTreeMenuDto, which clones the persisted menu.
            if (_context.MenuType.Code == "1")
            { 
                InitContextParam_Archive();
            }
            else if (_context.MenuType.Code == "2")
            {
                InitContextParam_Voucher();
            }
            else if (_context.MenuType.Code == "3")
            {
                InitContextParam_Report();
            }
        }

        /// <summary>
        /// 档案类型的上下文参数的初始化-主要处理左侧树形参照档案的复制原型的参数
        /// </summary>
        void InitContextParam_Archive()
        {           
            // Left-tree setup happens only for one fixed archive type id; other archive types
            // leave the left-class fields unset. CopyOriginal must be set here, since Equals is
            // called on it.
            if (_context.ArchType.Id.Equals("7A2BA4E7-3A20-4224-9225-9172B113C47A",StringComparison.CurrentCultureIgnoreCase))
            {
                //分组
                if (_context.CopyOriginal.Equals("C21D32AB-283F-4D01-813E-0DAD60F37ECF", StringComparison.CurrentCultureIgnoreCase)) 
                { 
                    // The left-tree original is compared with the same id that Create uses to
                    // choose the blank archive path.
                    string originalId = _orgMenuDto.GetDynamicFieldValue("idlefttreecopyoriginal") as string;
                    if (originalId.Equals("C21D32AB-283F-4D01-813E-0DAD60F37ECF",StringComparison.CurrentCultureIgnoreCase))
                    {
                        _context.LeftClassArchDtoName = string.Empty;
                        // Same-id case: a new left class entity is named from lefttreeentitycode,
                        // which must be present, and it gets its own hidden menu, flag "1".
                        _context.LeftClassEntityCode = _orgMenuDto.GetDynamicFieldValue("lefttreeentitycode").ToString();
                        _context.LeftClassArchWithBtn = "1";
                        _context.LeftClassMenuDto = NewLeftTreeMenuDto();
                    }
                    else
                    {
                        // Otherwise the left tree reuses the DTO of the chosen voucher, and no
                        // extra menu or entity is created (flag "0").
                        _context.LeftClassArchDtoName = GetDtoNameByVoucherId(originalId);
                        _context.LeftClassEntityCode = string.Empty;
                        _context.LeftClassArchWithBtn = "0";
                    }
                }
                else
                { 
                    // Copy case: the left-tree settings are taken from the original's view set. An
                    // empty table leaves all of these context fields unset.
                    Hashtable table= InitLeftClassArchParam(_context.CopyOriginal);
                    if (table.Count > 0)
                    {
                        _context.CopyOriginalTreeParentField =  table["CopyOriginalTreeParentField"] as string;
                        _context.CopyOriginalListRelaField =  table["CopyOriginalListRelaField"] as string;
                        // This key exists only when the original's flag was "1", so otherwise the
                        // flag reads as null.
                        _context.LeftClassArchWithBtn = table["LeftClassArchWithBtn"] as string;
                        _context.CopyOriginalLeftClassArchDtoName = table["CopyOriginalLeftClassArchDtoName"] as string;
                        _context.CopyOriginalLeftClassEntityCode= table["CopyOriginalLeftClassEntityCode"] as string;
                        _context.CopyOriginalLeftClassMenuDto = table["CopyOriginalLeftClassMenuDto"] as MenuInfoDTO;
                        _context.CopyOriginalMenuDto = table["CopyOriginalMenuDto"] as MenuInfoDTO;

                        // With flag "1", a new class menu is built and the original's relation and
                        // parent field names are reused. For archive type code "3" without the
                        // flag, the original's left DTO name is reused instead.
                        if (_context.LeftClassArchWithBtn == "1")
                        {
                            _context.LeftClassMenuDto = NewLeftTreeMenuDto();
                            _context.ListRelaField = _context.CopyOriginalListRelaField;
                            _context.TreeParentField = _context.CopyOriginalTreeParentField;
                        }
                        else if (_context.ArchType != null && _context.ArchType.Code == "3")
                        {
                            _context.ListRelaField = _context.CopyOriginalListRelaField;
                            _context.TreeParentField = _context.CopyOriginalTreeParentField;
                            _context.LeftClassArchDtoName = _context.CopyOriginalLeftClassArchDtoName;
                            _context.TreeParentField = _context.CopyOriginalTreeParentField;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Voucher menus record their voucher type, which SaveCreateNewDto copies.
        /// </summary>
        void InitContextParam_Voucher()
        {
            if (_orgMenuDto.GetDynamicFieldValue("idvouchertype") != null)
            {
                _context.VoucherType = GetEnumItem(_orgMenuDto.GetDynamicFieldValue("idvouchertype").ToString());
            }
        }
        /// <summary>
        /// Report menus record their report type and name. InitPersistMenuDto_Report reads
        /// reportname again directly for the URL.
        /// </summary>
        void InitContextParam_Report()
        {
            if (_orgMenuDto.GetDynamicFieldValue("idreporttype") != null)
            {
                _context.ReportType = GetEnumItem(_orgMenuDto.GetDynamicFieldValue("idreporttype").ToString());
            }
            if (_orgMenuDto.GetDynamicFieldValue("reportname") != null)
            {
                _context.ReportName= _orgMenuDto.GetDynamicFieldValue("reportname").ToString();
            }

        }

        /// <summary>
        /// Every key added here is later unboxed in SaveCreateNewDto, so a key dropped here makes
        /// that lookup fail.
        /// </summary>
        void InitContextParam_Advance()
        {
            AddDynamicItem_Advance("IsVoucherCode");
            AddDynamicItem_Advance("IsArchiveCode");

            AddDynamicItem_Advance("IsVoucherDesign");
            AddDynamicItem_Advance("IsArchiveDesign");

            AddDynamicItem_Advance("IsAudit");
            AddDynamicItem_Advance("IsDefine");

            AddDynamicItem_Advance("IsPrint");
            AddDynamicItem_Advance("IsPrintTemplate");

            AddDynamicItem_Advance("IsMessage");
            AddDynamicItem_Advance("IsFunctionAuth");
            AddDynamicItem_Advance("IsFieldAuth");

            AddDynamicItem_Advance("IsToolBar");
            AddDynamicItem_Advance("IsSearch");
        }

        /// <summary>
        /// An absent switch counts as true, and so does any switch when the original menu is not
        /// visible. Only a visible menu keeps its stored value, which must be a boxed bool for the
        /// later (bool) cast.
        /// </summary>
        void AddDynamicItem_Advance(string key)
        {
            //控制码没定义的，那就是有权限
            if (_orgMenuDto.GetDynamicFieldValue(key) == null)
                _context.DynamicPropertys.Add(key, true);
            else
            {
                //如果上面没注册成功，但是前面有定义该权限-我们需要判断下
                if (!_orgMenuDto.Visibility)
                    _context.DynamicPropertys.Add(key, true);
                else
                    _context.DynamicPropertys.Add(key, _orgMenuDto.GetDynamicFieldValue(key));
            }
        }

        #endregion

        #region 菜单Dto

        /// <summary>
        /// 创建的菜单对象
        /// </summary>
        public MenuInfoDTO PersistMenuDto
        {
            // Holds the cloned menu that Create saves; it is set during construction.
            get { return _persistMenuDto; }
        }

        /// <summary>
        /// 初始化菜单对象
        /// </summary>
        void InitPersistMenuDto()
        {
            //1.克隆来源菜单对象
            _persistMenuDto = _sourceMenuDto.Clone() as MenuInfoDTO;
            //2.重置状态等
            _persistMenuDto.Status = DTOStatus.New;
            // The clone gets a new ID and DTOStatus.New, so saving it inserts a row instead of
            // updating the source menu.
            _persistMenuDto.ID = ObjectID.NewObjectID();

            //2.1修改编码名称
            _persistMenuDto.Code = _orgMenuDto.Code;
            // Code and Name come from the original menu, so the URL and InID built below use the
            // new code.
            _persistMenuDto.Name = _orgMenuDto.Name;

            //2.2处理INID
            if (!string.IsNullOrEmpty(_persistMenuDto.InID))
            {
                // Example: with InID "A_B_SRC", source code "SRC" and new code "NEW", removing
                // "_SRC" and appending "_NEW" gives "A_B_NEW".
                _persistMenuDto.InID = _persistMenuDto.InID.Replace("_" + _sourceMenuDto.Code, "") + "_" + _persistMenuDto.Code;
            }

            // For a menu type outside "1" to "4", the clone keeps the source menu's RequestUrl.
            if (_context.MenuType.Code == "1")
            {
                //3.档案类型赋值
                InitPersistMenuDto_Archive();
            }
            else if (_context.MenuType.Code == "2")
            {
                //单据类型赋值
                InitPersistMenuDto_Voucher();
            }
            else if (_context.MenuType.Code == "3")
            {
                //报表类型赋值
                InitPersistMenuDto_Report();
            }
            else if (_context.MenuType.Code == "4")
            {
                //自定义类型赋值
                InitPersistMenuDto_UserDef();
            }

        }

        /// <summary>
        /// 档案类型赋值请求URL
        /// </summary>
        void InitPersistMenuDto_Archive()
        {
            // Archive menus cannot get a URL without an archive type.
            if (_context.ArchType == null) throw new Exception("请设置档案类型");

            // sysId is the module code and mId the new menu code. Archive type "1" adds
            // IsTreeList=0, type "4" switches to the open-list page, and other types keep this
            // list URL.
            _persistMenuDto.RequestUrl = string.Format("BAPView/BaseInfoList.aspx?sysId={0}&mId={1}&pId={2}&SourceType=FromMenu", _orgSysId, _orgMenuDto.Code, "baseInfoList");
            if (_context.ArchType.Code == "1")
            {
                _persistMenuDto.RequestUrl += "&IsTreeList=0";
            }
            else if (_context.ArchType.Code == "4")
            {
                _persistMenuDto.RequestUrl = string.Format("BAPView/OpenList.aspx?sysId={0}&mId={1}&pId={2}&SourceType=FromMenu", _orgSysId, _orgMenuDto.Code, "openListView");
            }
        }

        /// <summary>
        /// 单据类型赋值请求URL
        /// </summary>
        void InitPersistMenuDto_Voucher()
        {
            // All voucher menus share the voucher page; only mId differs.
            _persistMenuDto.RequestUrl = string.Format("BAPView/Voucher.aspx?sysId={0}&mId={1}&pId={2}&SourceType=FromMenu", _orgSysId, _orgMenuDto.Code, "voucherView");
        }

        /// <summary>
        /// 报表类型赋值请求URL
        /// </summary>
        void InitPersistMenuDto_Report()
        {
            // string.Format writes a null report name as an empty string.
            _persistMenuDto.RequestUrl = string.Format("BAPView/ReportWithSimpleSearch.aspx?ReportName={0}", _orgMenuDto.GetDynamicFieldValue("reportname"));
        }

        /// <summary>
        /// 用户定义类型赋值请求URL
        /// </summary>
        void InitPersistMenuDto_UserDef()
        {
            // The as cast gives a null URL when the field is missing or not a string.
            _persistMenuDto.RequestUrl = _orgMenuDto.GetDynamicFieldValue("definepage") as string;
        }
        #endregion

        #region 检查方法

        /// <summary>
        /// 检查是否有菜单选项
        /// </summary>
        void CheckMDSolution(ExportMDSolutionDTO dto)
        {
            // Without a solution there is nothing to check.
            if (dto == null) return;
            dto.CheckMDSolution();
        }

        /// <summary>
        /// 先前的检查
        /// </summary>
        void CheckBefore()
        {
            if (string.IsNullOrEmpty(_context.EntityCode)) throw new Exception("请设置实体编码值");
        }

        #endregion

        #region 方案创建


        /// <summary>
        /// 创建并保存
        /// </summary>
        public void Create()
        {
            // Records whether the entity's DTO already existed, so rollback drops only a DTO
            // created by this call.
            bool hadExitDTO = false;
            if (!string.IsNullOrEmpty(_context.EntityCode))
            {
                //查询是否存在此实体类
                IDTODictService dtoDictService = ServiceFactory.getService(typeof(IDTODictService)) as IDTODictService;
                DTOInfo dtoInfo = dtoDictService.getDtoByName(_context.EntityCode);
                if (dtoInfo != null) hadExitDTO = true;
                else hadExitDTO = false;
            }

            //菜单数据创建
            Create_MenuInfo();
            //创建新DTO对象
            SaveCreateNewDto();
            //以下分各种类型创建

            try
            {
                // Menu creation and SaveCreateNewDto run before this try, so a failure in them is
                // not rolled back here.
                if (_context.MenuType.Code == "1")
                {
                    // The fixed copy-original id selects the blank path; any other value copies an
                    // existing archive.
                    if (_context.CopyOriginal.Equals("C21D32AB-283F-4D01-813E-0DAD60F37ECF", StringComparison.CurrentCultureIgnoreCase))
                    {
                        Create_BlankArchive();
                    }
                    else
                    {
                        Create_CopyArchive();
                    }
                    // Runs after the archive exists, because it looks up the edit table or voucher
                    // record by the new menu code.
                    AddRefUserDefine();
                }
                else if (_context.MenuType.Code == "2")
                {
                    if (_context.CopyOriginal.Equals("C21D32AB-283F-4D01-813E-0DAD60F37ECF", StringComparison.CurrentCultureIgnoreCase))
                    {
                        Create_BlankVoucher();
                    }
                    else
                    {
                        Create_CopyVoucher();
                    }
                }
                else if (_context.MenuType.Code == "3")
                {
                    // Report menus create nothing beyond the menu itself.
                    Create_BlankReport();
                }
            }
            catch (Exception e)
            {
                // Rollback re-reads the menu by ID, because Create_MenuInfo may have skipped
                // saving it. Its view sets are deleted before the menu.
                try
                {
                    if (_persistMenuDto != null)
                    {
                        _persistMenuDto = _menuInfoDtoOperator.GetMenuInfoDtoById(_persistMenuDto.ID);
                        if (_persistMenuDto != null)
                        {
                            DeleteViewSet(_persistMenuDto.ID.ToString());
                            _menuInfoDtoOperator.DeleteMenuInfo(_persistMenuDto);
                        }
                    }
                    // The left class menu is deleted only under the same condition that created
                    // it.
                    if (_context.LeftClassMenuDto != null && _context.LeftClassArchWithBtn == "1")
                    {
                        _context.LeftClassMenuDto = _menuInfoDtoOperator.GetMenuInfoDtoById(_context.LeftClassMenuDto.ID);
                        if (_context.LeftClassMenuDto != null)
                            _menuInfoDtoOperator.DeleteMenuInfo(_context.LeftClassMenuDto);
                    }
                }
                catch (Exception e1)
                {
                    // Example: with inner messages "A" and "B" this builds "A；删除菜单出错B!"; with
                    // neither it is just "!". This exception replaces the original one.
                    string str = e.InnerException != null ? e.InnerException.Message : "";
                    string str1 = e1.InnerException != null ? e1.InnerException.Message : "";
                    str = (string.IsNullOrEmpty(str) ? "" : str + "；删除菜单出错") + (string.IsNullOrEmpty(str1) ? "!" : str1 + "!");
                    throw new Exception(str);
                }

                try
                {
                    // A DTO that existed before Create is never dropped.
                    if (!hadExitDTO)
                    {
                        if (!string.IsNullOrEmpty(_context.EntityCode))
                        {
                            //查询是否存在此实体类
                            IDTODictService dtoDictService = ServiceFactory.getService(typeof(IDTODictService)) as IDTODictService;
                            DTOInfo dtoInfo = dtoDictService.getDtoByName(_context.EntityCode);

                            if (dtoInfo != null)
                            {
                                IProcessService processService = ServiceFactory.getService(typeof(IProcessService)) as IProcessService;
                                processService.DeleteDtoAndDropTable(dtoInfo.Name);
                            }
                        }
                    }
                }
                catch (Exception e1)
                {
                    string str = e.InnerException != null ? e.InnerException.Message : "";
                    string str1 = e1.InnerException != null ? e1.InnerException.Message : "";
                    str = (string.IsNullOrEmpty(str) ? "" : str + "；删除DTO元数据和表出错") + (string.IsNullOrEmpty(str1) ? "!" : str1 + "!");
                    throw new Exception(str);
                }
                // Rethrows the original exception when cleanup succeeded.
                throw;
            }

            //清理缓存
            IProcessService pro = ServiceFactory.getService(typeof(IProcessService)) as IProcessService;
            // Caches are cleared only after success, so new metadata is visible to later requests.
            pro.ResetMetaDataCache();
            //原始的方法-
            var runtimeCache = MemoryCache.Default;
            // Removes every entry from the default process-wide MemoryCache, not only entries for
            // this menu.
            foreach (var item in runtimeCache)
            {
                runtimeCache.Remove(item.Key);
            }

            // Also clears the platform cache manager.
            CacheManager.ClearAll();
        }

        /// <summary>
        /// 删除界面选项
        /// </summary>
        /// <param name="menuId"></param>
        void DeleteViewSet(string menuId)
        {
            IViewSetService viewSetService = ServiceFactory.getService(typeof(IViewSetService)) as IViewSetService;
            // Finds view sets linked to the menu id, with level 2 passed to the service, and
            // deletes each. An empty or null result does nothing.
            System.Collections.IList setlist = viewSetService.FindListWithLevel("*", string.Format("IDMenu='{0}'", EscapeSql(menuId)), 2);
            if (setlist == null || setlist.Count == 0) return;
            foreach (ViewSetDTO view in setlist)
            {
                viewSetService.Delete(view);
            }
        }
        #endregion

        #region 每个菜单子项的具体实现

        //所有类型菜单的链接
        void Create_MenuInfo()
        {
            //插入注册数据
            if (_context.MDSolutionDTO == null || _context.MDSolutionDTO.HasItems_Menu())
            {
                // The menu is saved when there is no solution or the solution has menu items.
                _menuInfoDtoOperator.CreateMenuInfo(_persistMenuDto);
            }
            if (_context.LeftClassMenuDto != null && _context.LeftClassArchWithBtn == "1")
            {
                // The hidden left class menu is saved only when the archive needs its own class
                // entity (flag "1").
                _menuInfoDtoOperator.CreateMenuInfo(_context.LeftClassMenuDto);
            }
        }

        //所有档案接口参数复制
        void Create_BlankArchive()
        {
            IProcessService pro = ServiceFactory.getService(typeof(IProcessService)) as IProcessService;

            // The DTO and table come before the archive, which needs them. Cleanup on failure is
            // left to Create's rollback.
            pro.CreateNewDtoAndTable(_context);
            pro.CreateNewArch(_context);

        }

        //空白单据复制
        void Create_BlankVoucher()
        {
            IProcessService pro = ServiceFactory.getService(typeof(IProcessService)) as IProcessService;

            pro.CreateNewDtoAndTable(_context);
            // Same order as the blank archive: the DTO and table first, then the voucher.
            pro.CreateNewVoucher(_context);
        }

        //复制档案类型
        void Create_CopyArchive()
        {
            IProcessService pro = ServiceFactory.getService(typeof(IProcessService)) as IProcessService;
            // Copy path: if the archive step fails, the new DTO and table are dropped here before
            // rethrowing.
            pro.CreateNewDtoAndTable(_context);
            try
            {
               pro.CreateNewArch(_context);
            }
            catch (Exception e)
            {
                pro.DeleteDtoAndDropTable(_context.EntityCode);
                // For archive type "3" with its own class entity, the companion "Class" DTO and
                // table are dropped too.
                if (_context.ArchType.Code == "3" && _context.LeftClassArchWithBtn == "1")
                {
                    pro.DeleteDtoAndDropTable(_context.EntityCode + "Class");
                }
                // Rethrowing lets Create run its menu rollback as well.
                throw e;
            }
        }

        //复制单据类型
        void Create_CopyVoucher()
        {
            IProcessService pro = ServiceFactory.getService(typeof(IProcessService)) as IProcessService;

            // Creates the DTO and table, then the voucher, dropping the DTO again if the voucher
            // step fails.
            pro.CreateNewDtoAndTable(_context);

            try {
                pro.CreateNewVoucher(_context);
            }
            catch (Exception e)
            {
                pro.DeleteDtoAndDropTable(_context.EntityCode);
                throw e;
            }
            
        }

        //空白报表复制
        void Create_BlankReport()
        {
            // The service is fetched, but no report call follows.
            IProcessService pro = ServiceFactory.getService(typeof(IProcessService)) as IProcessService;

        }

        /// <summary>
        /// 创建左侧树形参照的菜单项
        /// </summary>
        /// <returns></returns>
        MenuInfoDTO NewLeftTreeMenuDto()
        { 
            // Cloned from the persisted menu, so this must run after InitPersistMenuDto. Example:
            // "Cust"/"客户" becomes "CustClass"/"客户分类", hidden, with URL "#" and a new ID.
            MenuInfoDTO leftTreeMenu = _persistMenuDto.Clone() as MenuInfoDTO;
            leftTreeMenu.Name = leftTreeMenu.Name + "分类";
            leftTreeMenu.Code = leftTreeMenu.Code + "Class";
            leftTreeMenu.Visibility = false;
            leftTreeMenu.RequestUrl = "#";
            leftTreeMenu.ID = ObjectID.NewObjectID();
            return leftTreeMenu;
        }

        #endregion

        #region 辅助方法
        /// <summary>
        /// 根据枚举项编号获取枚举对象
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        EnumItem GetEnumItem(string itemId)
        {
            // Resolves an enum item by id; GetEnumItem returns whatever the service returns.
            IEnumService enumService = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
            return enumService.getEnumItem(itemId);
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        string EscapeSql(string value)
        {
            // Doubles single quotes for SQL literals, so O'Brien becomes O''Brien; null is
            // returned unchanged.
            return value == null ? value : value.Replace("'", "''");
        }

        void AddRefUserDefine()
        {
            // The row is skipped when a solution exists but has no voucher items.
            if (_context.MDSolutionDTO != null && !_context.MDSolutionDTO.HasItems_Voucher()) return;
            string menucode = _context.Menudto.Code;
            string voucherdtoname = _context.EntityCode;
            string archType=_context.ArchType !=null?_context.ArchType.Code:string.Empty;


            string title = string.Empty;
            string id = string.Empty;
            // Archive type "4" is backed by an edit table and the others by a voucher record, both
            // matched by Name equal to the new menu code. The record must exist, since Title is
            // read without a null check.
            if (archType == "4")
            {
                IEditTableService editTableSvr = ServiceFactory.getService(typeof(IEditTableService)) as IEditTableService;

                int cnt = 0;
                TableInfo tableSet =
                    editTableSvr.FindFirst(
                        ref cnt, new TableInfo(), "Name='" + EscapeSql(menucode) + "'", 0) as TableInfo;
                title = tableSet.Title;
                id = tableSet.ID.ToString();

            }
            else
            {
                IVoucherService vouSvr = ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;
                int cnt = 0;
                VoucherInfo vouTableSet =
                    vouSvr.FindFirst(
                        ref cnt, new VoucherInfo(), "Name='" + EscapeSql(menucode) + "'", 0) as VoucherInfo;

                title = vouTableSet.Title;
                id = vouTableSet.ID.ToString();
            } 

            IBusOperationService busSvr = ServiceFactory.getService(typeof(IBusOperationService)) as IBusOperationService;


            StringBuilder sb = new StringBuilder(256);
            // Builds one insert. The record id goes into VoucherID even for edit tables,
            // EditTableID and ExpressionName stay null, and visible is 1.
            sb.Append("Insert into Eap_UserDefineItemRefSet(ID,Title,AADtoName,VoucherID,EditTableID,visible,OrderIndex,ExpressionName) ");
            sb.Append(" values ('");
            sb.Append(ObjectID.NewObjectID().ToString());
            sb.Append("','");
            sb.Append(EscapeSql(title));
            sb.Append("','");
            sb.Append(EscapeSql(voucherdtoname));
            sb.Append("','");
            sb.Append(EscapeSql(id));
            sb.Append("',");
            sb.Append("null");
            sb.Append(",");
            sb.Append("1");
            sb.Append(",");
            // OrderIndex is one past the current maximum. On an empty table MAX is NULL, so the
            // SQL result is NULL.
            sb.Append("(select max(OrderIndex)+1 from Eap_UserDefineItemRefSet)");
            sb.Append(",");
            sb.Append("null");
            sb.Append(")");

            // Runs the statement through the business operation service.
            busSvr.ExcuteNoneQuery(sb.ToString());
        }

        /// <summary>
        /// 根据voucherID，获取此voucherId关联的dtoname
        /// </summary>
        /// <param name="voucherId"></param>
        /// <returns></returns>
        string GetDtoNameByVoucherId(string voucherId)
        { 
             IVoucherService voucherService = ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService ;
             int rowCount = 0;
             // Looks up the voucher by Id and returns its DtoName, or an empty string when none
             // matches.
             VoucherInfo serInfo = voucherService.FindFirst(ref rowCount, new VoucherInfo(), "Id='" + EscapeSql(voucherId) + "'", 0) as VoucherInfo;
             if (serInfo == null) return string.Empty;
             return serInfo.DtoName;
        }

        /// <summary>
        /// 初始化树形参照的参数
        /// </summary>
        /// <param name="voucherId"></param>
        /// <returns></returns>
        Hashtable InitLeftClassArchParam(string voucherId)
        {
            // Collects the original's settings; keys that are never found stay absent, so the
            // caller reads null for them.
            Hashtable table = new Hashtable();
            #region 左侧分类菜单赋值
            IProcessService processService = ServiceFactory.getService(typeof(IProcessService)) as IProcessService;
            // The view set found for the voucher id gives, through IDMenu, the original menu; the
            // first match is stored.
            ViewSetDTO viewSetDTO = processService.FindViewSetDTOByVoucherID(voucherId);
            IList menuList = _menuInfoDtoOperator.FindMenuInfoDtoList("Id='" + viewSetDTO.IDMenu + "'");
            if (menuList != null && menuList.Count > 0)
            {
                table.Add("CopyOriginalMenuDto", menuList[0] as MenuInfoDTO);
            }
            IViewSetService viewSetService = ServiceFactory.getService(typeof(IViewSetService)) as IViewSetService;

            // Only view sets of one fixed view module are read, and only the first is used.
            string condition = string.Format("IdMenu='{0}' and IDViewModule='302A7FFC-E8C5-4FAC-81DF-D4F2B102D75D'", viewSetDTO.IDMenu);
            IList viewSetList = viewSetService.FindList("", condition);
            if (viewSetList == null || viewSetList.Count == 0) return table;
            ViewSetDTO view = viewSetList[0] as ViewSetDTO;
            if (view == null) return table;
            string copyOriginalLMenuCode = string.Empty;
            string copyOriginalLArchDtoName = string.Empty;
            string copyOriginalLArchWithBtn = string.Empty;
            // Each item is matched by parameter-code id, ignoring case. Two ids both feed the menu
            // code, so a later item overwrites an earlier one. A repeated relation or parent field
            // makes Hashtable.Add throw.
            foreach (ViewSetItemDTO item in view.ViewSetItemDTOs)
            {
                #region 查找数据

                //分配数据
                if (string.Compare(item.ParameterCode.Id, "3917472C-2E4B-4688-8B7C-ECC48743AF48", true) == 0)
                {
                    copyOriginalLArchDtoName = item.ParameterValue;
                }
                else if (string.Compare(item.ParameterCode.Id, "0924C123-21D7-40D5-9C3D-20BCFDB9BD5E", true) == 0)
                {
                    copyOriginalLArchWithBtn = item.ParameterValue;
                }
                else if (string.Compare(item.ParameterCode.Id, "1271846A-8136-4C93-B36F-82B67D3B35A2", true) == 0)
                {
                    copyOriginalLMenuCode = item.ParameterValue;
                }
                else if (string.Compare(item.ParameterCode.Id, "CFA4C6C7-0378-4CCD-A0E1-180A92E33918", true) == 0)
                {
                    copyOriginalLMenuCode = item.ParameterValue;
                }
                else if (string.Compare(item.ParameterCode.Id, "F6219D31-A315-4BE8-BFD7-052D50D19E52", true) == 0)
                {
                    //ListRelaField
                    table.Add("CopyOriginalListRelaField", item.ParameterValue);
                }
                else if (string.Compare(item.ParameterCode.Id, "A117CDEC-2AC1-4123-BC29-BE61921B54B7", true) == 0)
                {
                    //TreeParentField
                    table.Add("CopyOriginalTreeParentField", item.ParameterValue);
                }

                #endregion
            }
            // With flag "1" the left DTO name is stored as an entity code together with the flag;
            // otherwise it is stored as a DTO name and the flag key is absent.
            if (copyOriginalLArchWithBtn == "1")
            {
                table.Add("CopyOriginalLeftClassEntityCode", copyOriginalLArchDtoName);
                table.Add("LeftClassArchWithBtn", copyOriginalLArchWithBtn);
            }
            else
            {

                table.Add("CopyOriginalLeftClassArchDtoName", copyOriginalLArchDtoName);
            }

            // The left class menu is found by code; an empty code searches for code=''.
            IList muList = _menuInfoDtoOperator.FindMenuInfoDtoList("code='" + EscapeSql(copyOriginalLMenuCode) + "'");
            if (muList != null && muList.Count > 0)
            {
                table.Add("CopyOriginalLeftClassMenuDto", muList[0] as MenuInfoDTO);
            }

            return table;
            #endregion
        }

        void SaveCreateNewDto()
        {
            // Builds a record of the creation, copying the menu's code, title, ID and the
            // context's entity and type.
            CreateNewDTO newDto = new CreateNewDTO();
            newDto.ID = ObjectID.NewObjectID();
            newDto.MenuCode = _context.Menudto.Code;
            newDto.MenuTitle = _context.Menudto.Name;
            newDto.MenuType = _context.MenuType;
            newDto.EntityCode = _context.EntityCode;
            newDto.IdEAP_Menu = _context.Menudto.ID;
            newDto.MenuInfo = _context.Menudto;

            // Only the fields of the menu's own type are filled; the others keep their defaults.
            if (newDto.MenuType.Code == "1")
            {
                newDto.ArchCopyFrom = _context.CopyOriginal;
                newDto.ArchType = _context.ArchType;
                newDto.LeftCopyFrom = _orgMenuDto.GetDynamicFieldValue("idlefttreecopyoriginal")as string;
                newDto.LeftEntityCode = _context.LeftClassEntityCode;
            }
            else if (newDto.MenuType.Code == "2")
            {
                newDto.VoucherCopyFrom = _context.CopyOriginal;
                newDto.VoucherType = _context.VoucherType;
            }
            else if (newDto.MenuType.Code == "3")
            {
                newDto.ReportType = _context.ReportType;
                newDto.ReportCopyFrom = _context.CopyOriginal;
                newDto.ReportName = _context.ReportName;
            }
            else if (newDto.MenuType.Code == "4")
            { 
                newDto.DefinePage = _context.DefinePageUrl;
            }
            // Each cast needs the key added by InitContextParam_Advance with a bool value.
            newDto.IsArchiveCode = (bool)_context.DynamicPropertys["IsArchiveCode"];
            newDto.IsArchiveDesign = (bool)_context.DynamicPropertys["IsArchiveDesign"];
            newDto.IsAudit = (bool)_context.DynamicPropertys["IsAudit"];
            // Data authority is always on; it has no switch in the original menu.
            newDto.IsDataAuth = true;
            newDto.IsDefine = (bool)_context.DynamicPropertys["IsDefine"];
            newDto.IsFieldAuth = (bool)_context.DynamicPropertys["IsFieldAuth"];
            newDto.IsFunctionAuth = (bool)_context.DynamicPropertys["IsFunctionAuth"];
            newDto.IsMessage = (bool)_context.DynamicPropertys["IsMessage"];
            newDto.IsPrint = (bool)_context.DynamicPropertys["IsPrint"];
            newDto.IsPrintTemplate = (bool)_context.DynamicPropertys["IsPrintTemplate"];
            newDto.IsSearch = (bool)_context.DynamicPropertys["IsSearch"];
            newDto.IsToolBar = (bool)_context.DynamicPropertys["IsToolBar"];
            newDto.IsVoucherCode = (bool)_context.DynamicPropertys["IsVoucherCode"];
            newDto.IsVoucherDesign = (bool)_context.DynamicPropertys["IsVoucherDesign"];
        }
        #endregion



    }
}
