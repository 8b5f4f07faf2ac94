/*
 * Copies an existing voucher definition into a new menu entry, carrying its DTO metadata, tables,
 * relations, view sets, column and search schemes, business operations, rights and an optional
 * message template. All steps share one ParamContext: CopyProcInit loads the source voucher, its
 * DTO object and its old menu into it, and later steps read those values back. CopyVch must run
 * before CopySearch, because CopySearch reads the "templateName" entry that CopyVch adds. CopyVch
 * must also run before CopyProcEnd, because the message template looks up the "vouchertypeid"
 * dynamic field that CopyVch stores. CopyDtoMetaAndTable clones the header DTO, its details and
 * their children, rewrites the relation properties between the clones, then persists them and
 * builds their tables and relations.
 */
using System;
using System.Collections.Generic;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Domains;
using Ufida.T.IDE.BE;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.MetaInfo.Query;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.SM.MessageCenter.Interface;
using Ufida.T.IDE.BE.Enumerations;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.SystemObject.TongGrid;
using Ufida.T.SM.Utility.Util;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Interface;
using Ufida.T.IDE.BE.Enumerations;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.DBServerOperator.Util;
using System.Collections;
using IVoucherService = Ufida.T.IDE.Interface.IVoucherService; // both namespaces imported have an IVoucherService: this file means the IDE one

namespace Ufida.T.IDE.BP
{
    /// <summary>
    /// 一表体拷贝处理基类
    /// </summary>
    partial class VchCopyProcess : CopyProcess
    {
        //新单据相关
        string _menuCode = null;
        /// <summary>
        /// 新单据相关
        /// </summary>
        public string MenuCode
        {
            // Set by the ParamContext constructor from the new menu's code.
            get { return _menuCode; }
            set { _menuCode = value; }
        }
        ParamContext _pC = null;
        /// <summary>
        /// 新单据相关
        /// </summary>
        public ParamContext PC
        {
            // Holds the context passed to the public constructor; the protected constructor leaves
            // it null.
            get { return _pC; }
            set { _pC = value; }
        }
        /// <summary>
        /// Only the ParamContext constructor sets this flag; the protected parameterless
        /// constructor leaves it false. CopyProcInit reads the option into a local with the same
        /// name, so this field keeps its constructor value. Every TFlag set from it gets 0 when
        /// custom development is allowed and 1 otherwise.
        /// </summary>
        bool allowCustomerDevelop = false;
        /// <summary>
        /// These services are resolved once per instance, when the fields are initialised. The `as`
        /// cast leaves a field null if the factory returns an object of another type.
        /// </summary>
        IVoucherService vourcherService = ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;
        IDTODictService dtoDictService = ServiceFactory.getService(typeof(IDTODictService)) as IDTODictService;
        IDTOObjService objService = ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService;
        ISearchInfoService searchInfoService = ServiceFactory.getService(typeof(ISearchInfoService)) as ISearchInfoService;
        IColumnSetSolutionService columnSolutionService = ServiceFactory.getService(typeof(IColumnSetSolutionService)) as IColumnSetSolutionService;
        IAccountOptionService opservice = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;

        

        /// <summary>
        /// Leaves the menu code, the context and the custom-development flag at their defaults.
        /// </summary>
        protected VchCopyProcess() { }

        /// <summary>
        /// 新单据相关
        /// </summary>
        /// <param name="pc"></param>
        public   VchCopyProcess(ParamContext pc)
        {
            _pC = pc;
            // The menu DTO is required because its code becomes the new menu code below.
            if (pc.Menudto == null)
                throw new Exception("新创建的菜单不存在！");

            _menuCode = pc.Menudto.Code;
            // The unboxing cast requires the account option to come back as a boxed bool.
            allowCustomerDevelop = (bool)opservice.GetAccValue(typeof(bool),"AllowCustomerDevelop");
        }

