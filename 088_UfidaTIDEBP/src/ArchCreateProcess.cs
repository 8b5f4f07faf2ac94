/*
 * Builds the metadata for a new archive menu: a DTO and its table, then a voucher or editable
 * grid, a column set, a search, a reference set, a view set, toolbar operations, function rights
 * and coding-rule links. All of it moves through one ParamContext. CreateProcInit loads or builds
 * pc.Dtoobjdto for pc.EntityCode and stamps menu and module data on it. The other Create*
 * overrides pass that DTO to services and write names of what they made back onto it as dynamic
 * fields. CreateDtoMetaAndTable picks a template by pc.ArchType.Code, and CreateProc can run the
 * whole base process a second time for a left class archive.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.SystemObject.TongGrid;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.Base;
using Ufida.T.IDE.Interface;
using IVoucherService = Ufida.T.IDE.Interface.IVoucherService; // both namespaces imported have an IVoucherService: this file means the IDE one
using TableInfo = Ufida.T.EAP.SystemObject.TongGrid.TableInfo; // both namespaces imported have a TableInfo: this file means the editable grid one

namespace Ufida.T.IDE.BP
{
    /// <summary>
	/// 新建档案过程。
	/// </summary>
	internal class ArchCreateProcess : CreateProcess
    {
        #region 构造方法
        protected ArchCreateProcess() { }

        /// <summary>
        /// Nothing is kept from pc here, so the same context has to be handed to CreateProc.
        /// </summary>
        public ArchCreateProcess(ParamContext pc)
            : base() { }

        #endregion 构造方法

        /// <summary>
        /// Runs the base process once. If that succeeds for arch type "3" with a left class entity
        /// code, it rewrites the context and runs the base process again to build the left class
        /// archive. The return value is that of the last run.
        /// </summary>
        public override bool CreateProc(ParamContext pc)
        {
            bool re = false;
            re = base.CreateProc(pc);
            //如果是分类档案，还需要创建左侧的分类档案。
            if (re && pc != null && pc.ArchType != null && pc.ArchType.Code == "3" && !string.IsNullOrEmpty(pc.LeftClassEntityCode))
            {
                // Clearing LeftClassMenuDto and, below, LeftClassEntityCode means the second run
                // stores empty left class data in CreateProcInit and gives CreateAuth an empty
                // parent function code.
                pc.Menudto = pc.LeftClassMenuDto;
                pc.LeftClassMenuDto = null;
                // The second run uses enum item "2". Where the DTO already exists, it takes the
                // self-relation branch of CheckRelationAndCreate; otherwise the "2" case builds it
                // with CreateLevelArch1.
                pc.ArchType = ProcessHelper.GetEnumItem("5A9E26B0-A6B8-47BA-B7A4-5FF7C76D7F40", "2");
                // Example: LeftClassArchDtoName empty and LeftClassEntityCode "Cls" gives
                // EntityCode "Cls" for the second run.
                pc.EntityCode = pc.LeftClassArchDtoName;
                if (string.IsNullOrEmpty(pc.EntityCode))
                {
                    pc.EntityCode = pc.LeftClassEntityCode;
                }
                pc.LeftClassEntityCode = null;
                re = base.CreateProc(pc);
            }
            return re;
        }

        /// <summary>
        /// Checks the context, then loads the dictionary entry named by pc.EntityCode and throws if
        /// any of the context, menu, arch type or entity is missing. Later overrides read
        /// pc.Dtoobjdto, so this must have run before them.
        /// </summary>
        protected override void CreateProcInit(ParamContext pc)
        {
            if (pc == null)
                throw new Exception("传递的ParamContext参数上下文为空！");

            if (pc.Menudto == null)
                throw new Exception("新创建的菜单不存在！");

            string menuCode = pc.Menudto.Code;
            string menuName = pc.Menudto.Name;
            string menuUrl = pc.Menudto.RequestUrl;
            string entityCode = pc.EntityCode;
            string menuTypeCode = pc.MenuType.Code;
            string copyOriginal = pc.CopyOriginal; //是否为复制原档案模块生成
            string listRelaField = pc.ListRelaField; //辅助档案列表关系字段
            if (pc.ArchType == null)
                throw new Exception("传递的ParamContext参数上下文中档案类型为空！");
            string archTypeId = pc.ArchType.Id;
            string modulecode = pc.ModuleCode;
            string menuid = pc.Menudto.ID.ToString();
            // A missing left class or source menu becomes an empty code, not null.
            string leftclassmenucode = pc.LeftClassMenuDto == null ? "" : pc.LeftClassMenuDto.Code;
            string sourcemenucode = pc.SourceMenuDto == null ? "" : pc.SourceMenuDto.Code;
            string leftclassarchdtoname = pc.LeftClassArchDtoName;
            string leftclassentitycode = pc.LeftClassEntityCode;
            IDTODictService dtoDictService = ServiceFactory.getService(typeof(IDTODictService)) as IDTODictService;
            DTOInfo entity = dtoDictService.getDtoByName(entityCode);
            if (entity == null)
                throw new Exception("新创建的实体不存在！");

            //同步DTO方案，需要先从服务器端上获取该DTO
            IDTOObjService dtoObjService = ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService;
            DTOObjDTO dtoobjdto = dtoObjService.FindById(entity.Id);
            ProcessHelper.SortDtoProperties(dtoobjdto);
            // No stored DTO object exists for the entity, so a minimal one is built from the
            // dictionary entry, with its package looked up by id.
            if (dtoobjdto == null)
            {
                dtoobjdto = new DTOObjDTO();
                dtoobjdto.ID = entity.Id;
                dtoobjdto.Name = entity.Name;
                dtoobjdto.TableName = entity.TableName;
                dtoobjdto.Title = entity.Title;
                dtoobjdto.IDPackage = entity.IdPackage;
                IDTOPackageService dtoPackageService = ServiceFactory.getService(typeof(IDTOPackageService)) as IDTOPackageService;
                dtoobjdto.Package = dtoPackageService.FindById(entity.IdPackage);
            }

            // These values ride on the DTO that the later CreateByDtoInfo calls receive.
            // ListRelaField carries whatever CheckRelationAndCreate stored, if that ran first.
            dtoobjdto.SetDynamicFieldValue("archtype", archTypeId);
            dtoobjdto.SetDynamicFieldValue("archtypecode", pc.ArchType.Code);
            dtoobjdto.SetDynamicFieldValue("modulecode", modulecode);
            dtoobjdto.SetDynamicFieldValue("menuid", menuid);
            dtoobjdto.SetDynamicFieldValue("menutype", menuTypeCode);
            dtoobjdto.SetDynamicFieldValue("menucode", menuCode);
            dtoobjdto.SetDynamicFieldValue("menuurl", menuUrl);
            dtoobjdto.SetDynamicFieldValue("menutitle", menuName);
            dtoobjdto.SetDynamicFieldValue("leftclassmenucode", leftclassmenucode);
            dtoobjdto.SetDynamicFieldValue("leftclassarchdtoname", leftclassarchdtoname);
            dtoobjdto.SetDynamicFieldValue("leftclassentitycode", leftclassentitycode);
            dtoobjdto.SetDynamicFieldValue("listrelafield", listRelaField);
            pc.Dtoobjdto = dtoobjdto;
        }

        /// <summary>
        /// Saves coding-rule links only when the "IsArchiveCode" advanced option is on; otherwise
        /// it does nothing.
        /// </summary>
        protected override void CreateProcEnd(ParamContext pc)
        {
            //编码规则相关
            if (ProcessHelper.GetAdvanceConfig(pc, "IsArchiveCode"))
            {//需要编码规则相关
                ProcessHelper.SaveArchiveCodingRuleRelationWithPrefixion(pc);
            }
        }

        /// <summary>
        /// 实际创建单据
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected override bool CreateVch(ParamContext pc)
        {
            // Runs when there is no solution DTO or it has voucher items. It copies two advanced
            // flags onto the DTO. Arch type "4" gets an editable grid table and every other code
            // gets a voucher; both store the result's name and title.
            if (pc.MDSolutionDTO == null || pc.MDSolutionDTO.HasItems_Voucher())
            {
                pc.Dtoobjdto.SetDynamicFieldValue("IsArchiveDesign", ProcessHelper.GetAdvanceConfig(pc, "IsArchiveDesign"));
                pc.Dtoobjdto.SetDynamicFieldValue("IsDefine", ProcessHelper.GetAdvanceConfig(pc, "IsDefine"));
                if (pc.ArchType != null && pc.ArchType.Code == "4")
                {
                    IEditTableService service = ServiceFactory.getService(typeof(IEditTableService)) as IEditTableService;
                    TableInfo vchInfo = service.CreateByDtoInfo(pc.Dtoobjdto);
                    pc.Dtoobjdto.SetDynamicFieldValue("vouchername", vchInfo.Name);
                    pc.Dtoobjdto.SetDynamicFieldValue("vouchertitle", vchInfo.Title);
                }
                else
                {
                    IVoucherService service = ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;
                    VoucherInfo vchInfo = service.CreateByDtoInfo(pc.Dtoobjdto);
                    pc.Dtoobjdto.SetDynamicFieldValue("vouchername", vchInfo.Name);
                    pc.Dtoobjdto.SetDynamicFieldValue("vouchertitle", vchInfo.Title);
                }
            }
            return true;
        }
        /// <summary>
        /// 实际创建 列定义方案
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected override bool CreateColumnSolution(ParamContext pc)
        {
            // Gated by the same "IsSearch" option as CreateSearch. A null result falls back to the
            // DTO's own name: for a DTO named "Foo", "columnsetsolution" is "Foo".
            if (ProcessHelper.GetAdvanceConfig(pc, "IsSearch"))
            {
                IColumnSetSolutionService service = ServiceFactory.getService(typeof(IColumnSetSolutionService)) as IColumnSetSolutionService;
                ColumnSetSolutionDTO Result = service.CreateByDtoInfo(pc.Dtoobjdto);
                if (Result != null)
                    pc.Dtoobjdto.SetDynamicFieldValue("columnsetsolution", Result.Name);
                else
                    pc.Dtoobjdto.SetDynamicFieldValue("columnsetsolution", pc.Dtoobjdto.Name);
            }
            return true;
        }

        /// <summary>
        /// 实际创建 查询
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected override bool CreateSearch(ParamContext pc)
        {
            // Stores the created search's name under "searchname"; with "IsSearch" off, nothing is
            // created and true is still returned.
            if (ProcessHelper.GetAdvanceConfig(pc, "IsSearch"))
            {
                ISearchInfoService service = ServiceFactory.getService(typeof(ISearchInfoService)) as ISearchInfoService;
                SearchInfoAA searchInfo = service.CreateByDtoInfo(pc.Dtoobjdto);
                pc.Dtoobjdto.SetDynamicFieldValue("searchname", searchInfo.Name);
            }
            return true;
        }

        /// <summary>
        /// 实际创建 相关设置-参照设置
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected override bool CreateRefSet(ParamContext pc)
        {
            // The base step runs first. The reference set is built only when there is no solution
            // DTO or it has reference items.
            base.CreateRefSet(pc);
            if (pc.MDSolutionDTO == null || pc.MDSolutionDTO.HasItems_Refset())
            {
                IReferService service = ServiceFactory.getService(typeof(IReferService)) as IReferService;
                RefSetDTO refsetdto = service.CreateByDtoInfo(pc.Dtoobjdto);
                string result = "";
                // A null result falls back to "Ref" plus the DTO name: "Foo" gives "RefFoo".
                if (refsetdto != null) result = refsetdto.DataSourceKey;
                else result = "Ref" + pc.Dtoobjdto.Name;
                pc.Dtoobjdto.SetDynamicFieldValue("refset", result);
            }

            return true;
        }
        /// <summary>
        /// 实际创建 视图集
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected override bool CreateViewSet(ParamContext pc)
        {
            // Nothing from the created view set is written back to the DTO.
            if (pc.MDSolutionDTO == null || pc.MDSolutionDTO.HasItems_ViewSet())
            {
                IViewSetService service = ServiceFactory.getService(typeof(IViewSetService)) as IViewSetService;

                service.CreateByDtoInfo(pc.Dtoobjdto);
            }
            return true;
        }
        /// <summary>
        /// 实际创建 工具栏
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected override bool CreateBusOperation(ParamContext pc)
        {
            // With "IsToolBar" on, the whole list of created operations is stored as one dynamic
            // field.
            if (ProcessHelper.GetAdvanceConfig(pc, "IsToolBar"))
            {
                IBusOperationMainService service = ServiceFactory.getService(typeof(IBusOperationMainService)) as IBusOperationMainService;
                List<BusOperationMainDTO> busopmainlists = service.CreateByDtoInfo(pc.Dtoobjdto);
                //添加字段对应的业务操作列表
                pc.Dtoobjdto.SetDynamicFieldValue("busopmainlist", busopmainlists);
            }
            return true;
        }
        /// <summary>
        /// 实际创建 功能权限
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected override bool CreateAuth(ParamContext pc)
        {
            // The parent function is the left class menu's code, but only while
            // LeftClassEntityCode is set. Example: on CreateProc's second run both are cleared, so
            // the parent code is "". The entity is looked up again by pc.EntityCode and handed to
            // the rights service with the menu and source codes.
            string leftclassentitycode = pc.LeftClassEntityCode;
            string parentfunctionCode = pc.LeftClassMenuDto == null ? "" : pc.LeftClassMenuDto.Code;
            string sourcefunctioncode = pc.SourceMenuDto == null ? "" : pc.SourceMenuDto.Code;
            string originalfunctionCode = pc.Menudto.Code;
            if (string.IsNullOrEmpty(leftclassentitycode))
            {
                parentfunctionCode = string.Empty;
            }
            //需要功能权限配置
            if (ProcessHelper.GetAdvanceConfig(pc, "IsFunctionAuth"))
            {

                IDTODictService DTOservice = ServiceFactory.getService(typeof(IDTODictService)) as IDTODictService;
                DTOInfo entity = DTOservice.getDtoByName(pc.EntityCode);

                IFunctionAuthService service = ServiceFactory.getService(typeof(IFunctionAuthService)) as IFunctionAuthService;
                service.CreateByDtoInfo(originalfunctionCode, parentfunctionCode, sourcefunctioncode, entity);
            }
            return true;
        }

        #region ITypeCommander 成员
        /// <summary>
        /// 创建 DtoObj和数据库表
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected override int CreateDtoMetaAndTable(ParamContext pc)
        {
            // Returns 0 when the DTO already exists, after only making sure its relation fields
            // are in place. Otherwise it returns 1, including for unknown arch type codes, where
            // the switch creates nothing.
            int re = 1;

            //不重复>>
            string dtoId = ProcessHelper.GetDtoId(pc.EntityCode);
            if (!string.IsNullOrEmpty(dtoId))//如果dto已经存在直接返回，这种情况是因为选择了菜单
            {
                // The left tree DTO is named by LeftClassEntityCode when set, else by
                // LeftClassArchDtoName.
                string leftTreeDTOName = string.IsNullOrEmpty(pc.LeftClassEntityCode) ? pc.LeftClassArchDtoName : pc.LeftClassEntityCode;
                CheckRelationAndCreate(pc, leftTreeDTOName, pc.EntityCode, true);
                return 0;
            }
            //不重复<<

            switch (pc.ArchType.Code)
            {
                case "1":
                    CreateNoLevelNoClassArch1(pc);
                    break;
                case "2":
                    CreateLevelArch1(pc);
                    break;
                case "3":
                    CreateClassArch1(pc);
                    break;
                case "4":
                    // 没有层次和分类分类的档案
                    CreateNoLevelNoClassArch1(pc);
                    break;
                default:
                    break;
            }

            // Cached ORM metadata is dropped after new DTOs are persisted.
            ORM.ResetMetaDataCache();
            return re;
        }

        /// <summary>
        /// For code "3", it links the entity to the left tree (ListRelaField) and the left tree to
        /// itself (TreeParentField). For code "2", it links the entity to itself. Other codes leave
        /// both fields unchanged.
        /// </summary>
        private void CheckRelationAndCreate(ParamContext pc, string leftTreeDTOName, string entityCode, bool isCreate)
        {
            if (pc.ArchType.Code == "3")
            {
                pc.ListRelaField = CreateRelationWithEntityAndLeftClass(leftTreeDTOName, entityCode, isCreate);
                pc.TreeParentField = CreateRelationWithEntityAndLeftClass(leftTreeDTOName, leftTreeDTOName, isCreate);
            }
            else if (pc.ArchType.Code == "2")
            {
                pc.ListRelaField = CreateRelationWithEntityAndLeftClass(pc.EntityCode, pc.EntityCode, isCreate);
            }
        }

        /// <summary>
        /// Returns the field name of the from-property of an existing Bse2ClassType relation from
        /// the entity to the left tree, matching ids without regard to case. If none is found, it
        /// throws when isCreate is false. Otherwise it adds a navigation property and an id
        /// property to the entity, links them to the left tree's "id" property, and returns the id
        /// property's name.
        /// </summary>
        private string CreateRelationWithEntityAndLeftClass(string leftTreeDTOName, string entityCode, bool isCreate)
        {
            IDTODictService ser = ServiceFactory.getService(typeof(IDTODictService)) as IDTODictService;
            DTOInfo entityDtoInfo = ser.getDtoByName(entityCode);
            if (entityDtoInfo == null) throw new Exception("不存在实体" + entityCode);
            DTOInfo leftTreeDtoInfo = ser.getDtoByName(leftTreeDTOName);
            if (leftTreeDtoInfo == null) throw new Exception("不存在实体" + leftTreeDTOName);

            DTORelation[] dtoRelations = ser.getRelations(entityDtoInfo);
            foreach (DTORelation dtoRelation in dtoRelations)
            {
                // If a matching relation's from-property is missing from the entity's properties,
                // the search moves on to the next relation.
                if (string.Compare(entityDtoInfo.Id, dtoRelation.IdFromDto, true) == 0 && string.Compare(leftTreeDtoInfo.Id, dtoRelation.IdToDto, true) == 0 && dtoRelation.RelationType == RelationType.Bse2ClassType)
                {
                    string anr = dtoRelation.IdFromProperty;
                    DTOPropertyInfo[] pros = ser.getDtoProperties(entityDtoInfo);
                    if (pros == null || pros.Length == 0) throw new Exception("对应的eap_Dtoproperty表中不存在该实体" + entityDtoInfo.Title + "的属性！");
                    foreach (DTOPropertyInfo pro in pros)
                    {
                        if (string.Compare(dtoRelation.IdFromProperty, pro.Id, true) == 0)
                        {
                            return pro.FieldName;
                        }
                    }
                }
            }
            if (!isCreate) throw new Exception(leftTreeDTOName + "和" + entityCode + "之间关系没有创建！");
            // Equal names, ignoring case, mean a self-relation. For example, "Dept" and "dept"
            // give "Idparent"/"Parent"; different names give "IdClassArchClass"/"ClassArchClass".
            bool flag = string.Compare(leftTreeDTOName, entityCode, true) == 0;
            string idFromPropertyName = flag ? "Idparent" : "IdClassArchClass";
            string fromPropertyName = flag ? "Parent" : "ClassArchClass";
            DTOPropertyInfo[] propInfos = ser.getDtoProperties(entityDtoInfo);
            if (propInfos == null || propInfos.Length == 0) throw new Exception("对应的eap_Dtoproperty表中不存在该实体" + entityDtoInfo.Title + "的属性！");
            // New properties go after the existing ones: with 10 properties they get sort
            // positions 10 and 11.
            int fieldSort = propInfos.Length;

            DTOPropertyInfo toPropertyInfo = new DTOPropertyInfo();
            toPropertyInfo.Id = ObjectID.NewObjectID().ToString();
            toPropertyInfo.IdDto = entityDtoInfo.Id;
            toPropertyInfo.Name = fromPropertyName;
            // Only the id property below gets a field name; this object-typed property holds no
            // column of its own.
            toPropertyInfo.FieldName = null;
            toPropertyInfo.DefineLevel = DefineLevel.Custom;
            toPropertyInfo.NotNull = false;
            toPropertyInfo.Title = entityDtoInfo.Title + "分类";
            toPropertyInfo.Type = FieldType.Obj;
            toPropertyInfo.SupportMutiLanguage = true;
            // A failure to add the property is passed on, so no relation is created with the new
            // property ids.
            try
            {
                ser.createNewDtoProperty(entityDtoInfo, toPropertyInfo, fieldSort);
            }
            catch { throw; }

            fieldSort++;
            DTOPropertyInfo fromPropertyInfo = new DTOPropertyInfo();
            fromPropertyInfo.Id = ObjectID.NewObjectID().ToString();
            fromPropertyInfo.IdDto = entityDtoInfo.Id;
            fromPropertyInfo.Name = idFromPropertyName;
            fromPropertyInfo.FieldName = idFromPropertyName;
            fromPropertyInfo.DefineLevel = DefineLevel.Sys;
            fromPropertyInfo.NotNull = false;
            fromPropertyInfo.Title = "上级" + entityDtoInfo.Title;
            fromPropertyInfo.Type = FieldType.String;
            fromPropertyInfo.SupportMutiLanguage = true;
            try
            {
                ser.createNewDtoProperty(entityDtoInfo, fromPropertyInfo, fieldSort);
            }
            catch { throw; }

            // The relation's from side is the new string id property and its IdProperty is the
            // object property, pointing at the left tree DTO.
            DTORelation newRelation = new DTORelation();
            newRelation.Id = ObjectID.NewObjectID().ToString();
            newRelation.IdFromDto = entityDtoInfo.Id;
            newRelation.IdFromProperty = fromPropertyInfo.Id;
            newRelation.IdProperty = toPropertyInfo.Id;
            newRelation.RelationType = RelationType.Bse2ClassType;
            newRelation.IdToDto = leftTreeDtoInfo.Id;

            DTOPropertyInfo[] leftTreeProperties = ser.getDtoProperties(leftTreeDtoInfo);
            if (leftTreeProperties == null || leftTreeProperties.Length == 0) throw new Exception("对应的eap_Dtoproperty表中不存在该实体" + leftTreeDtoInfo.Title + "的属性！");
            // If the left tree has no "id" field, IdToProperty stays unset when the relation is
            // saved.
            foreach (DTOPropertyInfo pro in leftTreeProperties)
            {
                if (string.Compare(pro.FieldName, "id", true) == 0)
                {
                    newRelation.IdToProperty = pro.Id;
                    break;
                }
            }
            ser.CreateNewOnlyRelation(newRelation);
            return idFromPropertyName;
        }

        /// <summary>
        /// 没有层次和分类的档案类型
        /// </summary>
        /// <param name="pc"></param>
        private void CreateNoLevelNoClassArch1(ParamContext pc)
        {
            // Used for codes "1" and "4". A fixed template DTO is adapted to the context by
            // ProcessHelper and persisted.
            DTOObjDTO templateDto = ProcessHelper.GetDtoObjDto("E11A4862-66FD-40B3-9554-DC60066E85CC");
            DTOObjDTO dto = ProcessHelper.GetBaseChangedDtoObjDto(templateDto, pc);
            ProcessHelper.PersistDtoObjDto(dto);
        }
        /// <summary>
        /// 有层次没有分类的档案
        /// </summary>
        /// <param name="pc"></param>
        private void CreateLevelArch1(ParamContext pc)
        {
            // The template's "idparent" and "parent" properties are pointed at the new DTO itself,
            // which makes its levels self-referencing. Names are compared without regard to case.
            DTOObjDTO templateDto = ProcessHelper.GetDtoObjDto("0550820A-2B16-4144-A22C-EE6BAC77CA46");
            DTOObjDTO dto = ProcessHelper.GetBaseChangedDtoObjDto(templateDto, pc);

            foreach (DTOPropertyDTO dtoProperty in dto.DTOPropertyDTOs)
            {
                if (dtoProperty.Name.Equals("idparent", StringComparison.CurrentCultureIgnoreCase))
                {
                    dtoProperty.IdToDTO = dto.ID;
                }
                if (dtoProperty.Name.Equals("parent", StringComparison.CurrentCultureIgnoreCase))
                {
                    dtoProperty.IdToDTO = dto.ID;
                    dtoProperty.ToDTO = dto;
                }
            }
            ProcessHelper.PersistDtoObjDto(dto);
        }
        /// <summary>
        /// 有层次和分类的档案
        /// </summary>
        /// <param name="pc"></param>
        private void CreateClassArch1(ParamContext pc)
        {
            DTOObjDTO leftTreeInstDto = null;
            // With no existing left class DTO name, a new left class DTO is built from its own
            // template and given the same self-referencing parent links. Otherwise the existing
            // one is looked up by name.
            if (string.IsNullOrEmpty(pc.LeftClassArchDtoName))//说明选择的是新的档案菜单
            {
                DTOObjDTO leftTreeTemplateDto = ProcessHelper.GetDtoObjDto("E3060205-7DE0-4596-9B6E-6C1A0105AF65");
                leftTreeInstDto = ProcessHelper.GetBaseChangedDtoObjDto(leftTreeTemplateDto, pc);
                foreach (DTOPropertyDTO dtoProperty in leftTreeInstDto.DTOPropertyDTOs)
                {
                    DTOPropertyDTO leftTreeDtoProp = dtoProperty;
                    
                    if (leftTreeDtoProp.Name.Equals("idparent", StringComparison.CurrentCultureIgnoreCase))
                    {
                        leftTreeDtoProp.IdToDTO = leftTreeInstDto.ID;
                    }
                    if (leftTreeDtoProp.Name.Equals("parent", StringComparison.CurrentCultureIgnoreCase))
                    {
                        leftTreeDtoProp.IdToDTO = leftTreeInstDto.ID;
                        leftTreeDtoProp.ToDTO = leftTreeInstDto;
                    }
                }
                
                leftTreeInstDto.Name = pc.LeftClassEntityCode;
                leftTreeInstDto.Title = pc.Menudto.Name + "分类";
                // Example: module code "AA" and left class entity "Cls" give table "AA_Cls" and
                // class "<package ns>.Cls".
                leftTreeInstDto.TableName = pc.ModuleCode + "_" + pc.LeftClassEntityCode;
                leftTreeInstDto.ClassName = leftTreeInstDto.Package.Ns + "." + pc.LeftClassEntityCode;
                // The left tree is persisted before the main DTO, which points at it.
                ProcessHelper.PersistDtoObjDto (leftTreeInstDto);
            }
            else
            {
                IDTOObjService dtoObjservice = ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService;
                int recordCount = 0;
                // Single quotes are doubled so the name stays a literal inside the filter text.
                leftTreeInstDto = dtoObjservice.FindFirst(ref recordCount, new DTOObjDTO(), "name='" + pc.LeftClassArchDtoName.Replace("'", "''") + "'");
            }

            DTOObjDTO templateDto = ProcessHelper.GetDtoObjDto("6201A46A-3C2E-48FA-8EBC-EE1103ADA87E");
            DTOObjDTO dto = ProcessHelper.GetBaseChangedDtoObjDto(templateDto, pc);


            // The main DTO's "idClassArchClass" and "ClassArchClass" properties are pointed at the
            // left tree DTO found or created above.
            foreach (DTOPropertyDTO dtoProperty in dto.DTOPropertyDTOs)
            {
                DTOPropertyDTO leftTreeDtoProp = dtoProperty;
                if (leftTreeDtoProp.Name.Equals("idClassArchClass", StringComparison.CurrentCultureIgnoreCase))
                {
                    leftTreeDtoProp.IdToDTO = leftTreeInstDto.ID;
                }
                if (leftTreeDtoProp.Name.Equals("ClassArchClass", StringComparison.CurrentCultureIgnoreCase))
                {
                    leftTreeDtoProp.IdToDTO = leftTreeInstDto.ID;
                    leftTreeDtoProp.ToDTO = leftTreeInstDto;
                }
            }

            ProcessHelper.PersistDtoObjDto (dto);
        }
        #endregion ITypeCommander 成员
    }
}
