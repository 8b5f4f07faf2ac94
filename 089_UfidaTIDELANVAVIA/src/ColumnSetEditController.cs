/*
 * Backs a card page that edits one column of a named column-set solution, whose name arrives as
 * SolutionName in the Ajax request data. On the Load action it limits the Field picker to the
 * properties of the DTO object with that name. Create does not persist the posted DTO: Save
 * rebuilds a column from the chosen property through the column-set service, rejects a field
 * already in the solution, copies the edited settings across and passes the result to the base
 * Create. Ajax methods offer property lookup, deletion, solution-id lookup and a menu-code query
 * that joins voucher and DTO names into a key=value string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.Web.Base;
using AjaxPro;
using Ufida.T.BAP.Web.Base.AjaxAction;

namespace Ufida.T.IDE.LANVAVIA
{
    /// <summary>
    /// Binds this controller to the client object of the same name. The toolbar, control and
    /// voucher state overrides below have empty bodies and do not call base, so the base
    /// implementations of those three never run for this card.
    /// </summary>
    [ClientObject("Ufida.T.IDE.Client.ColumnSetEdit")]
    public class ColumnSetEditController : BaseInfoCardController<IColumnSetService, ColumnSetDTO>
    {
        //导入Js文件
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            // Adds the page script after whatever the base class registers, resolving it one
            // folder up from the controller config folder into Js.
            this.AddJsFile(this.ControllerConfigFolder + "../Js/ColumnSetEdit.js");
        }

        /// <summary>
        /// 注册客户端事件
        /// </summary>
        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
            // Registers the client handler for reference changes by its function name, so this
            // string must match the function name used on the client.
            VoucherInfo.OnRefChanged = "OnRefChangedHandler";
        }

        protected override void InitAjaxProcess(System.Collections.Generic.Dictionary<string, object> data)
        {
            base.InitAjaxProcess(data);
        }

        protected override void ExecuteAjaxAction(AjaxActionContext ctx)
        {
            base.ExecuteAjaxAction(ctx);
        }

        public override void SetDTO(EAP.MetaInfo.ColumnSetDTO dto)
        {
            // LoadPage sets the Field filters before the base SetDTO runs, and it returns at once
            // for any action other than Load.
            LoadPage(dto);
            base.SetDTO(dto);
        }

        private void LoadPage(ColumnSetDTO dto)
        {
            // Only the initial Load request changes the Field filters; other actions leave the
            // control as it is.
            if (Action!="Load")
                return;
            // The request data must be a string-keyed dictionary that holds SolutionName;
            // otherwise the cast or the indexer throws.
            string solutionName = ((Dictionary<string, object>)AjaxActionContext.RequestData)["SolutionName"].ToString();
            int total=0;
            // Finds the DTO object whose Name equals the solution name. Single quotes are doubled
            // for the SQL literal, so a'b becomes 'a''b'.
            DTOObjDTO dTOObjDTO = (((ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService).FindFirst(ref total,new DTOObjDTO(), string.Concat("Name='", solutionName.Replace("'", "''"), "'"), 1)));
            LabelControlInfo field = VoucherInfo.FindLabelControl("Field");
            if (dTOObjDTO != null)
            {
                // Limits the picker to that DTO's own properties and excludes DTO and
                // DTOCollection types and the Ts property. The same clause is used for both the
                // dropdown and the reference lookup.
                string wherestr = string.Concat(" idDTO='", dTOObjDTO.ID, "' and [Type]!='DTO' and [Type]!='DTOCollection' and [Name]!='Ts'");
                field.SetFieldValue("DropDownWhere", wherestr);
                field.SetFieldValue("RefWhere", wherestr);
            }
            else
            {
                // With no matching DTO object, the always-false clause 1=2 leaves the picker empty
                // instead of listing every property.
                field.SetFieldValue("DropDownWhere", "1=2");
                field.SetFieldValue("RefWhere", "1=2");
            }
        }
        protected override void SetToolbarState()
        {
            
        }

        protected override void SetVoucherControlState()
        {
            
        }

        protected override void SetVoucherState()
        {
            
        }

        public override void Create(EAP.MetaInfo.ColumnSetDTO dto)
        {
           // Hands the posted DTO to Save, which creates a column rebuilt from the selected
           // property in its place.
           Save(dto);
        }

        private void CheckBeforeSave(ColumnSetSolutionDTO solution, ColumnSetDTO dto)
        {
             // Compares the generated column's Field with every column already in the solution,
             // ignoring case under the current culture. A match throws before anything is written.
             foreach (ColumnSetDTO columnSetDTO in solution.ColumnSetDTOs)
             {
                 if (columnSetDTO.Field.Equals(dto.Field,StringComparison.CurrentCultureIgnoreCase))
                     throw new Exception("已有重复的栏目！");
             }
        }

        private void Save(EAP.MetaInfo.ColumnSetDTO dto)
        {
            // Reads SolutionName the same way LoadPage does, so the same key must be present on
            // save.
            string solutionName = ((Dictionary<string, object>)AjaxActionContext.RequestData)["SolutionName"].ToString();
             IColumnSetSolutionService solutionService=ServiceFactory.getService(typeof(IColumnSetSolutionService)) as IColumnSetSolutionService;
             int totalCount = 0;
            // CheckBeforeSave iterates this solution's ColumnSetDTOs, so the lookup must return
            // them along with the solution's ID used below.
            ColumnSetSolutionDTO solution=solutionService.FindFirst(ref totalCount, new ColumnSetSolutionDTO(), "Name='" + solutionName.Replace("'", "''") + "'", 2);

             IDTOPropertyService propertyService = ServiceFactory.getService(typeof(IDTOPropertyService)) as IDTOPropertyService;
            // The property comes from the dynamic idField value, not from dto.Field.
            DTOPropertyDTO dtoPropertyDto= propertyService.FindById(dto.GetDynamicFieldValue("idField"));
            IColumnSetService service=ServiceFactory.getService(typeof(IColumnSetService)) as IColumnSetService;
            // GenerateDTO derives the column's base settings from the property, and the
            // assignments below then replace them with the values the user edited.
            ColumnSetDTO columnSetDto = service.GenerateDTO(dtoPropertyDto);
            CheckBeforeSave(solution, columnSetDto);
            // Keeps the posted ID, attaches the column to the solution through its ID and marks it
            // New.
            columnSetDto.ID = dto.ID;
            columnSetDto.SolutionID = solution.ID;
            columnSetDto.Status = DTOStatus.New;
            columnSetDto.Caption = dto.Caption;
            // Order mode is posted as an enum item id. GetEnumItem resolves the id and its Code is
            // stored. With no value, the generated default stays.
            if (dto.GetDynamicFieldValue("idordermode") != null)
                columnSetDto.OrderMode = this.GetEnumItem(dto.GetDynamicFieldValue("idordermode").ToString()).Code;
            columnSetDto.Width = dto.Width;
            columnSetDto.DTOProp = dto.DTOProp;
            if (dto.GetDynamicFieldValue("IDENegativeShowModle") != null)
            {
                // The enum item's Code must parse as a whole number from 0 to 255, for example "2"
                // gives 2. Any other text makes byte.Parse throw.
                columnSetDto.NegativeFormatMode = byte.Parse(this.GetEnumItem(dto.GetDynamicFieldValue("IDENegativeShowModle").ToString()).Code);
            }
            columnSetDto.ColPos = dto.ColPos;
            columnSetDto.RefDtoProp = dto.RefDtoProp;
            columnSetDto.BooleanTxt = dto.BooleanTxt;
            columnSetDto.Display = dto.Display;
            columnSetDto.MustSelect = dto.MustSelect;
            columnSetDto.Fixed1 = dto.Fixed1;
            columnSetDto.NeedSum = dto.NeedSum;
            columnSetDto.IsDevField = dto.IsDevField;
            columnSetDto.IsSystem = dto.IsSystem;
            
            // The base Create receives the rebuilt column, not the posted dto.
            base.Create(columnSetDto);
        }

        /// <summary>
        /// Exposed to the client through AjaxPro. Returns the property with the given id as the
        /// property service finds it.
        /// </summary>
        [AjaxMethod]
        public DTOPropertyDTO GetDTOPropertyDTO(string id)
        {
            IDTOPropertyService propertyService=ServiceFactory.getService(typeof(IDTOPropertyService)) as IDTOPropertyService;
            return propertyService.FindById(id);
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="Id">栏目集ID</param>
        /// <returns></returns>
        [AjaxMethod]
        public bool Delete(string Id)
        {
            // A null or empty id returns false without calling the service. Errors from the
            // service reach the caller, so true means the service Delete returned normally.
            if (string.IsNullOrEmpty(Id))
                return false;
            {
                try
                {
                    IColumnSetService columnSetService = ServiceFactory.getService(typeof(IColumnSetService)) as IColumnSetService;
                    columnSetService.Delete(Id);
                }
                catch (Exception e)
                {
                    throw e;
                }
                return true;
            }
        }

        [AjaxMethod]
        public string FindByColumnsetId(string columnSetId)
        {
            string strSolutionID = string.Empty;
            // A null or empty id returns an empty string. Otherwise the column's SolutionID is
            // returned as text.
            if (string.IsNullOrEmpty(columnSetId))
                return strSolutionID;
            {
                try
                {
                    IColumnSetService columnSetService = ServiceFactory.getService(typeof(IColumnSetService)) as IColumnSetService;
                    ColumnSetDTO columnSetDto = columnSetService.FindById(columnSetId);
                    return columnSetDto.SolutionID.ToString();
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// 根据菜单编码获取单据模板
        /// </summary>
        /// <param name="menuCode">菜单编码</param>
        /// <returns></returns>
        [AjaxMethod]
        public string FindByMenuCode(string menuCode)
        {
            StringBuilder strb = new StringBuilder();
            string voucherName = string.Empty;
            string voucherDtoName = string.Empty;
            string detailDtoName = string.Empty;
            string parentFieldName = string.Empty;
            IIDEMenuService menuService = ServiceFactory.getService(typeof(IIDEMenuService)) as IIDEMenuService;
            // Fetches only the Id of menus whose Code matches, doubling quotes in the code, and
            // uses the first match.
            IList menuIdList = menuService.FindList("Id", "Code='" + (menuCode ?? string.Empty).Replace("'", "''") + "'");
            if (menuIdList.Count > 0)
            {
                string menuId = (menuIdList[0] as MenuInfoDTO).ID.ToString();
                IViewSetService viewSetService = ServiceFactory.getService(typeof(IViewSetService)) as IViewSetService;
                // Selects the view sets of that menu under one fixed view module id and reads the
                // first one.
                IList viewSetIdList = viewSetService.FindListWithLevel("", "IDMenu='" + menuId + "' and IDViewModule='3A776A05-C253-4AFE-94D2-600F33D38FB9'", 2);
                ViewSetDTO viewSetDto = viewSetIdList[0] as ViewSetDTO;
                IVoucherService voucherService = ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;
                foreach (ViewSetItemDTO viewSetItemDto in viewSetDto.ViewSetItemDTOs)
                {
                    // Only the item named templateName, compared without regard to case, carries
                    // the voucher name in its ParameterValue. A later matching item overwrites the
                    // results of an earlier one.
                    if (string.Compare(viewSetItemDto.Name, "templateName",true) == 0)
                    {
                        voucherName = viewSetItemDto.ParameterValue;
                        int totalCount = 0;
                        VoucherInfo voucherInfo = (voucherService.FindFirst(ref totalCount,new VoucherInfo(), "Name='" + (voucherName ?? string.Empty).Replace("'", "''") + "'", 0));
                        // An unknown voucher name ends the query with an empty string, even though
                        // the menu and view set were found.
                        if (voucherInfo == null)
                            return string.Empty;
                        voucherDtoName = voucherInfo.DtoName;
                        // Picks the non-summary table with the lowest TabIndex as the detail
                        // table, skipping names that end in _sum in any case. For example, tables
                        // at tabs 2 and 1 plus an x_sum table at 0 give the table at tab 1. The
                        // strict less-than keeps the first table seen on a tie.
                        int tabIndex = Int32.MaxValue;
                        foreach (TableInfo tbInfo in voucherInfo.Tables)
                        {
                            if (!tbInfo.Name.ToLower().EndsWith("_sum"))
                            {
                                if (tbInfo.TabIndex < tabIndex)
                                {
                                    tabIndex = tbInfo.TabIndex;
                                    detailDtoName = tbInfo.DtoName;
                                    parentFieldName = tbInfo.ParentFieldName;
                                }
                            }
                        }
                    }
                }
                // Builds the result as
                // VoucherName=V&VoucherDtoName=D&DetailDTOName=L&ParentFieldName=P, and appends
                // the DTO ids only when those names resolve.
                if (!string.IsNullOrEmpty(voucherName))
                {
                    strb.Append("VoucherName="+voucherName);
                    strb.Append("&VoucherDtoName=" + voucherDtoName);
                    strb.Append("&DetailDTOName=" + detailDtoName);
                    strb.Append("&ParentFieldName=" + parentFieldName);
                    IDTOObjService dtoService = (ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService);
                    IList voucherDtoIdList = dtoService.FindList("Id", "name='" + (voucherDtoName ?? string.Empty).Replace("'", "''") + "'");
                    if (voucherDtoIdList.Count > 0)
                    {
                        // Appends the first Id found for the voucher DTO name. With no match the
                        // key is left out, and the detail DTO id below is handled the same way.
                        strb.Append("&VoucherDtoID=" + (voucherDtoIdList[0] as DTO).ID.ToString());
                    }
                    IList detailDtoIdList = dtoService.FindList("Id", "name='" + (detailDtoName ?? string.Empty).Replace("'", "''") + "'");
                    if (detailDtoIdList.Count > 0)
                    {
                        strb.Append("&DetailDtoID=" + (detailDtoIdList[0] as DTO).ID.ToString());
                    }

                }
            }
            // An empty result means no menu matched or no templateName item was found.
            return strb.ToString();
        }

        /// <summary>
        /// Resolves an enum item by id through the enum service. Save reads its Code for the order
        /// mode and the negative-format mode.
        /// </summary>
        private Ufida.T.EAP.Domains.EnumItem GetEnumItem(string itemId)
        {
            Ufida.T.EAP.Interface.IEnumService enumService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IEnumService)) as Ufida.T.EAP.Interface.IEnumService;
            return enumService.getEnumItem(itemId);
        }
    }
}