        #region CopyTemplate
        /// <summary>
        /// Fills the context before any copy step: SourceVoucherInfo, Dtoobjdto with its dynamic
        /// fields, and CopyOriginalMenuDto. Every later method reads these values.
        /// </summary>
        protected override void CopyProcInit(ParamContext pc)
        {
            if (pc == null)
                throw new Exception("传递的ParamContext参数上下文为空！");

            if (pc.Menudto == null)
                throw new Exception("新创建的菜单不存在！");

            string newMenuCode = pc.Menudto.Code; //新单据菜单编码
            // CopyOriginal holds the id of the voucher being copied. It is stored in the context
            // before the null check, so a missing voucher leaves SourceVoucherInfo null when the
            // exception is thrown.
            VoucherInfo originalVchInfo = vourcherService.FindById(pc.CopyOriginal); //被复制的单据
            pc.SourceVoucherInfo = originalVchInfo;
            if (originalVchInfo == null)
                throw new Exception("复制于的档案不存在!");

            // The DTO registered under the context's EntityCode becomes the working DTO object for
            // the new voucher.
            DTOInfo dtoInfo = dtoDictService.getDtoByName(pc.EntityCode);

            Ufida.T.EAP.MetaInfo.DTOObjDTO dtoObjDTO = objService.FindById(dtoInfo.Id);

            // Looks up the source voucher's own DTO object by name. Only the first match is used,
            // and it is tagged with the source voucher's name.
            object obj = objService.FindList("", "Name='" + originalVchInfo.DtoName + "'");
            Ufida.T.EAP.MetaInfo.DTOObjDTO newdtoObjDTO = null;
            if (((IList)obj).Count > 0)
            {
                newdtoObjDTO = ((IList)obj)[0] as Ufida.T.EAP.MetaInfo.DTOObjDTO;
                newdtoObjDTO.SetDynamicFieldValue("vouchername", originalVchInfo.Name);
            }
            // From here on, Dtoobjdto carries the source DTO object and the new menu's code, title
            // and type as dynamic fields. CopyVch, CopySearch and SaveSMSTemplate read these
            // fields back.
            pc.Dtoobjdto = dtoObjDTO;

            //增加一个动态属性，存储的是所引用的THead上下文
            pc.Dtoobjdto.SetDynamicFieldValue("oldvoucherdto", newdtoObjDTO);
            //增加menucode动态属性
            pc.Dtoobjdto.SetDynamicFieldValue("menucode", pc.Menudto.Code);
            //增加menutoe动态属性
            pc.Dtoobjdto.SetDynamicFieldValue("menutitle", pc.Menudto.Name);
            //增加menutype动态属性
            pc.Dtoobjdto.SetDynamicFieldValue("menutype", pc.MenuType.Code);

            //找此单据所在的老菜单，为了得到老菜单的code
            MenuInfoDTO menuInfoDto = ProcessHelper.FindMenuDTOByVoucherID(originalVchInfo.ID.ToString(), 2); 
            // The old menu is required because CopyColumnSolution, CopySearch and CopyAuth all
            // read CopyOriginalMenuDto.
            if (menuInfoDto == null)
                throw (new Exception(originalVchInfo.Name + "对应的菜单没有找到！"));
            string menuCode = menuInfoDto.Code;
            string vouchertypeid = menuInfoDto.ID.ToString();

            pc.CopyOriginalMenuDto = menuInfoDto;

            bool allowCustomerDevelop = (bool)opservice.GetAccValue(typeof(bool), "AllowCustomerDevelop");//创建的参数是公式体系化的

            // Both the source voucher and the new DTO object get the same TFlag. It comes from a
            // fresh read of the account option, not from the field.
            originalVchInfo.TFlag = allowCustomerDevelop ? 0 : 1;
            pc.Dtoobjdto.TFlag = allowCustomerDevelop ? 0 : 1;
        }
        #endregion

        /// <summary>
        /// 复制完成后执行的处理
        /// </summary>
        protected override void CopyProcEnd(ParamContext pc)
        { 
            // Both steps run after the copy itself. The template step depends on the
            // "vouchertypeid" and "vouchername" fields written in CopyVch.
            SaveVchAssociateInfo(pc);
            SaveSMSTemplate(pc);
        }

        /// <summary>
        ///处理消息提醒
        /// </summary>
        /// <param name="pc"></param>
        private static void SaveSMSTemplate(ParamContext pc)
        {
            //当消息提醒配置项为true时，才执行此方法
            if (!ProcessHelper.GetAdvanceConfig(pc, "IsMessage"))
                return;
            //只有在第一次创建明细时才新建模板。
            if (!string.IsNullOrEmpty(pc.Dtoobjdto.GetDynamicFieldValue("IsExistSMSTemplate") as string))
                return;
            // The voucher type id that CopyVch generated serves as the template's message object.
            string oldvoucheid = pc.Dtoobjdto.GetDynamicFieldValue("vouchertypeid") as string;
            ISMSTemplate tempserv = ServiceFactory.getService(typeof(ISMSTemplate)) as ISMSTemplate;

            //查看当前数据表示哪个单据模板...根据模板ID
            IList<SMSTemplateDTO> list = tempserv.FindList(string.Format("MessageObject='{0}' and messagetype is null", oldvoucheid));
            //表示此单据的消息模板曾经已经被创建过
            if (list.Count > 0)
                return;
            // Reaching this point means messages are enabled, no template was flagged on this DTO,
            // and none exists for this voucher type.
            SMSTemplateDTO smsdto = new SMSTemplateDTO();
            smsdto.ID = ObjectID.NewObjectID().ToString();
            string vchname = pc.Dtoobjdto.GetDynamicFieldValue("vouchername") as string;
            string dtoname = pc.Dtoobjdto.Name;
            // Given dtoname "NewSalesAccess" and vchname "Sales", the subject becomes
            // "在[NewSalesAccess_VoucherDate]创建了[SystemInfo_Sales],其单据编号为[NewSalesAccess_Code]。",
            // and the select fields below become "NewSalesAccess.VoucherDate as
            // NewSalesAccess_VoucherDate,NewSalesAccess.Code as NewSalesAccess_Code". The
            // placeholders and the column aliases therefore share the same prefix.
            smsdto.SubjectValue = string.Format("在[{0}_VoucherDate]创建了[SystemInfo_{1}],其单据编号为[{2}_Code]。", dtoname, vchname, dtoname);
            smsdto.SubjectTitle = "在[单据日期]创建了[单据名称],其单据编号为[单据编号]。";
            smsdto.MessageObject = oldvoucheid;//与表头的单据关联在一块
            smsdto.SelectFields = string.Format("{0}.VoucherDate as {1}_VoucherDate,{2}.Code as {3}_Code", dtoname, dtoname, dtoname, dtoname);
            smsdto.Status = DTOStatus.New;
            tempserv.Create(smsdto);
            // Flags the DTO object so that a later call returns at the IsExistSMSTemplate check
            // without querying the service.
            pc.Dtoobjdto.SetDynamicFieldValue("IsExistSMSTemplate", "1");
        }


