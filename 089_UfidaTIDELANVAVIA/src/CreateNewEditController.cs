/*
 * Backs the card page that creates a new menu by copying an existing one. On "Load", SetDTO
 * fetches the source menu by its code, records its menu type, and gives the copy a code and name
 * derived from the highest existing sibling code and the highest numbered matching name. Ajax
 * methods feed the page's pickers: copy sources for each menu type, detail DTOs, report names and
 * archive types. Create passes the submitted DTO to a report operation or a general creation
 * operation, depending on idmenutype. It keeps the persisted menu in tempDto, which SetDTO prefers
 * over its argument outside "Load". curSysId and curMId start as fixed defaults and can be
 * overridden per Ajax request.
 */
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.IDE.Interface;
using IVoucherService = Ufida.T.IDE.Interface.IVoucherService; // both namespaces imported have an IVoucherService: this file means the IDE one
using Ufida.T.EAP.MetaInfo;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.EAP.Aop;
using Ufida.T.IDE.LANVAVIA;
using System.Collections.Generic;
using AjaxPro;
using Ufida.T.EAP.LANVAVIA;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.AppBase.DTO;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Interface.Api;
using Ufida.T.EAP.Interop.EventManager;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using System;
using Ufida.T.BAP.Web.Base;
using System.Web;
using System.Web.UI;
using System.Data;
using Ufida.T.EAP.Interface;
using Ufida.T.DI.SynEvtService;
using Ufida.T.EAP.Privilege.Interface;
using NVelocity;
using NVelocity.App;
using System.Collections;
using System.IO;

namespace Ufida.T.IDE.LANVAVIA
{
    [ClientObject("Ufida.T.IDE.Client.CreateNewEditController")]
    public class CreateNewEditController : BaseInfoCardController<IIDEMenuService, MenuInfoDTO>
    {
        IMenuService menuService = ServiceFactory.getService(typeof(IMenuService)) as IMenuService;

        /// <summary>
        /// Fallbacks used when neither the query string nor the Ajax data supplies a value. curMId
        /// is also the fallback source-menu code in GetMenuTypeCode and SetDTO.
        /// </summary>
        string curSysId = "IDE";
        string curMId = "IDE20";
        /// <summary>
        /// Set by Create. Later SetDTO calls outside "Load" show this persisted menu instead of the
        /// DTO they receive.
        /// </summary>
        MenuInfoDTO tempDto = null;

        protected override void ImportJsFile()
        {
            base.ImportJsFile();

            AddJsFile(ControllerConfigFolder + "../Js/CreateNewEditController.js");
        }

        #region 各种标准事件，重载
        public override MenuInfoDTO GetInstance(object args)
        {
            MenuInfoDTO dto = CurrentService.GetInstance(args);
            // For a null or "root" argument, SupMenuID is left as the service returned it. Any
            // other argument becomes the new menu's parent id.
            if (args != null && args.ToString() != "root")
            {
                dto.SupMenuID = args.ToString();
            }
            return dto;
        }

        /// <summary>
        /// This and the next two overrides have empty bodies and do not call base, so the base
        /// toolbar and voucher state logic does not run on this page.
        /// </summary>
        protected override void SetToolbarState()
        {
        }

        protected override void SetVoucherControlState()
        {
        }

