/*
 * Routes IDE requests to create archives, vouchers, their DTO metadata and tables, and reports,
 * either to process classes or to services fetched through ServiceFactory.getService. The creation
 * entry points check the menu type, then compare CopyOriginal against a fixed GUID: a match
 * selects a Create process, and any other value selects a Copy process, which ProcessFactory
 * builds and runs. Report creation fills a GenerateReportDataByDTONameContext from a source
 * voucher or from report SQL, then calls the report, business operation and function right
 * services in that order. The lookup methods search the view sets of a voucher's module for an
 * item whose value is the voucher name. The class holds no fields, so each call depends only on
 * its arguments and the services it fetches.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.IDE.BP
{
    public class ProcessBP : Ufida.T.IDE.Interface.IProcessService
    {
        #region IProcessService 成员

        /// <summary>
        /// Returns false without doing any work unless the menu type Id matches a fixed GUID,
        /// compared case-insensitively. If it matches and CopyOriginal equals the other fixed GUID,
        /// the archive is created from scratch; otherwise it is copied. The result is whatever the
        /// chosen process returns.
        /// </summary>
        public bool CreateNewArch(Ufida.T.EAP.MetaInfo.ParamContext pc)
        {
            bool isOk = false;
            string menuType = pc.MenuType.Id;
            string dirCopyOriginal = pc.CopyOriginal;
            if (string.Compare(menuType, "01654e9d-e169-4172-96f6-d8516e245084", true) == 0)
            { 
                if (string.Compare(dirCopyOriginal, "C21D32AB-283F-4D01-813E-0DAD60F37ECF", true) == 0)
            {
                    isOk = ProcessFactory.HandleCreateProc(typeof(ArchCreateProcess), pc);
                
            }
                    else
                    {
                        isOk = ProcessFactory.HandleCopyProc(typeof(ArchCopyProcess), pc);
                    }
            }
            return isOk;
        }

        /// <summary>
        /// Dispatches on MenuType.Code with an exact, case-sensitive match: "1" takes the archive
        /// path and "2" the voucher path. Any other code returns false.
        /// </summary>
        public bool CreateNewDtoAndTable(Ufida.T.EAP.MetaInfo.ParamContext pc)
        {
            bool isOk = false;
            string menuType = pc.MenuType.Id;
            string dirCopyOriginal = pc.CopyOriginal;
            if (pc.MenuType.Code == "1")
            {
              isOk= CreateNewDtoAndTable_Arch(pc);
                
            }
            else if (pc.MenuType.Code == "2")
            {
               isOk= CreateNewDtoAndTable_Voucher(pc);
            }
           
            return isOk;
        }

        /// <summary>
        /// Voucher counterpart of CreateNewArch. It is gated on MenuType.Code "2" rather than on
        /// the menu type Id.
        /// </summary>
        public bool CreateNewVoucher(Ufida.T.EAP.MetaInfo.ParamContext pc)
        {
            bool isOk = false;
            string menuType = pc.MenuType.Id;
            string dirCopyOriginal = pc.CopyOriginal;
            if (pc.MenuType.Code == "2")
            { 
                if (string.Compare(dirCopyOriginal, "C21D32AB-283F-4D01-813E-0DAD60F37ECF", true) == 0)
                {
                    isOk = ProcessFactory.HandleCreateProc(typeof(VchCreateProcess), pc);
                
                }
                else
                {
                    isOk = ProcessFactory.HandleCopyProc(typeof(VchCopyProcess), pc);
                }
            }
            return isOk;
        }

        /// <summary>
        /// The context's dictionary collects the dynamic properties the report generator reads.
        /// After the data is generated, business operations and then function rights are created
        /// for the same menu.
        /// </summary>
        public bool CreateReport(Ufida.T.EAP.MetaInfo.ReportParamContext ctx)
        {
            bool isOk = false;
            try
            {
                Ufida.T.IDE.Interface.IReportTemplateService svr =
                    Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.IDE.Interface.IReportTemplateService)) as Ufida.T.IDE.Interface.IReportTemplateService;

                Ufida.T.EAP.Report.DTO.GenerateReportDataByDTONameContext cont = 
                    new Ufida.T.EAP.Report.DTO.GenerateReportDataByDTONameContext();

                string dtoName = string.Empty;
                string dtonameUsed = string.Empty;
                string voucherName = string.Empty;
                // Code "1" copies from a voucher. ReportCopyFrom must be a GUID string, because
                // new Guid throws on any other format.
                if (ctx.RptCopyFromType.Code == "1")
                {
                    Ufida.T.EAP.Interface.IVoucherService voucherSvr =
                        Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IVoucherService)) as Ufida.T.EAP.Interface.IVoucherService;

                    Ufida.T.EAP.SystemObject.VoucherInfo vidto = voucherSvr.getVoucherInfo(new Guid(ctx.ReportCopyFrom));
                    int minIndex = int.MaxValue;
                    dtoName = vidto.DtoName;
                    dtonameUsed = vidto.DtoName;
                    voucherName = vidto.Name;

                    // dtoName ends as the DTO of the table with the smallest TabIndex, while
                    // dtonameUsed keeps the voucher's own DTO. For example, tables with TabIndex 2
                    // and 0 give the index-0 table's DTO. Because the test is a strict <, the
                    // first table wins a tie, and with no tables the voucher DtoName stays.
                    foreach (Ufida.T.EAP.SystemObject.TableInfo tableDto in vidto.Tables)
                    {
                        if (tableDto.TabIndex < minIndex)
                        {
                            minIndex = tableDto.TabIndex;
                            dtoName = tableDto.DtoName;
                        }
                    }
                }
                else if (ctx.RptCopyFromType.Code == "2")
                {
                    string templateTableName = string.Format("TempReport{0}", ctx.Menudto.Code);
                    if (!svr.CreateTemplateWithSql(ctx.ReportSql, templateTableName))
                        return false;
                    // The temporary table is dropped on both failure and success. On failure, the
                    // original exception is replaced by a generic one.
                    try
                    {
                        svr.CreateDtoData(templateTableName);

                    }
                    catch (Exception exp)
                    {
                        svr.DropTemplateTable(templateTableName);
                        throw new Exception("生成报表元数据报错!");
                    }
                    svr.DropTemplateTable(templateTableName);
                    // The generated DTO name is built as Dyn + table + DTO, so TempReportR01
                    // becomes DynTempReportR01DTO. All three name variables take this value.
                    string dtoname = string.Format("Dyn{0}DTO", templateTableName);
                    voucherName = dtoname;
                    dtonameUsed = dtoname;
                    dtoName = dtoname;

                    // ReportSql is stored only on the SQL branch, and only while the dictionary is
                    // still null.
                    if (cont.DynamicPropertys == null)
                    {
                        cont.DynamicPropertys = new Dictionary<string, string>();
                        cont.DynamicPropertys.Add("ReportSql", ctx.ReportSql);
                    }
                }

                // Any RptCopyFromType code other than "1" or "2" reaches this point with empty
                // names. The keys added here are distinct from ReportSql, so Dictionary.Add does
                // not throw on a duplicate.
                if (cont.DynamicPropertys == null)
                    cont.DynamicPropertys = new Dictionary<string, string>();
                cont.DynamicPropertys.Add("VoucherDTO", dtonameUsed);
                cont.DynamicPropertys.Add("MenuId", ctx.Menudto.ID.ToString());
                cont.DynamicPropertys.Add("ReportName", ctx.ReportName);
                // Flags are written as "1" or "0", and any value other than true gives "0".
                cont.DynamicPropertys.Add("IsRptChart", ctx.IsRptChart == true ? "1" : "0");
                cont.DynamicPropertys.Add("IsRptFilter", ctx.IsRptFilter == true ? "1" : "0");
                cont.DynamicPropertys.Add("IsRptGroup", ctx.IsRptGroup == true ? "1" : "0");
                cont.DynamicPropertys.Add("IsRptHorizon", ctx.IsRptHorizon == true ? "1" : "0");

                cont.DtoName = dtoName;
                cont.MenuCode = ctx.Menudto.Code;
                cont.ModuleCode = ctx.ModuleCode;
                cont.ReportTitle = ctx.Menudto.Name;

                // byte.TryParse leaves 0 when it fails. For example, "3" gives 3, while "" or
                // "300" (out of range) gives 0.
                byte reportType = 0;
                byte.TryParse(ctx.ReportType.Code, out reportType);
                cont.ReportType = reportType;
                cont.VoucherName = voucherName;
                svr.GenerateReportDataByDTOName(cont);

                // Only the voucher-level DTO name and the menu type and code are passed to the
                // business operation service, with an empty archive type code.
                Ufida.T.EAP.MetaInfo.DTOObjDTO dtoDto = new Ufida.T.EAP.MetaInfo.DTOObjDTO();
                dtoDto.Name = dtonameUsed;
                dtoDto.SetDynamicFieldValue("menutype", ctx.MenuType.Code);
                dtoDto.SetDynamicFieldValue("menucode", ctx.Menudto.Code);
                dtoDto.SetDynamicFieldValue("archtypecode", "");

                Ufida.T.IDE.Interface.IBusOperationMainService bsoptionsvr =
                    Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.IDE.Interface.IBusOperationMainService)) as Ufida.T.IDE.Interface.IBusOperationMainService;

                System.Collections.Generic.List<Ufida.T.EAP.MetaInfo.BusOperationMainDTO> dlist =
                    bsoptionsvr.CreateByDtoInfo(dtoDto);

                Ufida.T.EAP.Privilege.Interface.IFunctionAuthService funsvr =
                    Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.Privilege.Interface.IFunctionAuthService)) as Ufida.T.EAP.Privilege.Interface.IFunctionAuthService;

                // Function rights are created for the menu code with empty strings and no DTOInfo.
                funsvr.CreateByDtoInfo(ctx.Menudto.Code, "", "", (Ufida.T.EAP.Domains.DTOInfo)null);
                // isOk becomes true only after every service call returns. Exceptions are rethrown
                // unchanged, so the method returns false only when the temporary table cannot be
                // created.
                isOk = true;
            }
            catch (Exception exp)
            {
                throw;
            }
            return isOk;
        }

        /// <summary>
        /// Deletes a DTO and up to two levels of DTOs reached through DTOCollection properties.
        /// Grandchildren are deleted before children, and children before the root. For each DTO,
        /// its relations are deleted before the DTO itself.
        /// </summary>
        public void DeleteDtoAndDropTable(string dtoname)
        {
            Ufida.T.EAP.Interface.IDTODictService svr =
                Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IDTODictService)) as Ufida.T.EAP.Interface.IDTODictService;

            Ufida.T.EAP.Domains.DTOInfo dtoinfo = svr.getDtoByName(dtoname);

            Ufida.T.IDE.Interface.IDTOObjService sp = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.IDE.Interface.IDTOObjService)) as Ufida.T.IDE.Interface.IDTOObjService;

            Ufida.T.EAP.MetaInfo.DTOObjDTO beginDto = sp.FindById(dtoinfo.Id);

            foreach (Ufida.T.EAP.MetaInfo.DTOPropertyDTO dtoptdto in beginDto.DTOPropertyDTOs)
            {
                if (dtoptdto.Type == "DTOCollection")
                {
                    Ufida.T.EAP.MetaInfo.DTOObjDTO middleDto = sp.FindById(dtoptdto.IdToDTO);
                    // Collection properties whose target DTO cannot be found are skipped.
                    if (middleDto != null) 
                    {
                        foreach (Ufida.T.EAP.MetaInfo.DTOPropertyDTO dtoptdto1 in middleDto.DTOPropertyDTOs)
                        {
                            if (dtoptdto1.Type == "DTOCollection")
                            {
                                Ufida.T.EAP.MetaInfo.DTOObjDTO endDto = sp.FindById(dtoptdto1.IdToDTO);
                                if (endDto != null)
                                {
                                    svr.deleteRelationByIdDTO(endDto.ID.ToString());
                                    Ufida.T.EAP.Domains.DTOInfo endInfo = svr.getDtoByName(endDto.Name);
                                    svr.deleteDto(endInfo);
                                }
                            }
                        }
                        svr.deleteRelationByIdDTO(middleDto.ID.ToString());
                        Ufida.T.EAP.Domains.DTOInfo middleInfo = svr.getDtoByName(middleDto.Name);
                        svr.deleteDto(middleInfo);
                    }
                }
            }

            if (dtoinfo != null)
            {
                svr.deleteRelationByIdDTO(dtoinfo.Id);
                svr.deleteDto(dtoinfo);
            }

        }


        /// <summary>
        /// Returns null for an empty id. Otherwise it resolves the voucher, gets its module id from
        /// VoucherStyle, and loads that module's view sets.
        /// </summary>
        public Ufida.T.EAP.MetaInfo.MenuInfoDTO FindMenuDTOByVoucherID(string voucherId)
        {
            if (string.IsNullOrEmpty(voucherId))
                return null;
            Ufida.T.EAP.SystemObject.VoucherInfo beginVch = ProcessHelper.FindVoucherInfo(voucherId);
            string voucherModuleId = ProcessHelper.GetModuleIdByVoucherStyle(beginVch.VoucherStyle);
            System.Collections.IList viewSetList = ProcessHelper.FindViewSetDtoList("IDViewModule='" + voucherModuleId + "'");

            string vchDtoName = beginVch.Name;
            string voucherMenuId = string.Empty;
            bool isOk = false;
            foreach (Ufida.T.EAP.MetaInfo.ViewSetDTO viewSetDto in viewSetList)
            {
                if (isOk)
                {
                    break;
                }
                foreach(Ufida.T.EAP.MetaInfo.ViewSetItemDTO viewSetItem in viewSetDto.ViewSetItemDTOs)
                {
                    // The ToUpper comparison with an uppercase GUID makes the parameter code match
                    // case-insensitive, and the voucher name is compared case-insensitively as
                    // well.
                    if (viewSetItem.ParameterCode.Id.ToUpper() == "2459037C-69CC-40EA-8C36-91D3CCA74E78" && string.Compare(vchDtoName, viewSetItem.ParameterValue, true) == 0)
                    {

                        // A matching view set with a menu returns that menu if it is found; if the
                        // menu is not found, the search continues. A match without a menu sets
                        // isOk, which ends both loops and goes straight to the name lookup.
                        if (viewSetDto.IDMenu!=null)
                        {
                            Ufida.T.EAP.MetaInfo.MenuInfoDTO menuInfoDto = ProcessHelper.FindMenuInfoDto(viewSetDto.IDMenu.ToString());
                            if (menuInfoDto!=null)
                                return menuInfoDto;
                        }
                        else
                        {
                            isOk = true;
                            break;
                        }
                    }
                }


            }

            // Fallback used when no view set yields a menu: the first menu whose name equals the
            // voucher name, with quotes escaped, or null if there is none.
            System.Collections.IList menulst = ProcessHelper.FindMenuInfoDtoList("name='" + EscapeSqlValue(vchDtoName) + "'");

            if (menulst.Count > 0)
            {
                return menulst[0] as Ufida.T.EAP.MetaInfo.MenuInfoDTO;
            }

            return null;
        }

        /// <summary>
        /// Returns the first view set in the voucher's module that has an item matching the voucher
        /// name, whether or not that set has a menu. It returns null for an empty id or when
        /// nothing matches.
        /// </summary>
        public Ufida.T.EAP.MetaInfo.ViewSetDTO FindViewSetDTOByVoucherID(string voucherId)
        {
            if (string.IsNullOrEmpty(voucherId))
                return null;
            Ufida.T.EAP.SystemObject.VoucherInfo beginVch = ProcessHelper.FindVoucherInfo(voucherId);
            string voucherModuleId = ProcessHelper.GetModuleIdByVoucherStyle(beginVch.VoucherStyle);
            System.Collections.IList viewSetList = ProcessHelper.FindViewSetDtoList("IDViewModule='" + voucherModuleId + "'");
            foreach (Ufida.T.EAP.MetaInfo.ViewSetDTO viewSetDto in viewSetList)
            {
                foreach (Ufida.T.EAP.MetaInfo.ViewSetItemDTO viewSetItem in viewSetDto.ViewSetItemDTOs)
                {
                    if (viewSetItem.ParameterCode.Id.ToUpper() == "2459037C-69CC-40EA-8C36-91D3CCA74E78" && string.Compare(beginVch.Name, viewSetItem.ParameterValue, true) == 0)
                    {
                        return viewSetDto;
                    }
                }
            }


            return null;
        }
        public void ResetMetaDataCache()
        {
            Ufida.T.EAP.Domains.ORM.ResetMetaDataCache();
        }
        #endregion

        /// <summary>
        /// flag starts at 1, so a menu type Id that does not match the fixed GUID returns true
        /// here, unlike CreateNewArch. Status 0 or 1 maps to true, and -1 or any other value maps
        /// to false.
        /// </summary>
        private  bool CreateNewDtoAndTable_Arch(Ufida.T.EAP.MetaInfo.ParamContext pc)
        {
            bool isOk = false;
            string menuType = pc.MenuType.Id;
            string dirCopyOriginal = pc.CopyOriginal;
            int flag = 1;
            if (string.Compare(menuType, "01654e9d-e169-4172-96f6-d8516e245084", true) == 0)
            {
                if (string.Compare(dirCopyOriginal, "C21D32AB-283F-4D01-813E-0DAD60F37ECF", true) == 0)
                {
                    flag = ProcessFactory.HandleCreateDtoMetaAndTable(typeof(ArchCreateProcess), pc);

                }
                else
                {
                    flag = ProcessFactory.HandleCopyDtoMetaAndTable(typeof(ArchCopyProcess), pc);
                }
            }
            if (flag == 0)
            {
                isOk = true;
            }
            else if(flag == 1)
                isOk = true;
            else if(flag == -1)
                isOk = false;
            return isOk;
        }

        private bool CreateNewDtoAndTable_Voucher(Ufida.T.EAP.MetaInfo.ParamContext pc)
        {
            bool isOk = false;
            string menuType = pc.MenuType.Id;
            string dirCopyOriginal = pc.CopyOriginal;
            int flag = 1;
            // This check uses a case-insensitive comparison. It is reached only from
            // CreateNewDtoAndTable with code "2", where it always holds. The status-to-bool
            // mapping matches CreateNewDtoAndTable_Arch.
            if (string.Compare(pc.MenuType.Code, "2", true) == 0)
            {
                if (string.Compare(dirCopyOriginal, "C21D32AB-283F-4D01-813E-0DAD60F37ECF", true) == 0)
                {
                    flag = ProcessFactory.HandleCreateDtoMetaAndTable(typeof(VchCreateProcess), pc);

                }
                else
                {
                    flag = ProcessFactory.HandleCopyDtoMetaAndTable(typeof(VchCopyProcess), pc);
                }
            }
            if (flag == 0)
            {
                isOk = true;
            }
            else if (flag == 1)
                isOk = true;
            else if (flag == -1)
                isOk = false;
            return isOk;
        }




        /// <summary>
        /// Finds items with the fixed parameter code in view sets whose menu has the given code and
        /// whose view module is one of two fixed ids. It returns the ParameterValue of the first
        /// item, or an empty string if there are none.
        /// </summary>
        public string FindVoucherNameByMenuCode(string menuCode)
        {
            string strSql = string.Format(" ParameterCode='2459037C-69CC-40EA-8C36-91D3CCA74E78' AND  IDViewSet IN (SELECT ID FROM  Eap_ViewSet WHERE IDMenu IN (SELECT ID FROM EAP_Menu WHERE Code='{0}') AND IDViewModule IN ('3A776A05-C253-4AFE-94D2-600F33D38FB9','B6D7170F-03BA-4F94-8E2D-CA861B8D7673'))",EscapeSqlValue(menuCode));
            Ufida.T.IDE.Interface.IViewSetItemService svr = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.IDE.Interface.IViewSetItemService)) as Ufida.T.IDE.Interface.IViewSetItemService;
            System.Collections.IList dtoList = svr.FindList("*", strSql);
            if (dtoList == null || dtoList.Count == 0)
                return string.Empty;
            return (dtoList[0] as Ufida.T.EAP.MetaInfo.ViewSetItemDTO).ParameterValue;
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a SQL string literal; for example a'b
        /// becomes a''b. Null is returned as null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