        #region 虚方法的重写

        /// <summary>
        /// 复制单据
        /// </summary>
        /// <param name="pc">参数上下文</param>
        protected override bool CopyVch(ParamContext pc)
        {
            IVoucherService vourcherService = ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;
            // 新复制出的单据
            VoucherInfo newVch = vourcherService.Copy(pc);
            VoucherInfo oldVch = pc.SourceVoucherInfo;

            //原单据的DTO Dictionary_DTO
            DTOObjDTO originalVchDto = pc.Dtoobjdto.GetDynamicFieldValue("oldvoucherdto") as DTOObjDTO;
            //复制的DTO NewSalesAccess
            DTOObjDTO newVchDto = pc.Dtoobjdto;

            // Detail DTO names are derived from voucher names, once for the source voucher and
            // once for the new one.
            string originalVchDetailDtoName = ProcessHelper.GetVoucherDetailDtoNameByVoucherName(oldVch.Name);//BdDetailDTO
            string newVchDetailDtoName = ProcessHelper.GetVoucherDetailDtoNameByVoucherName(newVch.Name);//BdDetail

            //DrtailToMaster PropName
            string originalLink_Master_DetailName = ProcessHelper.GetRelationPropName(originalVchDetailDtoName, originalVchDto.ID.ToString());//BdDetailDTO.Dictionary
            // Gives the detail-to-master property names, resolved for each detail DTO name against
            // its header's id.
            string newLink_Master_DetailName = ProcessHelper.GetRelationPropName(newVchDetailDtoName, newVchDto.ID.ToString());//BdDetail.NewSalesAccess
            
            //<<-----------------------------------复制态明细dto元数据处理
            DTOObjDTO newVchDetailDto = null;
            // If no detail DTO with that name exists, newVchDetailDto stays null, and the new
            // master-to-detail relation name is left empty.
            IList list = objService.FindList("", "name='" + newVchDetailDtoName + "'");
            if (list.Count > 0)
            {
                // Only the first DTO object with the detail name is taken. It is stored as
                // "firstdetaildto" on the header DTO object, which is also pc.Dtoobjdto.
                newVchDetailDto = list[0] as DTOObjDTO;
                newVchDetailDto.TFlag = allowCustomerDevelop ? 0 : 1;
                newVchDto.SetDynamicFieldValue("firstdetaildto", newVchDetailDto);
                pc.Dtoobjdto.SetDynamicFieldValue("firstdetaildto", newVchDetailDto);//复制态需求为单表头无表体
            }

            // When the source detail DTO is not registered, baseDto is null and the old
            // master-to-detail name below is left empty.
            DTOInfo baseDto = dtoDictService.getDtoByName(originalVchDetailDtoName);
            //<<-----------------------------------原单据的相关链接信息处理
            //Link_Master_DetailName字段代表的是 分录到表头的属性名
            string originalDtoLinkDetailPropName = baseDto == null ? string.Empty : ProcessHelper.GetRelationPropName(oldVch.DtoName, baseDto.Id);
            string newDtoLinkDetailPropName = newVchDetailDto == null ? string.Empty : ProcessHelper.GetRelationPropName(newVchDto.Name, newVchDetailDto.ID.ToString());

            //增加一个动态属性，存储的是所引用的前台TDetail上下文
            newVchDto.SetDynamicFieldValue("oldVchDetailDtoName", originalVchDetailDtoName);
            //增加一个动态属性，存储的是所引用的后台TDetail上下文
            newVchDto.SetDynamicFieldValue("newVchDetailDtoName", newVchDetailDtoName);

            //保存四个联系相关属性
            newVchDto.SetDynamicFieldValue("oldDetail_Master_RelationPropName", originalLink_Master_DetailName);
            // Four names are stored: old and new detail-to-master, and old and new
            // master-to-detail. Any of them can be empty when its lookup found nothing.
            newVchDto.SetDynamicFieldValue("newDetail_Master_RelationPropName", newLink_Master_DetailName);
            newVchDto.SetDynamicFieldValue("oldMaster_Detail_RelationPropName", originalDtoLinkDetailPropName);
            newVchDto.SetDynamicFieldValue("newMaster_Detail_RelationPropName", newDtoLinkDetailPropName);
            //保存完毕

            pc.Dtoobjdto.TFlag = allowCustomerDevelop ? 0 : 1;

            // A fresh id becomes the new voucher type. It is saved with the new menu's code and
            // name, the module, the entity, and the IsAudit and IsMessage settings.
            string vouchertypeid = ObjectID.NewObjectID().ToString();
            ProcessHelper.SaveVoucherType(vouchertypeid, pc.Menudto.Code,pc.Menudto.Name, pc.ModuleCode, pc.EntityCode, ProcessHelper.GetAdvanceConfig(pc, "IsAudit"),ProcessHelper.GetAdvanceConfig(pc,"IsMessage"));
            // SaveSMSTemplate later reads this id.
            pc.Dtoobjdto.SetDynamicFieldValue("vouchertypeid", vouchertypeid);
            //生成编码规则表数据并修改编码规则表
            if (ProcessHelper.GetAdvanceConfig(pc, "IsVoucherCode"))
            {
                // Coding-rule rows are tied to the new voucher's title, the new voucher type and
                // the new DTO object.
                ProcessHelper.SaveCodingRuleRelationWithPrefixion(newVch.Title, vouchertypeid, newVchDto.ID.ToString());              
            }

            if (ProcessHelper.GetAdvanceConfig(pc, "IsVoucherDesign"))
            {
                string moduleid = ProcessHelper.FindModuleIDByCode(pc.ModuleCode);
                // The designer tree is saved only when the module code resolves to an id.
                if (!string.IsNullOrEmpty(moduleid))
                {
                    ProcessHelper.SaveVoucherDesignerTree(newVch.ID.ToString(), moduleid);
                }

            }
            
                //复制的时候，表头名称取新复制出的单据名称
                string newname = newVch == null ? string.Empty : newVch.Name;
                // CopySearch reads this entry with the indexer, so this step has to come first.
                pc.DynamicPropertys.Add("templateName", newname);
                //区分DTO的名称与菜单显示的名称
                pc.Dtoobjdto.SetDynamicFieldValue("vouchername", newname);
            // This method returns true on every path that finishes. Failures surface only as
            // exceptions.
            return true;
        }