        protected override void SetVoucherState()
        {
        }

        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
            // These are the names of client-side functions that the voucher calls when a reference
            // or a field value changes.
            this.VoucherInfo.OnRefChanged = "OnRefChangedHandler";
            this.VoucherInfo.OnValueChange = "OnValueChangeHandler";
        }

        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            base.InitAjaxProcess(data);
            // Only keys present in the data overwrite the defaults. The values stay on this
            // instance, and Create passes them to the creation operations.
            if (data.ContainsKey("curSysId"))
            {
                curSysId = data["curSysId"].ToString();
            }
            if (data.ContainsKey("curMId"))
            {
                curMId = data["curMId"].ToString();
            }
        }

        #region 重载模版方法，扩展菜单参数

        protected override void SetRegisterClientObjectParam(Dictionary<string, string> param)
        {
            base.SetRegisterClientObjectParam(param);
            // Dictionary.Add throws ArgumentException if the base call has already added
            // "menuTypeCode".
            param.Add("menuTypeCode", GetMenuTypeCode());
        }
        #endregion

        #region 辅助函数
        /// <summary>
        /// 获取菜单类型代码，1：档案；2：单据；3：报表
        /// </summary>
        /// <returns></returns>
        private string GetMenuTypeCode()
        {

            //获取菜单编码
            string menuCode = Request.QueryString["curMId"];
            // A curMId in the query string takes precedence over the field.
            if (string.IsNullOrEmpty(menuCode))
                menuCode = curMId;

            string menuType = Request.QueryString["MenuType"];
            // An explicit MenuType in the query string is returned unchanged, and no menu lookup
            // is made.
            if (!string.IsNullOrEmpty(menuType))
            {
                return menuType;
            }
            // The type is inferred from the page the source menu opens; checks ignore case and run
            // in order, so the first match wins. For example, "BaseInfoList.aspx?x=1" gives "1". A
            // code starting with "AA" falls back to "1", and anything else gives "".
            MenuInfoDTO menuDTO = GetMenuInfoDTO(menuCode);
            if (menuDTO.RequestUrl.IndexOf("BaseInfoCard.aspx", StringComparison.CurrentCultureIgnoreCase) > -1
                || menuDTO.RequestUrl.IndexOf("BaseInfoList.aspx", StringComparison.CurrentCultureIgnoreCase) > -1)
                return "1";
            else if (menuDTO.RequestUrl.IndexOf("Voucher.aspx", StringComparison.CurrentCultureIgnoreCase) > -1
                || menuDTO.RequestUrl.IndexOf("VoucherList.aspx", StringComparison.CurrentCultureIgnoreCase) > -1)
                return "2";
            else if (menuDTO.RequestUrl.IndexOf("ReportWithSimpleSearch.aspx", StringComparison.CurrentCultureIgnoreCase) > -1)
                return "3";
            else if (menuDTO.Code.StartsWith("AA", StringComparison.CurrentCultureIgnoreCase))//如果是AA，新建菜单写死为档案类型
                return "1";
            else
                return "";
        }

        //根据菜单编码查询菜单根节点DTO
        private MenuInfoDTO GetMenuInfoDTO(string menuCode)
        {
            // Returns the first menu whose code equals menuCode, with its quotes doubled for the
            // SQL literal.
            int totalCount = 0;
            return CurrentService.FindFirst(ref totalCount,
                    new MenuInfoDTO(),
                    String.Format("code='{0}'", EscapeSqlValue(menuCode)),
                    0);
        }

        //根据条件查询菜单
        private List<MenuInfoDTO> GetMenuInfoByWhere(string selectField, string whereSql)
        {
            List<MenuInfoDTO> list = new List<MenuInfoDTO>();
            // FindList returns a non-generic IList. The foreach below casts each element to
            // MenuInfoDTO, so an element of any other type throws InvalidCastException.
            IList temp = CurrentService.FindList(selectField, whereSql);

            if (temp == null || temp.Count == 0)
                return list;

            foreach (MenuInfoDTO dto in temp)
                list.Add(dto);

            return list;
        }

        //获取新菜单的菜单编码
        private string GetNewMenuCode(MenuInfoDTO dto)
        {
            // Siblings sharing the parent are sorted by code length, then by code, both
            // descending. The first row is therefore the longest code and, among codes of equal
            // length, the greatest.
            List<MenuInfoDTO> list = GetMenuInfoByWhere("Code,len(code)", "SupMenuID='" + EscapeSqlValue(dto.SupMenuID) + "' order by len(code) desc,Code desc");
            // If there are no siblings, the copy keeps the code it already has.
            if (list.Count == 0)
                return dto.Code;

            // Example: a top sibling "IDE20" splits into "IDE" and "20". 20 + 5 = 25, padded to
            // two digits, gives "IDE25". "IDE05" gives "IDE10".
            string[] subStr = SeparateNumber(list[0].Code);
            // If the top code has no digit, "5" is appended to dto.Code, not to the sibling's
            // code.
            if (subStr[1] == "")
                return dto.Code + "5";
            try
            {
                return subStr[0] + (int.Parse(subStr[1]) + 5).ToString().PadLeft(subStr[1].Length, '0');
            }
            catch
            {
                // Reached when the numeric part is not a plain integer or overflows int. For
                // example, "AA2B" splits into "AA" and "2B", so the result is "AA2B1".
                return subStr[0] + subStr[1] + "1";
            }
        }

        /// <summary>
        /// 获取新菜单节点名称（加后缀1，如果已有加过了，则后缀加1）
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private string GetNewMenuName(MenuInfoDTO dto)
        {
            // The base name comes from SeparateNumber, so "Order3" searches for "Order" followed
            // by one or two digits, using LIKE character ranges. The search covers all menus, not
            // only siblings.
            string whereSql = "(Name like '" + EscapeSqlValue(SeparateNumber(dto.Name)[0]) + "[0-9]' or Name like '" + EscapeSqlValue(SeparateNumber(dto.Name)[0]) + "[0-9][0-9]') order by len(Name) desc,Name  desc";
            List<MenuInfoDTO> list = GetMenuInfoByWhere("Name,len(Name)", whereSql);
            // The length-then-name descending order puts the highest number first, e.g. "Order12"
            // before "Order9". If nothing matches, the copy gets the source name plus "1".
            if (list.Count == 0)
                return dto.Name + "1";
            string[] subStr = SeparateNumber(list[0].Name);
            if (subStr[1] == "")
                return dto.Name + "1";
            try
            {
                // "Order12" becomes "Order13". Unlike codes, there is no zero padding.
                return subStr[0] + (int.Parse(subStr[1]) + 1);
            }
            catch
            {
                return subStr[0] + subStr[1] + "1";
            }
        }

        /// <summary>
        /// 将一个字符串拆分为名称部分和数字部分
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private string[] SeparateNumber(string s)
        {
            // Splits at the first character IsNumber accepts. "Menu12a" gives "Menu" and "12a". A
            // string with no digit gives the whole string and "". A null s throws when enumerated.
            string[] subStr = new string[2];
            int i = -1;
            bool flag = false;
            foreach (char c in s)
            {
                i++;
                if (IsNumber(c))
                {
                    flag = true;
                    break;
                }
            }
            if (flag)
            {
                subStr[0] = s.Substring(0, i);
                subStr[1] = s.Substring(i);
            }
            else
            {
                subStr[0] = s;
                subStr[1] = "";
            }
            return subStr;
        }

        /// <summary>
        /// For a single character, the pattern can only match \d, which in .NET also matches
        /// decimal digits from other scripts. A lone '-' or '.' fails.
        /// </summary>
        public static bool IsNumber(char c)
        {
            string pattern = @"^[-]?\d+[.]?\d*$";
            if (!System.Text.RegularExpressions.Regex.IsMatch(c.ToString(), pattern))
            {
                return false;
            }
            return true;
        }

        private static string EscapeSqlValue(string value)
        {
            // Doubles each single quote for use inside a '...' SQL literal; null is returned as
            // null.
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion

        /// <summary>
        /// Voucher styles chosen for each menu type: 1 uses 2 and 6, 2 uses 1 and 5, 3 uses 1, 2
        /// and 5. Any other code (GetMenuTypeCode gives "" for any other page) finds no copy source.
        /// </summary>
        [AjaxMethod]
        public List<Array> GetCopyOriginals(string menuTypeCode)
        {
            // Each entry is a three-string array: ID, Name, Title.
            List<Array> ret = new List<Array>();
            //查找复制来源
            IVoucherService voucherService = ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;
            EAP.Data.UFTable voucherTable = null;
            if (menuTypeCode == "1")//档案
            {
                voucherTable = voucherService.FindTable("ID,Name,Title", " VoucherStyle in (2,6)");
            }
            else if (menuTypeCode == "2")//单据
            {
                voucherTable = voucherService.FindTable("ID,Name,Title", " VoucherStyle in(1,5)");
            }
            else if (menuTypeCode == "3")//报表
            {
                voucherTable = voucherService.FindTable("ID,Name,Title", " VoucherStyle in(1,2,5)");
            }
            if (voucherTable != null)
                foreach (DataRow row in voucherTable.DataTable.Rows)
                {
                    string[] temp = new string[3];
                    temp[0] = row["ID"].ToString();
                    temp[1] = row["Name"].ToString();
                    temp[2] = row["Title"].ToString();
                    ret.Add(temp);
                }

            // Types "1" and "2" get a blank template inserted first, with a fixed id and a caption
            // for a blank archive or blank voucher. Type "3" gets no blank template.
            if (menuTypeCode == "1" || menuTypeCode == "2")
            {
                //增加空白档案
                string[] temp1 = new string[3];
                temp1[0] = "C21D32AB-283F-4D01-813E-0DAD60F37ECF";
                temp1[1] = "Blank";
                temp1[2] = menuTypeCode == "1" ? "空白档案" : "空白单据";
                ret.Insert(0, temp1);
            }
            return ret;
        }

        [AjaxMethod]
        public List<Array> GetLeftTreeCopyOriginals()
        {
            List<Array> ret = new List<Array>();
            //查找复制来源
            IVoucherService voucherService = ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;
            EAP.Data.UFTable voucherTable = null;
            // The left tree always uses styles 2 and 6 and aliases DtoName as Name, so the Name
            // slot holds the DTO name. The blank entry inserted first has an empty Name.
            voucherTable = voucherService.FindTable("ID,DtoName as Name,Title", " VoucherStyle in (2,6)");

            foreach (DataRow row in voucherTable.DataTable.Rows)
            {
                string[] temp = new string[3];
                temp[0] = row["ID"].ToString();
                temp[1] = row["Name"].ToString();
                temp[2] = row["Title"].ToString();
                ret.Add(temp);
            }

            //增加空白档案
            string[] temp1 = new string[3];
            temp1[0] = "C21D32AB-283F-4D01-813E-0DAD60F37ECF";
            temp1[1] = "";
            temp1[2] = "空白档案";
            ret.Insert(0, temp1);
            return ret;
        }

        [AjaxMethod]
        public List<Array> GetTableNames(string menuTypeCode)
        {
            List<Array> tmp = new List<Array>();
            return tmp;
        }

        /// <summary>
        /// Create
        /// </summary>
        /// <param name="dto"></param>
        public override void Create(MenuInfoDTO dto)
        {
            // idmenutype must be set, or ToString on null throws. It is compared, ignoring case,
            // with a fixed id that selects the report path.
            string menuTypeCode = dto.GetDynamicFieldValue("idmenutype").ToString();
            if (menuTypeCode.Equals("D4D0AEC8-0297-4C07-8DA4-6006071008DD", StringComparison.CurrentCultureIgnoreCase))//新建报表
            {
                // The report path calls CreateNewOperate and the other path calls Create. Both
                // then expose PersistMenuDto, which is kept in tempDto for SetDTO.
                BaseCreateOperate getOperator = new CreateReportOperate(dto, curSysId, curMId);
                getOperator.CreateNewOperate();
                tempDto = getOperator.PersistMenuDto;
            }
            else
            {
                CreateNewOperate getOperator = new CreateNewOperate(dto, curSysId, curMId);
                getOperator.Create();
                tempDto = getOperator.PersistMenuDto;
            }
        }


        [AjaxMethod]
        public MenuInfoDTO GetMenuInfoDTOById(string id)
        {
            // Reads the menu through a freshly fetched IIDEMenuService, not through the
            // menuService field.
            IIDEMenuService menuService = ServiceFactory.getService(typeof(IIDEMenuService)) as IIDEMenuService;
            return menuService.FindById(id);
        }

        /// <summary>
        /// 设置DTO
        /// </summary>
        /// <param name="dto"></param>
        public override void SetDTO(MenuInfoDTO dto)
        {
            // On "Load" the dto argument is ignored, and the form is filled from the source menu
            // so that it starts as a copy.
            if (this.Action == "Load")
            {
                //获取菜单编码
                string menuCode = Request.QueryString["curMId"];
                if (string.IsNullOrEmpty(menuCode))
                    menuCode = curMId;
                MenuInfoDTO tempDTO = GetMenuInfoDTO(menuCode);
                //设置一些默认取值
                tempDTO.SetDynamicFieldValue("MenuType", GetMenuTypeCode(tempDTO));
                // The copy source is preselected as the source menu's own code.
                tempDTO.SetDynamicFieldValue("CopyOriginal", menuCode);
                tempDTO.SetDynamicFieldValue("VoucherType", "");
                tempDTO.Visibility = false;
                // The code is derived before the name. SupMenuID is left unchanged, so
                // GetNewMenuCode looks among the source menu's siblings and the copy sits under
                // the same parent.
                tempDTO.Code = GetNewMenuCode(tempDTO);
                tempDTO.Name = GetNewMenuName(tempDTO);
                base.SetDTO(tempDTO);
            }
            else
            {
                // After Create has run on this instance, the persisted menu is shown instead of
                // the submitted one.
                if (tempDto != null)
                {
                    base.SetDTO(tempDto);
                }
                else
                {
                    base.SetDTO(dto);
                }
            }
        }

        public override MenuInfoDTO GetDTO()
        {
            return base.GetDTO();
        }

        /// <summary>
        /// 获取菜单类型代码，1：档案；2：单据；3：报表
        /// </summary>
        /// <returns></returns>
        private string GetMenuTypeCode(MenuInfoDTO dto)
        {
            // Applies the same rules as the parameterless overload, but to a DTO already loaded,
            // with no query-string override.
            if (dto.RequestUrl.IndexOf("BaseInfoCard.aspx", StringComparison.CurrentCultureIgnoreCase) > -1
                || dto.RequestUrl.IndexOf("BaseInfoList.aspx", StringComparison.CurrentCultureIgnoreCase) > -1)
                return "1";
            else if (dto.RequestUrl.IndexOf("Voucher.aspx", StringComparison.CurrentCultureIgnoreCase) > -1
                || dto.RequestUrl.IndexOf("VoucherList.aspx", StringComparison.CurrentCultureIgnoreCase) > -1)
                return "2";
            else if (dto.RequestUrl.IndexOf("ReportWithSimpleSearch.aspx", StringComparison.CurrentCultureIgnoreCase) > -1)
                return "3";
            else if (dto.Code.StartsWith("AA", StringComparison.CurrentCultureIgnoreCase))//如果是AA，新建菜单写死为档案类型
                return "1";
            else
                return "";
        }

        /// <summary>
        /// 获取单据类型
        /// </summary>
        /// <param name="voucherId"></param>
        /// <returns></returns>
        [AjaxMethod]
        public EnumItem GetArchtypeEnumItemByVoucherId(string voucherId)
        {
            // Chain: the voucher id finds its menu, the menu's id finds its view set, the ArchType
            // parameter in that view set gives a code, and that code is looked up in a fixed enum.
            IProcessService processService = ServiceFactory.getService(typeof(IProcessService)) as IProcessService;
            MenuInfoDTO dto = processService.FindMenuDTOByVoucherID(voucherId);
            if (dto == null)
                return null;
            IViewSetService viewSetService = ServiceFactory.getService(typeof(IViewSetService)) as IViewSetService;
            int totalcount = 0;
            ViewSetDTO vo = viewSetService.FindFirst(ref totalcount, new ViewSetDTO(), "IDMenu='" + dto.ID.ToString() + "'", 2);
            string enumCode = "";
            foreach (ViewSetItemDTO itemDTO in vo.ViewSetItemDTOs)
            {
                // The first ArchType item wins. If there is none, enumCode stays "" and can match
                // only an item whose code is empty.
                if (itemDTO.ParameterCode.Name == "ArchType")
                {
                    enumCode = itemDTO.ParameterValue;
                    break;
                }
            }
            IEnumService enumService = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
            EnumObj enumObj = enumService.getEnum("5A9E26B0-A6B8-47BA-B7A4-5FF7C76D7F40");
            foreach (EnumItem item in enumObj.Items)
            {
                // Codes are compared ignoring case. The method returns null when no item matches.
                if (item.Code.Equals(enumCode, StringComparison.CurrentCultureIgnoreCase))
                    return item;
            }
            return null;
        }

        //根据单据Id获取报表名称
        [AjaxMethod]
        public string GetReportName(string voucherId, int reportType, string moduleCode)
        {
            // The report name is built from the report type, the voucher's DTO name and the module
            // code.
            IVoucherService service = ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;
            EAP.SystemObject.VoucherInfo voucherInfo = service.FindById(voucherId);
            IReportTemplateService reportService = ServiceFactory.getService(typeof(IReportTemplateService)) as IReportTemplateService;
            return reportService.GenerateReportName(reportType, voucherInfo.DtoName, moduleCode);
        }

        [AjaxMethod]
        public List<Array> GetVoucherDetailDtoNames(string mainDtoName)
        {
            List<Array> tmp = new List<Array>();
            // A null or empty main DTO name gives an empty list without any lookup.
            if (string.IsNullOrEmpty(mainDtoName))
                return tmp;
            IDTOObjService dtoObjService = ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService;
            int totalcount = 0;
            DTOObjDTO dtoDTO = dtoObjService.FindFirst(ref totalcount, new DTOObjDTO(), "name='" + EscapeSqlValue(mainDtoName) + "'", 3);
            if (dtoDTO == null)
                return tmp;
            // Only properties whose type is "DTOCollection", compared ignoring case, count as
            // detail DTOs. Each one contributes the target DTO's id, name and title.
            foreach (DTOPropertyDTO property in dtoDTO.DTOPropertyDTOs)
            {
                if (property.Type.Equals("DTOCollection", StringComparison.CurrentCultureIgnoreCase))
                {
                    string[] temp = new string[3];
                    temp[0] = property.ToDTO.ID.ToString();
                    temp[1] = property.ToDTO.Name.ToString();
                    temp[2] = property.ToDTO.Title.ToString();
                    tmp.Add(temp);
                }
            }
            return tmp;
        }

        /// <summary>
        /// 根据菜单编码获取单据
        /// </summary>
        /// <param name="menuCode"></param>
        /// <returns></returns>
        [AjaxMethod]
        public string GetVoucherNameByMenuCode(string menuCode)
        {
            // The lookup is delegated directly to the process service.
            IProcessService processService = ServiceFactory.getService(typeof(IProcessService)) as IProcessService;
            return processService.FindVoucherNameByMenuCode(menuCode);
        }
        #endregion
    }
}
