/*
 * Builds a voucher type from an entity's metadata as a series of overridden CreateProcess steps.
 * CreateProcInit checks the context and the required fields, loads the entity object, stores menu
 * and voucher-type values on it as dynamic fields, and puts it in pc.Dtoobjdto. The later steps
 * (voucher, column solution, quick search, view set, business operations, function authority) read
 * that object or the context, and some write names or IDs back as further dynamic fields, each
 * gated by an advanced-config flag. CreateProcEnd reads those stored values to save message
 * associations, an SMS template and print settings, so CreateVch, CreateSearch and
 * CreateColumnSolution must have run before it. CreateDtoMetaAndTable separately derives master
 * and detail entity metadata from two template entities when the entity doesn't exist yet.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;

using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Domains;
using Ufida.T.IDE.Interface;
using Ufida.T.IDE.IDD;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Form.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.SM.MessageCenter.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Utils;
using Ufida.T.EAP.Privilege.Dal;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.EAP.SystemObject;
using Ufida.T.DistAn.IntegrationFrame.BP;
using Ufida.T.EAP.Utils.Factory;
using Ufida.T.IDE.BP.IDD.AddinMenuCore;
using IVoucherService = Ufida.T.IDE.Interface.IVoucherService; // both namespaces imported have an IVoucherService: this file means the IDE one

namespace Ufida.T.IDE.BP
{
    /// <summary>
    /// 根据单据类型的配置信息生成完整的创建单据菜单
    /// </summary>
    class VchCreateProcess : CreateProcess
    {
        // IDE使用的服务
        IDTODictService dtoDictService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IDTODictService)) as IDTODictService;
        /// <summary>
        /// These services are resolved once per instance when the object is built; CreateViewSet,
        /// CreateBusOperation, CreateAuth and the static helpers fetch their services on each call
        /// instead.
        /// </summary>
        IDTOObjService objService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService;
        IVoucherService voucherService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;
        IColumnSetSolutionService columnSolutionService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IColumnSetSolutionService)) as IColumnSetSolutionService;
        ISearchInfoService searchInfoService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(ISearchInfoService)) as ISearchInfoService;

        protected VchCreateProcess()
            : base()
        { }

        /// <summary>
        /// The context is not kept here; each overridden step receives it again as its own
        /// argument.
        /// </summary>
        public VchCreateProcess(ParamContext pc)
            : base()
        { }

        /// <summary>
        /// 初始化创建单据流程。注意：数据检查放在此函数。
        /// </summary>
        /// <param name="pc"></param>
        protected override void CreateProcInit(ParamContext pc)
        {
            // The checks run in this order, so a null context or menu fails before any service is
            // called, and a missing required field fails before any dynamic field is written.
            if (pc == null)
                throw new Exception("传递的ParamContext参数上下文为空！");

            if (pc.Menudto == null)
                throw new Exception("新创建的菜单不存在！");

            #region 确保实体类中数据表有以下字段：Code、VoucherDate、VoucherState、Makerid、Maker、Auditorid、Auditor
            // Keys are field names and values are property types; GetNotExistFields compares both
            // in lower case, so a field with the right name but a different type still counts as
            // missing.
            Dictionary<string, string> fieldDic = new Dictionary<string, string>()
                { {"Code", "String"}, {"VoucherDate", "DateTime"},{"VoucherState", "Enum"},{"Makerid", "ID"},
                    {"Maker", "String"},{"Auditorid", "ID"},{"Auditor", "String"}
                };
            CheckField(pc.EntityCode, fieldDic);
            #endregion

            // These values are stored below as dynamic fields on the entity object that the later
            // steps receive.
            string menuCode = pc.Menudto.Code;
            string menuName = pc.Menudto.Name;
            string uri = pc.Menudto.RequestUrl;
            string dtoname = pc.EntityCode;
            string menuType = pc.MenuType.Code;
            string addtype = pc.CopyOriginal;
            string lnk = pc.ListRelaField;
            if (pc.VoucherType == null)
                throw new Exception("传递的ParamContext参数上下文中单据类型为空！");
            string vchtypeid = pc.VoucherType.Id;
            string moudleCode = pc.ModuleCode;

            string menuId = pc.Menudto.ID.ToString();
            string sourceMenu = pc.SourceMenuDto == null ? "" : pc.SourceMenuDto.Code;

            // The entity is looked up by its name; when no entity has that name, the process stops
            // here.
            DTOInfo dtoinf = dtoDictService.getDtoByName(dtoname);
            if (dtoinf == null)
                throw new Exception("新创建的实体不存在！");

            // FindById loads the full object with its property list, which the first-detail search
            // below walks.
            DTOObjDTO objcreated = objService.FindById(dtoinf.Id);

            // vouchertype holds the voucher type's ID and vouchertypecode holds its code;
            // CreateVch later stores a separate, newly generated vouchertypeid.
            objcreated.SetDynamicFieldValue("vouchertype", vchtypeid);
            objcreated.SetDynamicFieldValue("vouchertypecode", pc.VoucherType.Code);
            objcreated.SetDynamicFieldValue("modulecode", moudleCode);
            objcreated.SetDynamicFieldValue("menuid", menuId);
            objcreated.SetDynamicFieldValue("menutype", menuType);
            objcreated.SetDynamicFieldValue("menucode", menuCode);
            objcreated.SetDynamicFieldValue("menuurl", uri);
            objcreated.SetDynamicFieldValue("menutitle", menuName);

            #region 一级实体
            // With no first-detail name given, the detail entity is found from the master's
            // collection properties: the single DTOCollection if there is exactly one, otherwise
            // the one named FirstDetails.
            if (string.IsNullOrEmpty(pc.FirstDetailDtoName))
            {
                IList<Ufida.T.EAP.MetaInfo.DTOPropertyDTO> listdcf = new List<Ufida.T.EAP.MetaInfo.DTOPropertyDTO>();
                foreach (Ufida.T.EAP.MetaInfo.DTOPropertyDTO dcf in objcreated.DTOPropertyDTOs)
                {
                    if (dcf.Type == "DTOCollection")
                    {
                        listdcf.Add(dcf);
                    }
                }

                string pdid = string.Empty;
                if (listdcf.Count == 1)
                {
                    pdid = listdcf[0].ID.ToString();
                }
                else
                {
                    // When there are several collections or none, only a collection named
                    // FirstDetails is taken; if more than one has that name the last one wins, and
                    // if none does, pdid stays empty.
                    foreach (Ufida.T.EAP.MetaInfo.DTOPropertyDTO dcf in objcreated.DTOPropertyDTOs)
                    {
                        if (dcf.Type == "DTOCollection" && dcf.Name == "FirstDetails")
                        {
                            pdid = dcf.ID.ToString();
                        }
                    }
                }

                // The relation behind the chosen collection property gives the detail entity's ID,
                // which is loaded and stored as firstdetaildto for SaveVchAssociateInfo.
                DTORelationDTO relinf = new DTODictService().GetRelationByIdProperty(pdid);
                DTOObjDTO frstObjInf = objService.FindById(relinf.IdToDTO);
                objcreated.SetDynamicFieldValue("firstdetaildto", frstObjInf);
            }
            else
            {
                // An explicit name is matched exactly after its quotes are doubled; if no entity
                // matches, firstdetaildto is not set at all.
                IList dtoList = objService.FindList("", "Name='" + EscapeQuote(pc.FirstDetailDtoName) + "'");
                if (dtoList.Count > 0)
                {
                    objcreated.SetDynamicFieldValue("firstdetaildto", dtoList[0] as DTOObjDTO);
                }
            }
            #endregion

            // Most later steps work on this object, so it must be set before any of them runs.
            pc.Dtoobjdto = objcreated;
        }

        /// <summary>
        /// 结束创建单据流程。注意：单据完成后的操作写在此函数中
        /// </summary>
        /// <param name="pc"></param>
        protected override void CreateProcEnd(ParamContext pc)
        {

            // Both savers return at once unless IsMessage is on, and both read vouchertypeid,
            // which CreateVch stores.
            SaveVchAssociateInfo(pc);
            SaveSMSTemplate(pc);

            // voucherid and vouchertitle are written by CreateVch, so printing settings depend on
            // that step having run.
            if (ProcessHelper.GetAdvanceConfig(pc, "IsPrint"))
            {
                string voucherTypeId = pc.Dtoobjdto.GetDynamicFieldValue("voucherid") as string;
                string titile = pc.Dtoobjdto.GetDynamicFieldValue("vouchertitle") as string;
                ProcessHelper.AddPrintSetting(voucherTypeId, titile);
            }

            if (ProcessHelper.GetAdvanceConfig(pc, "IsPrintTemplate"))
            {
            }
        }

        /// <summary>
        /// 创建单据
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected override bool CreateVch(ParamContext pc)
        {            
            // The flags are copied onto the object before CreateByDtoInfo, so the voucher service
            // receives them together with the entity.
            DTOObjDTO objcreated = pc.Dtoobjdto;
            //设置动态属性：IsVoucherDesign
            objcreated.SetDynamicFieldValue("IsVoucherDesign", ProcessHelper.GetAdvanceConfig(pc, "IsVoucherDesign"));
            objcreated.SetDynamicFieldValue("IsDefine", ProcessHelper.GetAdvanceConfig(pc, "IsDefine"));
            pc.Dtoobjdto.SetDynamicFieldValue("IsPrint", ProcessHelper.GetAdvanceConfig(pc, "IsPrint"));
            
            // The name, ID and title of the new voucher are kept on the object for the print
            // setting in CreateProcEnd and for SaveSMSTemplate.
            VoucherInfo vchinfo = voucherService.CreateByDtoInfo(objcreated);
            pc.Dtoobjdto.SetDynamicFieldValue("vouchername", vchinfo.Name);
            pc.Dtoobjdto.SetDynamicFieldValue("voucherid", vchinfo.ID);
            pc.Dtoobjdto.SetDynamicFieldValue("vouchertitle", vchinfo.Title);

            // A new ID is generated for the voucher type on every call and saved with the IsAudit
            // and IsMessage flags; the same ID later becomes the MessageObject of the message
            // associations and of the SMS template.
            string vouchertypeid = ObjectID.NewObjectID().ToString();
            ProcessHelper.SaveVoucherType(vouchertypeid, pc.Menudto.Code, pc.Menudto.Name, pc.ModuleCode, pc.EntityCode, ProcessHelper.GetAdvanceConfig(pc, "IsAudit"), ProcessHelper.GetAdvanceConfig(pc, "IsMessage"));
            pc.Dtoobjdto.SetDynamicFieldValue("vouchertypeid", vouchertypeid);
            // With IsVoucherCode on, a coding rule relation is saved that links the voucher title,
            // the new voucher type ID and the entity's ID.
            if (ProcessHelper.GetAdvanceConfig(pc, "IsVoucherCode"))
                ProcessHelper.SaveCodingRuleRelationWithPrefixion(vchinfo.Title, vouchertypeid, objcreated.ID.ToString());
            
            if (ProcessHelper.GetAdvanceConfig(pc, "IsVoucherDesign"))
            {// 设计模板
                // The designer tree is saved only when the module code resolves to a module ID;
                // otherwise the step is skipped without an error.
                string moduleId = ProcessHelper.FindModuleIDByCode(pc.ModuleCode);
                if (!string.IsNullOrEmpty(moduleId))
                    ProcessHelper.SaveVoucherDesignerTree(vchinfo.ID.ToString(), moduleId);
            }

            // Returns true on every path that doesn't throw.
            return true;
        }

        /// <summary>
        /// 创建过滤方案辅助对象
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected override bool CreateColumnSolution(ParamContext pc)
        {
            // Shares the IsSearch flag with CreateSearch, so the column solution and the quick
            // search are created together or not at all; the solution name is later read by
            // SaveVchAssociateInfo.
            if (ProcessHelper.GetAdvanceConfig(pc, "IsSearch"))
            {
                ColumnSetSolutionDTO columnCreated = columnSolutionService.CreateByDtoInfo(pc.Dtoobjdto);
                pc.Dtoobjdto.SetDynamicFieldValue("columnsetsolution", columnCreated.Name);
            }

            return true;
        }

        /// <summary>
        /// 创建快速查询辅助对象
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected override bool CreateSearch(ParamContext pc)
        {
            if (ProcessHelper.GetAdvanceConfig(pc, "IsSearch"))
            {
                // The search name stored here becomes an association field in
                // SaveVchAssociateInfo; with IsSearch off it stays unset.
                SearchInfoAA searchCreated = searchInfoService.CreateByDtoInfo(pc.Dtoobjdto);
                pc.Dtoobjdto.SetDynamicFieldValue("searchname", searchCreated.Name);
            }

            return true;
        }

        /// <summary>
        /// 创建视图方案辅助对象
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected override bool CreateViewSet(ParamContext pc)
        {
            // Unlike the other steps, no flag gates the view set.
            IViewSetService viewService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IViewSetService)) as IViewSetService;
            viewService.CreateByDtoInfo(pc.Dtoobjdto);
            return true;
        }

        /// <summary>
        /// 创建业务操作辅助对象
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected override bool CreateBusOperation(ParamContext pc)
        {
            // The operations created for the toolbar are stored as the busopmainlist list on the
            // object.
            if (ProcessHelper.GetAdvanceConfig(pc, "IsToolBar"))
            {
                IBusOperationMainService busOpservice = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IBusOperationMainService)) as IBusOperationMainService;
                List<BusOperationMainDTO> list = busOpservice.CreateByDtoInfo(pc.Dtoobjdto);
                pc.Dtoobjdto.SetDynamicFieldValue("busopmainlist", list);
            }

            return true;
        }

        /// <summary>
        /// 创建功能权限辅助对象
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected override bool CreateAuth(ParamContext pc)
        {
            if (ProcessHelper.GetAdvanceConfig(pc, "IsFunctionAuth"))
            {
                // The entity is looked up again by name rather than taken from pc.Dtoobjdto; the
                // second argument to CreateByDtoInfo is always an empty string, and the source
                // menu code is empty when there is no source menu.
                DTOInfo objdto = dtoDictService.getDtoByName(pc.EntityCode);
                string sourceMenu = pc.SourceMenuDto == null ? "" : pc.SourceMenuDto.Code;

                IFunctionAuthService authservice = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IFunctionAuthService)) as IFunctionAuthService;
                authservice.CreateByDtoInfo(pc.Menudto.Code, "", sourceMenu, objdto);
            }

            return true;
        }

        /// <summary>
        /// 根据已存在的数据表名称创建相应的实体元数据对象
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected override int CreateDtoMetaAndTable(ParamContext pc)
        {
            // Returns 0 without changes when an entity with this code already has an ID, and 1
            // after creating the master and detail entities.
            if (pc == null)
                throw new Exception("传递的ParamContext参数上下文为空！");
            if (string.IsNullOrEmpty(pc.EntityCode))
                throw new Exception("实体编码不能为空！");

            string id = ProcessHelper.GetDtoId(pc.EntityCode);
            if (!string.IsNullOrEmpty(id))
                return 0;

            // Both new entities are derived from fixed template entities by
            // GetBaseChangedDtoObjDto, which receives the context and so sees whatever
            // pc.EntityCode holds at that moment.
            DTOObjDTO objdtoMaster = ProcessHelper.GetDtoObjDto("EE34A50F-ED36-4D1F-85FE-2C333D5CC5AC");//单表
            DTOObjDTO newObjdtoMaster = ProcessHelper.GetBaseChangedDtoObjDto(objdtoMaster, pc);

            string code = pc.EntityCode;
            // The context code is switched to the detail name for the second derivation: OrderDTO
            // becomes Order_b, and Order also becomes Order_b. It is restored before returning.
            pc.EntityCode = code.EndsWith("DTO") ? code.Substring(0, code.Length - 3) + "_b" : code + "_b";
            DTOObjDTO objdtoSecond = ProcessHelper.GetDtoObjDto("155F7EF6-7AB5-4164-B2BE-7702BEA87108");//明细
            DTOObjDTO newObjdtoSecond = ProcessHelper.GetBaseChangedDtoObjDto(objdtoSecond, pc);

            DTOPropertyDTO relationProperty = null;
            int num = 0;
            // Only two master properties need changes, so the loop stops once both have been
            // handled.
            for (int i = 0; i < newObjdtoMaster.DTOPropertyDTOs.Count; i++)
            {
                if (num == 2)
                    break;

                DTOPropertyDTO propertyDtoMaster = newObjdtoMaster.DTOPropertyDTOs[i] as DTOPropertyDTO;
                if (((DTO)propertyDtoMaster).Name.Equals("MarketingOrgan", StringComparison.CurrentCultureIgnoreCase))
                {
                    IDTOObjService objService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService;
                    // The MarketingOrgan reference is pointed at a fixed entity looked up by its
                    // ID.
                    propertyDtoMaster.ToDTO = objService.FindById("590856A0-6333-47D3-ACD7-474359EAF107");
                    num++;
                    continue;
                }
                else if (((DTO)propertyDtoMaster).Name.Equals("FirstDetails", StringComparison.CurrentCultureIgnoreCase))
                {
                    // FirstDetails is wired to the new detail entity; the key name is Id plus the
                    // master name with a lowercase first letter, so a master named OrderDTO gives
                    // IdorderDTO.
                    propertyDtoMaster.IdToDTO = ((DTO)newObjdtoSecond).ID;
                    propertyDtoMaster.ToDTO = newObjdtoSecond;
                    propertyDtoMaster.ToProperty = "Id" + ((DTO)newObjdtoMaster).Name.Substring(0, 1).ToLower() + ((DTO)newObjdtoMaster).Name.Substring(1);
                    num++;
                    continue;
                }
            }

            num = 0;
            for (int i = 0; i < newObjdtoSecond.DTOPropertyDTOs.Count; i++)
            {
                if (num == 2)
                    break;

                DTOPropertyDTO propertyDtoSecond = newObjdtoSecond.DTOPropertyDTOs[i] as DTOPropertyDTO;
                // Names are compared ignoring case; as in the master loop, at most two properties
                // are handled.
                if (string.Compare(((DTO)propertyDtoSecond).Name, "IDESingleDetailVchTpt", true) == 0)
                {
                    // The template's back reference is renamed after the master without a trailing
                    // DTO, so OrderDTO gives Order; a name of three letters or fewer is kept
                    // whole.
                    propertyDtoSecond.IdToDTO = ((DTO)newObjdtoMaster).ID;
                    if (((DTO)newObjdtoMaster).Name.Length > 3 && ((DTO)newObjdtoMaster).Name.EndsWith("DTO"))
                    {
                        ((DTO)propertyDtoSecond).Name = ((DTO)newObjdtoMaster).Name.Substring(0, ((DTO)newObjdtoMaster).Name.Length - 3);
                        propertyDtoSecond.Title = propertyDtoSecond.Name;
                    }
                    else
                    {
                        ((DTO)propertyDtoSecond).Name = ((DTO)newObjdtoMaster).Name;
                        propertyDtoSecond.Title = propertyDtoSecond.Name;
                    }
                    propertyDtoSecond.FromProperty = "Id" + ((DTO)newObjdtoMaster).Name.Substring(0, 1).ToLower() + ((DTO)newObjdtoMaster).Name.Substring(1);

                    // A copy is kept so it can be created as a relation after persisting, and the
                    // original is removed from the detail list; i is decremented so the element
                    // that moves into slot i is not skipped.
                    relationProperty = ((DTO)propertyDtoSecond).Clone() as DTOPropertyDTO;
                    newObjdtoSecond.DTOPropertyDTOs.RemoveAt(i);
                    i--;
                    num++;
                }
                else if (string.Compare(((DTO)propertyDtoSecond).Name, "idIDESingleDetailVchTpt", true) == 0)
                {
                    ((DTO)propertyDtoSecond).Name = "Id" + ((DTO)newObjdtoMaster).Name.Substring(0, 1).ToLower() + ((DTO)newObjdtoMaster).Name.Substring(1);
                    propertyDtoSecond.Title = ((DTO)propertyDtoSecond).Name;
                    propertyDtoSecond.FieldName = ((DTO)propertyDtoSecond).Name;
                    num++;
                }
            }
            // The detail entity is persisted before the master that refers to it.
            ProcessHelper.PersistDtoObjDto(newObjdtoSecond);
            ProcessHelper.PersistDtoObjDto(newObjdtoMaster);
            if (relationProperty != null)
            {
                IDTOPropertyService propertyService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IDTOPropertyService)) as IDTOPropertyService;
                // The copied back reference is created as a new property, then linked to the
                // master and registered as a relation of the detail entity.
                relationProperty.Status = DTOStatus.New;
                propertyService.Create(relationProperty);
                relationProperty.ToDTO = newObjdtoMaster;
                DTODictService _objService = new DTODictService();
                _objService.createNewRelation(newObjdtoSecond, relationProperty);
            }
            // Restores the code that was switched to the detail name above.
            pc.EntityCode = code;
            return 1;
        }

        /// <summary>
        /// Throws one exception listing every missing pair; it returns quietly when nothing is
        /// missing, including when no entity has the given name.
        /// </summary>
        private static void CheckField(string dtoname, Dictionary<string, string> fieldDic)
        {
            ICollection<KeyValuePair<string, string>> notExistFieldList = GetNotExistFields(dtoname, fieldDic);
            if (notExistFieldList.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> pair in notExistFieldList)
                {
                    if (sb.Length == 0)
                    {
                        // The first pair opens the message, and each later pair is appended after
                        // a semicolon.
                        sb.Append(string.Format("为创建单据,实体{0}中必须有：数据类型：{1}，字段名称:{2}", dtoname, pair.Key, pair.Value));
                    }
                    else
                        sb.Append(string.Format("；数据类型：{0}，字段名称:{1}", pair.Key, pair.Value));
                }
                sb.Append("这些字段。");
                throw new Exception(sb.ToString());
            }
        }

        /// <summary>
        /// 保存单据和消息的关联信息
        /// </summary>
        /// <param name="pc"></param>
        internal static void SaveVchAssociateInfo(ParamContext pc)
        {
            // Runs once per voucher type: if any association already names this vouchertypeid as
            // its message object, nothing is written.
            if (!ProcessHelper.GetAdvanceConfig(pc, "IsMessage")) return;

            string vouchertypeid = pc.Dtoobjdto.GetDynamicFieldValue("vouchertypeid") as string;
            IMessageAssociateInfo messageAssociateInfoSvr = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IMessageAssociateInfo)) as IMessageAssociateInfo;
            string criteria = string.Format("messageobject='{0}'", vouchertypeid);
            IList<MessageAssociateInfoDTO> cList = messageAssociateInfoSvr.FindList(criteria);
            if (cList.Count > 0) return;// 已经存在

            IList<MessageAssociateInfoDTO> list = new List<MessageAssociateInfoDTO>();
            DTOCommands cmds = new DTOCommands();
            // One association record is built for each of these ten type IDs, and every one of
            // them has a case in the switch below.
            List<string> typelist = new List<string> {
                "3649629C-667F-4CDC-BA6D-1AEB0962CE9F",
                "A55F3989-C758-487A-A2FA-063B14103D4A",
                "02E04D44-56D4-4831-B863-1D0DD1B534FB",//制单标志
                "3E7D15E7-CBA2-4A50-A421-62718B11D559",//审核标志
                "3CF8A61E-458F-4F89-A022-495CBBBDF331",
                "FC996A2E-17C2-4838-999C-568AA1BEC96C",
                "E329F348-E490-47FC-B8A7-B6A9CE26E15C",
                "F8C67637-B76A-444C-970E-9D5E09C1833B",
                "140C8473-6E0E-4B46-AF9B-4FE0D2FDB348",
                "1CF686D5-6EFD-4B20-A4A2-CBB2D85F866E" };
            // The first-detail entity is needed by the last three association types. Those three
            // cases leave the field empty when it is missing.
            DTOObjDTO dtoobj = pc.Dtoobjdto.GetDynamicFieldValue("firstdetaildto") as DTOObjDTO;
            foreach (string t in typelist)
            {
                MessageAssociateInfoDTO messageassociateInfo = new MessageAssociateInfoDTO();
                // Each record gets a new ID and is marked New for the batch write below.
                messageassociateInfo.ID = ObjectID.NewObjectID();
                messageassociateInfo.Status = DTOStatus.New;
                messageassociateInfo.MessageObject = vouchertypeid;
                messageassociateInfo.AssociateType = t; ;
                switch (t)
                {
                    case "02E04D44-56D4-4831-B863-1D0DD1B534FB":
                        messageassociateInfo.AssociateField = "Makerid";
                        messageassociateInfo.AssociateSelectField = "Makerid";
                        break;
                    case "3E7D15E7-CBA2-4A50-A421-62718B11D559":
                        messageassociateInfo.AssociateField = "Auditorid";
                        messageassociateInfo.AssociateSelectField = "Auditorid";
                        break;
                    case "3649629C-667F-4CDC-BA6D-1AEB0962CE9F":
                        // The quick-search name written by CreateSearch; it is null when IsSearch
                        // was off.
                        messageassociateInfo.AssociateField = pc.Dtoobjdto.GetDynamicFieldValue("searchname") as string;
                        break;
                    case "A55F3989-C758-487A-A2FA-063B14103D4A":
                        messageassociateInfo.AssociateField = "code";
                        messageassociateInfo.AssociateSelectField = "code";
                        break;
                    case "3CF8A61E-458F-4F89-A022-495CBBBDF331":
                        // A link built from the menu code and the module code; it ends with an ID=
                        // parameter that has no value.
                        messageassociateInfo.AssociateField = string.Format("BAPView/Voucher.aspx?mId={0}&pId=voucherView&sysId={1}&SourceType=FromMessage&ID=", pc.Menudto.Code, pc.ModuleCode);
                        break;
                    case "FC996A2E-17C2-4838-999C-568AA1BEC96C":
                        // The master entity's name; the next case uses the column solution name
                        // from CreateColumnSolution.
                        messageassociateInfo.AssociateField = pc.Dtoobjdto.Name;
                        break;
                    case "E329F348-E490-47FC-B8A7-B6A9CE26E15C":
                        messageassociateInfo.AssociateField = pc.Dtoobjdto.GetDynamicFieldValue("columnsetsolution") as string;
                        break;
                    case "F8C67637-B76A-444C-970E-9D5E09C1833B":
                        #region
                        {
                            string relationName = string.Empty;
                            // Looks for the master's collection property whose target ID equals
                            // the first-detail entity's ID, comparing the IDs as strings without
                            // case; when none matches, GetRelationPropName is asked for the
                            // relation from the master to that detail.
                            foreach (DTOPropertyDTO prop in pc.Dtoobjdto.DTOPropertyDTOs)
                            {
                                if (prop.Type == "DTOCollection" && prop.IdToDTO != null && dtoobj != null &&
                                    string.Compare(prop.IdToDTO.ToString(), dtoobj.ID.ToString(), true) == 0)
                                {
                                    relationName = prop.Name;
                                    break;
                                }
                            }
                            if (string.IsNullOrEmpty(relationName) && dtoobj != null)
                            {
                                relationName = ProcessHelper.GetRelationPropName(pc.Dtoobjdto.Name, dtoobj.ID.ToString());
                            }
                            messageassociateInfo.AssociateField = relationName;
                            messageassociateInfo.AssociateSelectField = messageassociateInfo.AssociateField;
                            break;
                        }
                    #endregion
                    case "140C8473-6E0E-4B46-AF9B-4FE0D2FDB348":
                        {
                            // The reverse lookup: the relation property from the detail entity to
                            // the master's ID.
                            string strProName = dtoobj == null ? null : ProcessHelper.GetRelationPropName(dtoobj.Name, pc.Dtoobjdto.ID.ToString());
                            messageassociateInfo.AssociateField = strProName;
                            messageassociateInfo.AssociateSelectField = messageassociateInfo.AssociateField;
                        }
                        break;
                    case "1CF686D5-6EFD-4B20-A4A2-CBB2D85F866E":
                        messageassociateInfo.AssociateField = dtoobj == null ? null : dtoobj.Name;
                        messageassociateInfo.AssociateSelectField = messageassociateInfo.AssociateField;
                        break;
                }
                // Records are only collected here; all of them are written together by one
                // BatchExcute call.
                cmds.Add(messageassociateInfo);
            }
            NewDTOPersister persister = new NewDTOPersister();
            persister.BatchExcute(cmds);
            // Marks on the object that associations were written in this call; the flag is not set
            // when the method returned early.
            pc.Dtoobjdto.SetDynamicFieldValue("IsExistMessageAssociateInfo", "1");
        }

        /// <summary>
        /// 保存单据消息信息
        /// </summary>
        /// <param name="pc"></param>
        private static void SaveSMSTemplate(ParamContext pc)
        {
            // Like the associations, the template is created at most once per voucher type,
            // checked by looking for a template with this message object and no message type.
            if (!ProcessHelper.GetAdvanceConfig(pc, "IsMessage")) return;

            string vouchertypeid = pc.Dtoobjdto.GetDynamicFieldValue("vouchertypeid") as string;
            ISMSTemplate smstl = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(ISMSTemplate)) as ISMSTemplate;

            IList<SMSTemplateDTO> list = smstl.FindList(string.Format("MessageObject='{0}' and messagetype is null", vouchertypeid));
            if (list.Count > 0) return;

            SMSTemplateDTO smst = new SMSTemplateDTO();
            smst.ID = ObjectID.NewObjectID().ToString();
            string titile = pc.Dtoobjdto.GetDynamicFieldValue("vouchername") as string;
            string dtoname = pc.Dtoobjdto.Name;
            // The placeholders name the aliases from SelectFields below; for an entity Order and a
            // voucher named Sales, this gives [Order_VoucherDate], [SystemInfo_Sales] and
            // [Order_Code].
            smst.SubjectValue = string.Format("在[{0}_VoucherDate]创建了[SystemInfo_{1}],其单据编号为[{2}_Code]。", dtoname, titile, dtoname);
            smst.SubjectTitle = "在[单据日期]创建了[单据名称],其单据编号为[单据编号]。";
            smst.MessageObject = vouchertypeid;
            // Selects the VoucherDate and Code fields that CreateProcInit requires; for an entity
            // named Order the aliases are Order_VoucherDate and Order_Code, matching the subject
            // placeholders.
            smst.SelectFields = string.Format("{0}.VoucherDate as {1}_VoucherDate,{2}.Code as {3}_Code", dtoname, dtoname, dtoname, dtoname);

            smst.Status = DTOStatus.New;

            smstl.Create(smst);
        }

        private static ICollection<KeyValuePair<string, string>> GetNotExistFields(string dtoname, Dictionary<string, string> fieldDic)
        {
            // A Dictionary used as a collection of pairs, so Contains and Remove below match key
            // and value together; a type mismatch leaves the pair in place.
            ICollection<KeyValuePair<string, string>> notexistKeyValues = new Dictionary<string, string>();
            if (fieldDic == null || fieldDic.Count == 0) return notexistKeyValues;

            IDTOObjService dtoObjSvr = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService;
            // When no entity has this name, the result stays empty and the caller sees no missing
            // fields.
            IList dtoObjList = dtoObjSvr.FindList("", "Name='" + EscapeQuote(dtoname) + "'");
            if (dtoObjList != null && dtoObjList.Count > 0)
            {
                foreach (string k in fieldDic.Keys)
                {
                    // All required pairs start out as missing, lowercased so that the comparison
                    // with property names and types ignores case.
                    notexistKeyValues.Add(new KeyValuePair<string, string>(k.ToLower(), fieldDic[k].ToLower()));
                }
                DTOObjDTO dtoobj = dtoObjList[0] as DTOObjDTO;
                foreach (DTOPropertyDTO prop in dtoobj.DTOPropertyDTOs)
                {
                    // Stops walking the properties once every required pair has been found.
                    if (notexistKeyValues.Count == 0) return notexistKeyValues;//都已找到，不用再迭代，节约时间

                    string name = prop.Name.ToLower();
                    string type = prop.Type.ToLower();
                    KeyValuePair<string, string> pair = new KeyValuePair<string, string>(name, type);
                    if (notexistKeyValues.Contains(pair))
                    {
                        notexistKeyValues.Remove(pair);
                    }
                }
            }

            return notexistKeyValues;
        }

        private static string EscapeQuote(string value)
        {
            // Doubles single quotes so the name can sit inside a quoted criteria string; null
            // passes through unchanged.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