        protected override bool CopyColumnSolution(ParamContext pc)
        {
            // View sets are looked up under the source voucher's old menu, which CopyProcInit
            // stored.
            string menuid = pc.CopyOriginalMenuDto.ID.ToString();
             IViewSetService vsService = ServiceFactory.getService(typeof(IViewSetService)) as IViewSetService;
            IList list = vsService.FindList("", "idMenu='"+menuid+"'");

            foreach (ViewSetDTO vsdto in list)
            {
                // Only view sets whose module id matches this fixed GUID, ignoring case, are
                // scanned.
                if (string.Compare(vsdto.IDViewModule.ToString(), "2996A66C-92FB-42DE-96A6-0FCD3639FAA2", true) == 0)
                {
                    foreach (ViewSetItemDTO vsdetaildto in vsdto.ViewSetItemDTOs)
                    {
                        // The parameter code id is upper-cased before it is compared with the
                        // fixed GUID, so the comparison ignores case.
                        if (vsdetaildto.ParameterCode.Id.ToUpper() == "9CB1E186-281E-4122-A215-C879A9A98D7C")
                        {
                            // An empty parameter value falls back to the source voucher's DTO
                            // name.
                            string originalDtoName = string.IsNullOrEmpty(vsdetaildto.ParameterValue) ? pc.SourceVoucherInfo.DtoName : vsdetaildto.ParameterValue;
                            // Only the first matching parameter is copied. The result is false if
                            // none is found, or if no column scheme has the name it gives.
                            ColumnSetSolutionDTO dto = columnSolutionService.Copy(originalDtoName , pc);
                            if (dto == null)
                                return false;

                            dto.TFlag = allowCustomerDevelop ? 0 : 1;
                            // Stores the copied column scheme's name under "columnsetsolution".
                            pc.DynamicPropertys.Add("columnsetsolution", dto.Name);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Scans the same view sets as CopyColumnSolution, but matches a different parameter code,
        /// and copies the search scheme that the parameter names.
        /// </summary>
        protected override bool CopySearch(ParamContext pc)
        {
            string menuid = pc.CopyOriginalMenuDto.ID.ToString();
            IViewSetService vsService = ServiceFactory.getService(typeof(IViewSetService)) as IViewSetService;
            IList list = vsService.FindList("", "idMenu='" + menuid + "'");
            // Both values come from CopyProcInit. The template name comes from CopyVch.
            DTOObjDTO originalVchDto = pc.Dtoobjdto.GetDynamicFieldValue("oldvoucherdto") as DTOObjDTO;
            VoucherInfo originalVch = pc.SourceVoucherInfo;
            string templatename = pc.DynamicPropertys["templateName"] as string;

            foreach (ViewSetDTO vsdto in list)
            {
                if (string.Compare(vsdto.IDViewModule.ToString(), "2996A66C-92FB-42DE-96A6-0FCD3639FAA2", true) == 0)
                {
                    foreach (ViewSetItemDTO vsdetaildto in vsdto.ViewSetItemDTOs)
                    {
                        if (vsdetaildto.ParameterCode.Id.ToUpper() == "5A1D58AD-3462-49B8-897D-E335F9BBB1AD")
                        {
                            // Copying happens only while no "searchname" entry exists. If one is
                            // already set, the loop runs on and the method returns false.
                            if (!pc.DynamicPropertys.ContainsKey("searchname"))
                            {
                                //copy查询方案
                                originalVchDto.TFlag = allowCustomerDevelop ? 0 : 1;
                                pc.Dtoobjdto.TFlag = allowCustomerDevelop ? 0 : 1;
                                // Passes the parameter value, both DTO objects, the new template
                                // name and the source voucher's name. The copied scheme's name is
                                // kept under "searchname".
                                string searchInfoName = searchInfoService.CopySearchInfroAA(vsdetaildto.ParameterValue, pc.Dtoobjdto, originalVchDto, templatename, originalVch.Name);
                                pc.DynamicPropertys.Add("searchname", searchInfoName);
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        protected override bool CopyViewSet(ParamContext pc)
        {
            IViewSetService viewSetService = ServiceFactory.getService(typeof(IViewSetService)) as IViewSetService;
            // Delegates the whole copy to the view set service and returns its result unchanged.
            return viewSetService.Copy(pc);
            
        }

        protected override bool CopyBusOperation(ParamContext pc)
        {
            IBusOperationMainService service = ServiceFactory.getService(typeof(IBusOperationMainService)) as IBusOperationMainService;
            // Delegates to the business operation service with the full context.
            return service.Copy(pc);
        }
        protected override bool CopyAuth(ParamContext pc)
        {
            Ufida.T.EAP.Privilege.Interface.IFunctionAuthService functionAuthService = (Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.Privilege.Interface.IFunctionAuthService)) as Ufida.T.EAP.Privilege.Interface.IFunctionAuthService);
            // Missing source or old menus become empty codes rather than stopping the call. Rights
            // go from the old menu code to the new one, with the source menu code passed as the
            // base.
            string basemenuCode = pc.SourceMenuDto == null ? "" : pc.SourceMenuDto.Code;
            string copymenuCode = pc.CopyOriginalMenuDto == null ? "" : pc.CopyOriginalMenuDto.Code;
            string newMenuCode = pc.Menudto.Code;
            return functionAuthService.CopyFunctionFieldOP(copymenuCode, newMenuCode, basemenuCode);
        }

        //创建元数据和表
        /// <summary>
        /// 拷贝表头DTO元数据及DTOMeta接口（含数据表）
        /// </summary>
        protected override Int32 CopyDtoMetaAndTable(ParamContext pc)
        {
            // Returns -1 when the source header DTO is not registered, before anything is created.
            // Returns 1 after creating every cloned DTO, its table and its relations.
            try
            {
                #region 基础检查
                if (null == pc)
                    throw new Exception("传递的ParamContext参数上下文为空！");

                if (string.IsNullOrEmpty(pc.EntityCode))
                    throw new Exception("实体编码不能为空！");
                #endregion

                //准备数据结构
                Dictionary<string, DTOObjDTO> newDtoId_NewDto_DIC = new Dictionary<string, DTOObjDTO>(); //保存 新DTO键值对(新DTOId-DTOObjDTO)
                // The old-to-new DTO id map and the property id map are filled by ProcessHelper
                // through ref. The relation map is published unchanged at the end.
                Dictionary<String, String> oldDtoId_NewDtoId_DIC = new Dictionary<string, string>();//保存 DTOId键值对(旧DTOId-新DTOId)
                Dictionary<string, string> oldPropId_NewPropId_DIC = new Dictionary<string, string>();//保存 PropId键值对(旧PropId.ID-新PropId.ID)
                Dictionary<string, string> oldRelId_NewRelId_DIC = new Dictionary<string, string>();//保存 RelationId键值对(旧RelationId-新RelationId)
                // Clones are pushed header first, then details, then the details' children.
                // Popping therefore creates the deepest level first and the header last.
                Stack<DTOObjDTO> DTOObjDtos_DIC = new Stack<DTOObjDTO>();//保存 已创建的DTOObj对象 
                IDTODictService svr = ServiceFactory.getService(typeof(IDTODictService)) as IDTODictService;
                IDTOPropertyService svr2 = ServiceFactory.getService(typeof(IDTOPropertyService)) as IDTOPropertyService;
                DTODictService dtoDictService = new DTODictService();

                IVoucherService vchSvr = ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;
                // Loads the source voucher again by CopyOriginal rather than using
                // SourceVoucherInfo.
                VoucherInfo oldVch = vchSvr.FindById(pc.CopyOriginal);
                DTOInfo baseDtoInfo = svr.getDtoByName(oldVch.DtoName);
                if (null == baseDtoInfo)
                {
                    return -1;
                }

                //通过DtoDict获取旧DtoMeta文件信息
                string oldDtoTablefield = string.Empty;
                // Among tables whose type is "Table", ignoring case, the lowest TabIndex wins, and
                // on a tie the first one seen is kept. Its ParentFieldName identifies the first
                // detail. With no such table, the field name stays empty.
                int minIndex = Int32.MaxValue;
                foreach (Ufida.T.EAP.SystemObject.TableInfo tableInfo in oldVch.Tables)
                {
                    if (string.Compare(tableInfo.TableType, "Table", true) == 0)// 当表名为Master_Detail时，排除
                    {
                        if (tableInfo.TabIndex < minIndex)
                        {
                            minIndex = tableInfo.TabIndex;
                            oldDtoTablefield = tableInfo.ParentFieldName;  
                        }
                    }
                }
                string firstDetailDTOId = string.Empty;
                //存储层次结构的新DTO树
                string entityCode = pc.EntityCode;
                // EntityCode and the menu name are changed on each clone so that the helper names
                // it, then restored at the end.
                string menuname = pc.Menudto.Name;
                int basesubname = 1;
                Dictionary<string, List<string>> newdto_subDto_DIC = new Dictionary<string, List<string>>();
                newdto_subDto_DIC.Add(baseDtoInfo.Id.ToString(), new List<string>());
                DTOObjDTO baseDto = ProcessHelper.GetDtoObjDto(baseDtoInfo.Id.ToString());
                // Besides cloning the header, this call fills the list of old sub-DTO ids under
                // the header's id, which the loop below walks.
                DTOObjDTO newBaseDto = ProcessHelper.GetBaseChangedDtoObjDto(baseDto, pc, ref oldDtoId_NewDtoId_DIC, ref oldPropId_NewPropId_DIC, ref newdto_subDto_DIC);//更改表头DTO名字
                newDtoId_NewDto_DIC.Add(((DTO)newBaseDto).ID.ToString(), newBaseDto);
                DTOObjDtos_DIC.Push(newBaseDto);

                // The field name found above selects which detail is the first one.
                firstDetailDTOId = ProcessHelper.GetFirstDetailDTOId(baseDto, oldDtoTablefield);//是否是单表单体，好把第一层明细设为 单据+明细
                Dictionary<string, List<string>> newsub_childsub_DIC = new Dictionary<string, List<string>>();
                foreach (string subdtoid in newdto_subDto_DIC[baseDtoInfo.Id.ToString()])
                {
                    string firstSubDTOId = subdtoid;
                    if (string.Compare(firstDetailDTOId, firstSubDTOId, true) == 0)
                    {
                        // Given entity "SaleOrderDTO", the first detail becomes
                        // "SaleOrderDetailDTO" with menu suffix 明细. A code without the "DTO"
                        // suffix, such as "Bill", gives "BillDetailDTO".
                        pc.EntityCode = entityCode.EndsWith("DTO") ? entityCode.Substring(0, entityCode.Length - 3) + "DetailDTO" : entityCode + "DetailDTO";
                        pc.Menudto.Name = menuname + "明细";
                    }
                    else
                    {
                        // Other details are numbered, starting at 1, and only they advance the
                        // counter. For example "SaleOrder1DetailDTO" gets 明细1 and
                        // "SaleOrder2DetailDTO" gets 明细2.
                        pc.EntityCode = entityCode.EndsWith("DTO") ? entityCode.Substring(0, entityCode.Length - 3) + basesubname + "DetailDTO" : entityCode + basesubname + "DetailDTO";
                        pc.Menudto.Name = menuname + "明细"+basesubname;
                        basesubname++;
                    }
                    // Dictionary.Add throws if the same sub-DTO id shows up twice.
                    newdto_subDto_DIC.Add(firstSubDTOId, new List<string>());
                    DTOObjDTO subdt = ProcessHelper.GetDtoObjDto(subdtoid);
                    // This call also records each detail's own sub-DTOs in newsub_childsub_DIC,
                    // keyed by the old detail id.
                    DTOObjDTO subobj = ProcessHelper.GetBaseChangedDtoObjDto(subdt, pc, ref oldDtoId_NewDtoId_DIC, ref oldPropId_NewPropId_DIC, ref newsub_childsub_DIC);//更改明细DTO名字
                    newDtoId_NewDto_DIC.Add(((DTO)subobj).ID.ToString(), subobj);
                    DTOObjDtos_DIC.Push(subobj);
                }

                Dictionary<string, List<string>> childsub_grandsub_DIC = new Dictionary<string, List<string>>();
                string basename = string.Empty;
                string basetitle = string.Empty;
                // Copying goes three levels deep: header, details, and the details' children.
                foreach (string subdtoid in newsub_childsub_DIC.Keys)
                {
                    string firstSubDTOId = subdtoid;
                    basesubname = 1;
                    // The key is an old detail id. Mapping it to the new id and then to the new
                    // DTO means children are named after the cloned detail.
                    string oldDTOId = oldDtoId_NewDtoId_DIC[firstSubDTOId];
                    DTOObjDTO olddto=newDtoId_NewDto_DIC[oldDTOId];
                    basename = olddto.Name;
                    basetitle = olddto.Title;
                    foreach (string childdtoid in newsub_childsub_DIC[firstSubDTOId])
                    {
                        // The counter restarts for each detail. For example, children of
                        // "SaleOrderDetailDTO" become "SaleOrderDetail1DetailDTO",
                        // "SaleOrderDetail2DetailDTO" and so on, with titles ending 明细1, 明细2.
                        pc.EntityCode = basename.EndsWith("DTO") ? basename.Substring(0, basename.Length - 3) + basesubname + "DetailDTO" : basename + basesubname + "DetailDTO";
                        pc.Menudto.Name = basetitle + "明细" + basesubname;
                        basesubname++;
                        childsub_grandsub_DIC.Add(childdtoid, new List<string>());
                        DTOObjDTO subdt = ProcessHelper.GetDtoObjDto(childdtoid);
                        DTOObjDTO subobj = ProcessHelper.GetBaseChangedDtoObjDto(subdt, pc, ref oldDtoId_NewDtoId_DIC, ref oldPropId_NewPropId_DIC, ref childsub_grandsub_DIC);//更改明细DTO名字
                        newDtoId_NewDto_DIC.Add(((DTO)subobj).ID.ToString(), subobj);
                        DTOObjDtos_DIC.Push(subobj);
                    }
                }            

                #region 创建部分
                NewDTOPersister persister = new NewDTOPersister();
                Stack<DTOObjDTO> subDTOObjDtos_DIC = new Stack<DTOObjDTO>();//保存 已创建的从DTOObj对象 
                // Each pass rewrites the DTO's relation properties to point at clones, then saves
                // it, builds its table and stacks it for relation creation.
                while (DTOObjDtos_DIC.Count > 0)
                {
                    DTOObjDTO dtoObj = DTOObjDtos_DIC.Pop();
                    Dictionary<string, string> rname_dto_DIC = new Dictionary<string, string>();

                    foreach (DTOPropertyDTO item in dtoObj.DTOPropertyDTOs)
                    {
                        DTOPropertyDTO prop = item;
                        // Only properties whose target is one of the cloned DTOs are rewritten.
                        // All others keep their old target.
                        if (prop.Type == "DTO" && oldDtoId_NewDtoId_DIC.ContainsKey(prop.IdToDTO.ToString()))
                        {
                            string newFromPropName = oldDtoId_NewDtoId_DIC[prop.IdToDTO.ToString()];
                            DTOObjDTO newToDto = newDtoId_NewDto_DIC[newFromPropName];
                            // The last three characters are cut, which is the "DTO" suffix on
                            // names such as "SaleOrderDTO" (giving "SaleOrder"). Names of three
                            // characters or fewer are used whole.
                            if (newToDto.Name.Length > 3)
                            {
                                prop.Name = newToDto.Name.Substring(0, newToDto.Name.Length - 3);
                            }
                            else
                            {
                                prop.Name = newToDto.Name;
                            }
                            prop.Title = prop.Name;
                            prop.FieldName = null;
                            prop.ToProperty = "ID";

                            // Gives "Id" followed by the target name with a lower-case first
                            // letter, so "SaleOrderDTO" yields "IdsaleOrderDTO". The old
                            // foreign-key name is mapped to this one, and Add throws if two
                            // properties share a FromProperty.
                            string propname = "Id" + newToDto.Name.Substring(0, 1).ToLower() + newToDto.Name.Substring(1);
                            rname_dto_DIC.Add(prop.FromProperty, propname);
                            prop.FromProperty = propname;

                            prop.IdToDTO = oldDtoId_NewDtoId_DIC[prop.IdToDTO.ToString()];
                            prop.ToDTO = newDtoId_NewDto_DIC[prop.IdToDTO.ToString()];
                        }
                        else if (prop.Type == "DTOCollection" && oldDtoId_NewDtoId_DIC.ContainsKey(prop.IdToDTO.ToString()))
                        {
                            string newFromPropName = oldDtoId_NewDtoId_DIC[prop.IdToDTO.ToString()];
                            DTOObjDTO newToDto = newDtoId_NewDto_DIC[newFromPropName];
                            if (newToDto.Name.Length > 3)
                            {
                                // Collections are named after the target plus "s", so
                                // "SaleOrderDetailDTO" gives "SaleOrderDetails".
                                prop.Name = newToDto.Name.Substring(0, newToDto.Name.Length - 3) + "s";
                            }
                            else
                            {
                                prop.Name = newToDto.Name + "s";
                            }

                            prop.Title = prop.Name;
                            prop.FieldName = null;
                            prop.FromProperty = "ID";

                            prop.ToProperty = "Id" + dtoObj.Name.Substring(0, 1).ToLower() + dtoObj.Name.Substring(1);

                            prop.IdToDTO = oldDtoId_NewDtoId_DIC[prop.IdToDTO.ToString()];
                            prop.ToDTO = newDtoId_NewDto_DIC[prop.IdToDTO.ToString()];
                        }
                    }
                    // A second pass is needed because the rename map is complete only after every
                    // relation property is processed. ID properties named by an old foreign key
                    // get the new name as their name, title and column.
                    foreach (DTOPropertyDTO item in dtoObj.DTOPropertyDTOs)
                    {
                        DTOPropertyDTO prop = item;
                        if (prop.Type == "ID" && rname_dto_DIC.ContainsKey(prop.Name))
                        {
                            prop.Name = rname_dto_DIC[prop.Name];
                            prop.Title = prop.Name;
                            prop.FieldName = prop.Name;
                        }
                    }

                    //创建基于新dto的DTO对象
                    persister.SaveMultilayer(dtoObj, new OqlCommand() { CheckExist = false });
                    //创建新DTO对应的数据库实体表
                    dtoDictService.createTableByDto(dtoObj);
                    //存储新创建的从DTOObj对象
                    subDTOObjDtos_DIC.Push(dtoObj);                    
                }
                #endregion

                #region 单据四个联系属性值赋值
                // The second stack reverses the creation order, so relations are created header
                // first, after all tables exist.
                while (subDTOObjDtos_DIC.Count > 0)
                {
                    DTOObjDTO subDTO = subDTOObjDtos_DIC.Pop();

                    foreach (DTOPropertyDTO item in subDTO.DTOPropertyDTOs)
                    {
                        DTOPropertyDTO dtop = item;
                        if (dtop.Type == "DTO" || dtop.Type == "DTOCollection")
                        {
                            // A target that still holds an old id is redirected to its clone.
                            // Every DTO or collection property then gets a relation, including
                            // those whose target was not cloned.
                            if (oldDtoId_NewDtoId_DIC.ContainsKey(dtop.IdToDTO.ToString()))
                            {
                                dtop.IdToDTO = oldDtoId_NewDtoId_DIC[dtop.IdToDTO.ToString()];
                                dtop.ToDTO = newDtoId_NewDto_DIC[dtop.IdToDTO.ToString()];
                            }
                            dtoDictService.createNewRelation(subDTO, dtop);
                        }
                    }
                }
                #endregion
                //还原pc上下文属性
                pc.EntityCode = entityCode;
                // Restores the values changed for naming, then publishes the id maps for later
                // steps. This runs only on success, because the catch rethrows before reaching it.
                pc.Menudto.Name = menuname;
                pc.DynamicPropertys.Add("NewDtoId_NewDto_DIC", newDtoId_NewDto_DIC);
                pc.DynamicPropertys.Add("OldDtoId_NewDtoId_DIC", oldDtoId_NewDtoId_DIC);
                pc.DynamicPropertys.Add("OldPropId_NewPropId_DIC", oldPropId_NewPropId_DIC);
                pc.DynamicPropertys.Add("OldRelId_NewRelId_DIC", oldRelId_NewRelId_DIC);
                return 1; //成功的情况下
            }
            catch (Exception ex)
            {
                // Rethrows whatever failed. DTOs and tables created before the failure are not
                // removed here.
                throw ex;
            }
         }
        #endregion
    }
}
