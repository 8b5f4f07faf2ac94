/*
 * Copies an existing archive card definition onto a new menu by overriding the CopyProcess steps,
 * with each step calling a service obtained from ServiceFactory. The steps cover the voucher
 * template, column set schemes, search schemes, references, view sets, toolbar, function
 * authorization, and the DTO metadata and its table. All state travels in the ParamContext:
 * CopyProcInit stores the source voucher, the DTO object and the source menu, and
 * CopyColumnSolution, CopySearch, CopyRefSet and CopyAuth read them. Several steps also add keys
 * to pc.DynamicPropertys. CopyProc can run the base copy twice: first for the archive itself,
 * then, after rewriting pc, for its category left tree. CopyDtoMetaAndTable clones the category
 * DTO first so that its new ids can redirect the archive's tree-parent relation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Metadata;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Exceptions;
using Ufida.T.BAP.Exceptions.DB;
using Ufida.T.EAP.SystemObject;
using Ufida.T.SM.IUAPIntegration;
using Ufida.T.EAP.Report;
using Ufida.T.Messaging.Core;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Interface.Impl;
using Ufida.T.BAP.Impl;
using IVoucherService = Ufida.T.IDE.Interface.IVoucherService; // both namespaces imported have an IVoucherService: this file means the IDE one

namespace Ufida.T.IDE.BP
{
    /// <summary>
    /// 档案卡片同步处理的的过程
    /// </summary>
    internal class ArchCopyProcess : CopyProcess
    {
        /// <summary>
        /// Parameterless constructor for use by subclasses only.
        /// </summary>
        protected ArchCopyProcess()
            : base()
        {
        }
        /// <summary>
        /// The context argument is ignored; every step receives pc as a parameter instead.
        /// </summary>
        public ArchCopyProcess(ParamContext pc)
            : base()
        { }
        /// <summary>
        /// 复制过程
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        public override bool CopyProc(ParamContext pc)
        {
            // Starts true but is always replaced by the result of the first base copy.
            bool isSuccess = true;

            //分类档案复制时，找到分类DTO的TreeParent属性放到ListRelaField属性里
            if (String.IsNullOrEmpty(pc.ListRelaField) && pc.ArchType != null && pc.ArchType.Code == "3")
            {
                // Prefers the left-class DTO name and falls back to the left-class entity code
                // when that name is empty.
                string dtoname = String.IsNullOrEmpty(pc.LeftClassArchDtoName) ? pc.LeftClassEntityCode : pc.LeftClassArchDtoName;
                // Of the returned table only the leftTreeDTOPropertyId entry is used; a null table
                // leaves ListRelaField empty.
                Hashtable hss = ProcessHelper.FindIddtoAndRelField(dtoname, pc.EntityCode);
                if (hss != null)
                {
                    // A missing or non-string entry yields null, so ListRelaField stays unset.
                    pc.ListRelaField = hss["leftTreeDTOPropertyId"] as string;
                }
            }
            // First pass: copies the archive itself with the context as prepared above.
            isSuccess = base.CopyProc(pc);

            //分类档案复制时处理类别部分
            if (isSuccess && pc != null && pc.ArchType != null && pc.ArchType.Code == "3" && pc.LeftClassArchWithBtn == "1")
            {
                // The second pass needs the original category menu, so its absence aborts the
                // whole copy after the archive pass has already run.
                if (pc.CopyOriginalLeftClassMenuDto == null)
                    throw new Exception("分类档案复制时左树类别菜单没有获取到！");

                //赋值新建菜单
                IList list = ProcessHelper.FindMenuInfoDtoList(
                    "Code='" + (pc.Menudto.Code ?? string.Empty).Replace("'", "''") + "Class'");
                // The category menu is looked up by the new menu code plus "Class"; for example
                // "Cust01" becomes "Cust01Class". Single quotes are doubled for the filter
                // literal. If no menu matches, Menudto keeps the archive menu.
                if (list != null && list.Count > 0)
                {
                    pc.Menudto = list[0] as MenuInfoDTO;
                }
          
                if (pc.CopyOriginalLeftClassMenuDto != null) {
                    // Redirects the copy source to the voucher behind the original category menu,
                    // so the second pass copies the category template rather than the archive's.
                    pc.CopyOriginal = ProcessHelper.FindVoucherIDByMenuID(pc.CopyOriginalLeftClassMenuDto.ID.ToString());
                    pc.CopyOriginalMenuDto = pc.CopyOriginalLeftClassMenuDto;
                }

                pc.LeftClassMenuDto = null;

                #region 类别属性处理
                //获取类别菜单来源单据的ParentField
                string parentFieldCode = ProcessHelper.FindFreeParentFieldByDtoName(pc.CopyOriginalLeftClassEntityCode);
                // An empty parent field means the source left tree is not hierarchical; the error
                // names the original menu, or is prefixed with nothing when that menu is null.
                if (string.IsNullOrEmpty(parentFieldCode))
                {
                    string menuName = pc.CopyOriginalMenuDto == null ? "" : pc.CopyOriginalMenuDto.Name;
                    throw new Exception(menuName + "的左树不是分级档案！");
                }

                //设置父字段
                pc.TreeParentField = parentFieldCode;

                //设置类型为分类
                pc.ArchType = ProcessHelper.GetEnumItem("5A9E26B0-A6B8-47BA-B7A4-5FF7C76D7F40", "2");
                #endregion

                //处理类别左树
                pc.EntityCode = pc.EntityCode + "Class";
                // Appending "Class" matches the name CopyDtoMetaAndTable gives the category DTO.
                // With LeftClassEntityCode cleared, the second pass sees a plain category that has
                // no left tree of its own.
                pc.LeftClassEntityCode = null;//制造一个类别的假象
                // Clears the keys added in the first pass (templateName, columnsetsolution_…,
                // searchname_…) so the second pass can add them again.
                pc.DynamicPropertys.Clear();


                // The category pass result replaces the archive result; a false archive pass never
                // reaches here.
                isSuccess = base.CopyProc(pc);
            }

            return isSuccess;
        }
        #region 复制过程
        /// <summary>
        /// 复制初始过程
        /// </summary>
        /// <param name="pc"></param>
        protected override void CopyProcInit(ParamContext pc)
        {
            // Both checks come before any service call because every later line dereferences pc
            // and pc.Menudto.
            if (pc == null)
                throw new Exception("传递的ParamContext参数上下文为空！");

            if (pc.Menudto == null)
                throw new Exception("新创建的菜单不存在！");

            string originalMenuno = pc.Menudto.Code;

            //复制于的单据档案数据
            IVoucherService voucherSvr = ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;
            // pc.CopyOriginal holds a voucher id; the result is stored on pc before the null
            // check.
            VoucherInfo sourceVch = voucherSvr.FindById(pc.CopyOriginal);
            pc.SourceVoucherInfo = sourceVch;
            if (sourceVch == null)
                throw new Exception("复制于的档案不存在!");

            IDTODictService baseSvr = ServiceFactory.getService(typeof(IDTODictService)) as IDTODictService;
            // Looks up the DTO registered under pc.EntityCode, the name CopyDtoMetaAndTable gives
            // the cloned DTO.
            DTOInfo sourceDtoinfo = baseSvr.getDtoByName(pc.EntityCode);

            IDTOObjService dtoObjSvr = ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService;
            DTOObjDTO sourceDtoObj = dtoObjSvr.FindById(sourceDtoinfo.Id);
            // The DTO object is stamped with the new menu's code, title and type. Later steps pass
            // pc.Dtoobjdto to CreateByDtoInfo for search schemes and references.
            pc.Dtoobjdto = sourceDtoObj;

            //设置单据的菜单编码
            pc.Dtoobjdto.SetDynamicFieldValue("menucode", pc.Menudto.Code);
            pc.Dtoobjdto.SetDynamicFieldValue("menutitle", pc.Menudto.Name);
            pc.Dtoobjdto.SetDynamicFieldValue("menutype", pc.MenuType.Code);

            // Finds the menu that owns the source voucher; a voucher without a menu aborts the
            // copy, with the voucher name in the message.
            MenuInfoDTO sourceMenu = ProcessHelper.FindMenuDTOByVoucherID(sourceVch.ID.ToString(), 1);
            if (sourceMenu == null)
                throw new Exception(sourceVch.Name + "对应的菜单没有找到！");
            string sourceMenuCode = sourceMenu.Code;
            string sourceMenuId = sourceMenu.ID.ToString();
            // Overwrites any CopyOriginalMenuDto set in CopyProc with the source voucher's own
            // menu. CopyColumnSolution, CopySearch and CopyAuth read it.
            pc.CopyOriginalMenuDto = sourceMenu;
        }

        /// <summary>
        /// 复制结束过程
        /// </summary>
        /// <param name="pc"></param>
        protected override void CopyProcEnd(ParamContext pc)
        {
          //编码规则处理
            if (ProcessHelper.GetAdvanceConfig(pc, "IsArchiveCode"))
            {
                // Coding-rule relations are saved only when the IsArchiveCode advanced option is
                // on.
                ProcessHelper.SaveArchiveCodingRuleRelationWithPrefixion(pc);
            }            

        }

        /// <summary>
        /// 复制单据模板
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected override bool CopyVch(ParamContext pc)
        {
            //复制单据档案
            IVoucherService sys = ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;
            // The voucher service receives the whole context and performs the copy from it.
            VoucherInfo vch = sys.Copy(pc);

            //在分组中加入模板复制之后的名称
            string strtemplateName = vch == null ? string.Empty : vch.Name;
            // The key is added even when the copy returns null, with an empty name in that case; a
            // second Add of the same key is avoided in CopyProc by clearing the collection between
            // passes.
            pc.DynamicPropertys.Add("templateName", strtemplateName);
            return true;
        }
        /// <summary>
        /// 复制查询信息
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected override bool CopyColumnSolution(ParamContext pc)
        {
            //查询预设
            if (ProcessHelper.GetAdvanceConfig(pc, "IsSearch"))
            {
                // Runs only when the IsSearch advanced option is on; the same option also governs
                // CopySearch.
                IColumnSetSolutionService columnsetsolutonSvr = ServiceFactory.getService(typeof(IColumnSetSolutionService)) as IColumnSetSolutionService;
                string menuDtoId = pc.CopyOriginalMenuDto.ID.ToString();
                IViewSetService viewsetService = ServiceFactory.getService(typeof(IViewSetService)) as IViewSetService;
                // Reads the view sets that belong to the source menu, not the new one.
                IList viewsetdtolist =  viewsetService.FindList("", "idMenu='" +  menuDtoId + "'" );
                foreach (ViewSetDTO dto in viewsetdtolist)
                {
                    foreach (ViewSetItemDTO itemdto in dto.ViewSetItemDTOs)
                    {
                        // Only items whose parameter id equals this fixed id, compared in upper
                        // case, carry a column set scheme name.
                        if (itemdto.ParameterCode.Id.ToUpper() == "9CB1E186-281E-4122-A215-C879A9A98D7C")
                        {
                            // An empty parameter value falls back to the source voucher's DTO
                            // name.
                            string orginalDtoName = string.IsNullOrEmpty(itemdto.ParameterValue) ? pc.SourceVoucherInfo.DtoName : itemdto.ParameterValue;
                            ColumnSetSolutionDTO solutiondto = columnsetsolutonSvr.Copy(orginalDtoName, pc);

                            // Keyed by the view set item id, so each matching item records the
                            // name of its own copied column scheme. With no scheme of that name
                            // nothing is copied, and the item keeps its value.
                            if (solutiondto != null)
                                pc.DynamicPropertys.Add("columnsetsolution_" + ((DTO)itemdto).ID.ToString(), ((DTO)solutiondto).Name);
                        }
                    }
                }
            }

            // Always reports success, whether or not anything was copied.
            return true;
        }
        /// <summary>
        /// 复制查询方案
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected override bool CopySearch(ParamContext pc)
        {
            //查询预设
            if (ProcessHelper.GetAdvanceConfig(pc, "IsSearch"))
            {
                ISearchInfoService isearchSvr = ServiceFactory.getService(typeof(ISearchInfoService)) as ISearchInfoService;
                // One search scheme is created lazily for the new DTO and shared by every matching
                // item.
                SearchInfoAA searchAA = null;

                string menuDtoId = pc.CopyOriginalMenuDto.ID.ToString();
                IViewSetService viewsetService = ServiceFactory.getService(typeof(IViewSetService)) as IViewSetService;
                // Scans the source menu's view set items, as CopyColumnSolution does, but for a
                // different parameter id.
                IList viewsetdtolist = viewsetService.FindList("", "idMenu='" + menuDtoId + "'");
                foreach (ViewSetDTO dto in viewsetdtolist)
                {
                    foreach (ViewSetItemDTO itemdto in dto.ViewSetItemDTOs)
                    {
                        if (itemdto.ParameterCode.Id.ToUpper() == "5A1D58AD-3462-49B8-897D-E335F9BBB1AD")
                        {
                            //常用查询方案也需要复制
                            IList searchlist = isearchSvr.FindList("", "name='" + (itemdto.ParameterValue ?? string.Empty).Replace("'", "''") + "'");
                            // A scheme is created only when a search scheme with the item's value
                            // as its name exists. For example, two matching items with ids A and B
                            // get searchname_A and searchname_B, both set to the same new scheme
                            // name.
                            if (searchlist != null && searchlist.Count > 0)
                            {
                                if (searchAA == null)
                                {
                                    searchAA = isearchSvr.CreateByDtoInfo(pc.Dtoobjdto);
                                }

                                pc.DynamicPropertys.Add("searchname_" + ((DTO)itemdto).ID.ToString(), ((DTO)searchAA).Name);
                            }

                        }
                    }
                }

            }
            return true;
        }
        /// <summary>
        /// 复制参照设置
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected override bool CopyRefSet(ParamContext pc)
        {
           //是否复制参照
           if (!base.CopyRefSet(pc)) return false; 

            //复制参照
            IReferService referSvr = ServiceFactory.getService(typeof(IReferService)) as IReferService;
            // Creates the reference from the DTO object that CopyProcInit stamped with the new
            // menu fields.
            referSvr.CreateByDtoInfo(pc.Dtoobjdto);
            return true;
        }
        /// <summary>
        /// 复制视图设置
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected override bool CopyViewSet(ParamContext pc)
        {
            IViewSetService service = ServiceFactory.getService(typeof(IViewSetService)) as IViewSetService;

            // Unlike the other steps, view sets are copied without checking an advanced option.
            service.Copy(pc);

            return true;
        }
        /// <summary>
        /// 复制工具栏
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected override bool CopyBusOperation(ParamContext pc)
        {
            // The toolbar is copied only when the IsToolBar option is on; the step reports success
            // either way.
            if (ProcessHelper.GetAdvanceConfig(pc, "IsToolBar"))
            {
                IBusOperationMainService service = ServiceFactory.getService(typeof(IBusOperationMainService)) as IBusOperationMainService;
                service.Copy(pc);
            }

            return true;
        }
        /// <summary>
        /// 复制功能权限
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected override bool CopyAuth(ParamContext pc)
        {
            // Function authorization is copied only when the IsFunctionAuth option is on.
            if (ProcessHelper.GetAdvanceConfig(pc, "IsFunctionAuth"))
            {
                IFunctionAuthService service = ServiceFactory.getService(typeof(IFunctionAuthService)) as IFunctionAuthService;
                // A null source menu passes an empty code rather than failing.
                string sourceMenuNo = pc.SourceMenuDto == null ? "" : pc.SourceMenuDto.Code;
                // Copies from the original menu code to the new menu code.
                service.CopyFunctionFieldOP(pc.CopyOriginalMenuDto.Code, pc.Menudto.Code, sourceMenuNo);
            }

            return true;
        }

        /// <summary>
        /// 复制Dto元数据和表结构
        /// </summary>
        /// <param name="pc"></param>
        /// <returns></returns>
        protected override int CopyDtoMetaAndTable(ParamContext pc)
        {
            // Stays 1 when no category DTO is needed.
            int result = 1;

            Hashtable ht = new Hashtable();
            // When the archive shares its left tree with a category, the category DTO "<menu
            // name>分类" named EntityCode+"Class" is cloned first. It is cloned from the original
            // category's voucher with no tree-parent field, and its new ids are returned in ht.
            if (pc.LeftClassArchWithBtn == "1")
            {
                //处理档案与类别左树共体的情况
                string CopyOriginalLeftClassVoucherId = ProcessHelper.GetVoucherIdByDtoName(pc.CopyOriginalLeftClassEntityCode);
                result = this.CreateNewDtoAndTableFromExistDto(pc.Menudto.Name +"分类", pc.EntityCode + "Class", CopyOriginalLeftClassVoucherId,pc.ModuleCode,"", "", "", out ht);
            }

            // -1 means the source DTO could not be found; the archive DTO is then not created.
            if (result == -1)
                return result;

            // When the category branch did not run, ht is empty and both ids are null, so the
            // helper skips the left-tree redirect.
            string leftTreeDTOId = ht["leftTreeDTOId"] as string;
            string leftTreeDTOPropertyId = ht["leftTreeDTOPropertyId"] as string;

            // Clones the archive DTO. Its relation on the original list relation field is pointed
            // at the category DTO and property created above.
            result = this.CreateNewDtoAndTableFromExistDto(pc.Menudto.Name, pc.EntityCode, pc.CopyOriginal, pc.ModuleCode, pc.CopyOriginalListRelaField, leftTreeDTOId, leftTreeDTOPropertyId, out ht);
            return result;
        }
        /// <summary>
        /// Clones the DTO behind voucher copyoriginal under a new name, new ids and a new table,
        /// then copies its outgoing relations. hs returns the new DTO id and the new id of its
        /// string "Id" property.
        /// </summary>
        private int CreateNewDtoAndTableFromExistDto(string menutitle, string entitycode, string copyoriginal, string modulecode, string copyOriginalListRelaField, string leftTreeDTOId, string leftTreeDTOPropertyId, out Hashtable hs)
        {
            int result = 1;

            String treeparentid = string.Empty;
            hs = new Hashtable();
            try
            {
                IDTODictService dictSvr = ServiceFactory.getService(typeof(IDTODictService)) as IDTODictService;
                IVoucherService vchSvr = ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;
                VoucherInfo vch = vchSvr.FindById(copyoriginal);
                // The source DTO is found through the voucher's DTO name.
                DTOInfo sourceDtoInfo = dictSvr.getDtoByName(vch.DtoName);
                if (sourceDtoInfo == null)
                {
                    // Both keys are filled with empty strings so callers reading hs get "" rather
                    // than null.
                    hs.Add("leftTreeDTOId", "");
                    hs.Add("leftTreeDTOPropertyId", "");
                    return -1;
                }
                // Keeps the old id before the next line replaces it; getRelations needs it to find
                // the source's relations.
                DTOInfo sourceDtoInfo1 = new DTOInfo() { Id=sourceDtoInfo.Id.ToString() };
                sourceDtoInfo.Id = ObjectID.NewObjectID().ToString();
                hs.Add("leftTreeDTOId", sourceDtoInfo.Id);
                sourceDtoInfo.Name = entitycode;
                // For example, module code "SA" and entity code "CustClass" give table
                // "SA_CustClass".
                sourceDtoInfo.TableName = modulecode + "_" + entitycode;
                sourceDtoInfo.Title = menutitle;
                if (string.IsNullOrEmpty(sourceDtoInfo.ClassName))
                {
                    sourceDtoInfo.ClassName = entitycode;
                }
                else
                {
                    // Renames only the DTO-name part of the class name; for example "X.Cust" with
                    // DTO name "Cust" becomes "X.CustClass".
                    sourceDtoInfo.ClassName =
                        sourceDtoInfo.ClassName.Replace(vch.DtoName, entitycode);
                }
                Hashtable ht = new Hashtable();
                for (int i = 0; i < sourceDtoInfo.Properties.Count; i++)
                {
                    // Each property gets a fresh id; the old id is read first because the end of
                    // the loop overwrites it.
                    string newDtoPropertyId = ObjectID.NewObjectID().ToString();
                    string orginalDtoPropertyId = sourceDtoInfo.Properties[i].Id;
                    // A string property named Id, matched case-insensitively, becomes the
                    // left-tree key that callers use for relation targets.
                    if ((sourceDtoInfo.Properties[i].Type == FieldType.String) && (string.Compare(sourceDtoInfo.Properties[i].Name, "Id", true) == 0))
                    {
                        hs.Add("leftTreeDTOPropertyId", newDtoPropertyId);
                    }
                   
                    //记录原始的DtoId与新的DtoId之间的转换关系(包括字段与关联子表)
                    if ((sourceDtoInfo.Properties[i].Type == FieldType.String) || (sourceDtoInfo.Properties[i].Type == FieldType.SubTable) || (sourceDtoInfo.Properties[i].Type == FieldType.List))
                    {
                        // The map from old to new property id covers only String, SubTable and
                        // List properties; the relation rewrite below looks ids up in this map.
                        if (!ht.ContainsKey(orginalDtoPropertyId))
                        {
                          //主子表的时候原指向DtoId的关系，
                          ht.Add(orginalDtoPropertyId, newDtoPropertyId);                          
                        }
                    }
                   
                    // Records the old id of the tree-parent property so it can be matched against
                    // relations before their ids are mapped.
                    if (sourceDtoInfo.Properties[i].Type == FieldType.String && string.Compare(sourceDtoInfo.Properties[i].Name, copyOriginalListRelaField, true) == 0)
                    {
                        treeparentid = sourceDtoInfo.Properties[i].Id;
                    }

                    // Rebinds the property to the new DTO after all reads of its old id.
                    sourceDtoInfo.Properties[i].IdDto = (sourceDtoInfo.Id);
                    sourceDtoInfo.Properties[i].Id = (newDtoPropertyId);
                }
                // Metadata is created before relations so that relations can reference the new
                // DTO.
                dictSvr.createDtoByTable(sourceDtoInfo);
                //更改关系
                DTORelation[] relation = dictSvr.getRelations(sourceDtoInfo1);
                if (relation != null)
                {
                    for (int i = 0; i < relation.Length; i++)
                    {
                        // Only relations that start at the source DTO are copied.
                        if (String.Compare(relation[i].IdFromDto, sourceDtoInfo1.Id, true) == 0)
                        {
                            // A self-relation is retargeted to the new DTO so that the copy refers
                            // to itself.
                            if (String.Compare(relation[i].IdFromDto, relation[i].IdToDto, true) == 0)
                            {//如果是本类关系的话，不是引用关系的话，将目标DTO替换为新创建Dtoid
                                relation[i].IdToDto = sourceDtoInfo.Id;
                            }
                            else
                            {
                                //可能是主子表或列表关系
                                string newIdToDtoId = (ht[relation[i].IdToDto] as String);
                                // Otherwise the target DTO id is looked up in the property map;
                                // when it is not found the original target is kept.
                                if (!string.IsNullOrEmpty(newIdToDtoId)) {
                                    relation[i].IdToDto = newIdToDtoId;                                
                                }
                                
                            }
                            relation[i].IdFromDto = sourceDtoInfo.Id;
                            // The target property is remapped only when its old id is in the map.
                            string newIdToRelationDtoId = (ht[relation[i].IdToProperty] as String);
                            if (!string.IsNullOrEmpty(newIdToRelationDtoId)) {
                                relation[i].IdToProperty = newIdToRelationDtoId;
                            }
                            // This runs before IdFromProperty is remapped, so it still compares
                            // old ids. The tree-parent relation is then pointed at the new
                            // left-tree DTO and property.
                            if (string.Compare(treeparentid, relation[i].IdFromProperty, true) == 0 && !string.IsNullOrEmpty(leftTreeDTOId) && !string.IsNullOrEmpty(leftTreeDTOPropertyId))
                            {
                                relation[i].IdToDto = leftTreeDTOId;
                                relation[i].IdToProperty = leftTreeDTOPropertyId;
                            }
                            // Ids missing from the map become null, because Hashtable returns null
                            // for an absent key.
                            relation[i].IdProperty = ((ht[relation[i].IdProperty]) as String);
                            relation[i].IdFromProperty = ((ht[relation[i].IdFromProperty]) as String);

                            // Each copied relation gets a new id so it does not collide with the
                            // source relation.
                            relation[i].Id = ObjectID.NewObjectID().ToString();
                            dictSvr.CreateNewOnlyRelation(relation[i]);
                        }
                    }
                }
                // The physical table is built last, from the finished metadata.
                dictSvr.createTableByDto(sourceDtoInfo);
                result = 1;
            }
            catch (Exception cce)
            {
                throw cce;
            }
            // Reached only on success, so the result here is always 1.
            return result;
        }
        #endregion
    }
}
