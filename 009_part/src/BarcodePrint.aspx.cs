/*
 * Builds a label-printing page for inventory barcodes and QR codes. On load it reads one of three
 * session inputs: a barcode solution id, a voucher DTO list with a QR parameter string, or head
 * and detail dictionaries passed in from another page. From that input it builds header print
 * controls, a detail grid whose columns follow the barcode solution's fields, and a DataTable
 * holding the grid rows, then stores the header DTO and the table in Session for GetDTO and
 * GetDataTable to return to the client. The client later sends the grid back to GetCurrBarcode or
 * GetCurrQRBarcode, which compute each row's code, resolve the inventory records and put them in
 * Session["InventoryDtoList"]; GetFieldValuebyInv reads that list to fill template fields. Grid
 * columns in tableinfo and DataTable columns are added in step through AddTableCol, and
 * detailcoltitlestr keeps a title from being added twice.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;
using System.Data;
using Ufida.T.EAP.WebController;
using Ufida.T.EAP.SystemObject;
using Ufida.T.AA.Interface;
using Ufida.T.SM.Login.LANVAVIA;
using Ufida.T.EAP.Print.Interface;
using Ufida.T.BAP.SM;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Print.DTO;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.AppBase;

[AjaxPro.AjaxNamespace("CommonPage_printservices_BarcodePrint")]
public partial class CommonPage_printservices_BarcodePrint : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Service proxies resolved once per page instance from ServiceFactory; each "as" cast leaves
    /// its field null if the factory returns an object of another type.
    /// </summary>
    IEnumService enumService = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
    IPrintService printService = ServiceFactory.getService(typeof(IPrintService)) as IPrintService;
    IInvBarCodeSolutionService barcodesolutions = ServiceFactory.getService(typeof(IInvBarCodeSolutionService)) as IInvBarCodeSolutionService;
    IInventoryBarCodeService invbarcode = ServiceFactory.getService(typeof(IInventoryBarCodeService)) as IInventoryBarCodeService;
    /// <summary>
    /// Voucher definition that collects the header controls, tabs and the detail table. Page_Load
    /// hands it to vh before calling LoadVoucher.
    /// </summary>
    VoucherInfo v = new VoucherInfo();
    /// <summary>
    /// Scratch holder reused by CreateVoucherHead: each header control gets a fresh instance before
    /// it is added to v.LabelControls.
    /// </summary>
    LabelControlInfo info = new LabelControlInfo();
    /// <summary>
    /// The single detail grid. GenerateTableCol builds its columns, and each data column needs a
    /// DataTable column of the same name, added by AddTableCol.
    /// </summary>
    TableInfo tableinfo = new TableInfo();
    /// <summary>
    /// Created in Page_InitComplete, which ASP.NET runs before Page_Load, so it exists when
    /// Page_Load assigns vh.Voucher.
    /// </summary>
    private VoucherHelper vh;
    /// <summary>
    /// Current inventory record. The detail builders and the Ajax methods overwrite it for each
    /// row, and the DTO overload of AddTableRow reads it, so it must be set before that overload
    /// runs.
    /// </summary>
    private InventoryDTO invdto;
    /// <summary>
    /// First voucher DTO of the QR input. GetQRvalue reads head-level template fields from it.
    /// </summary>
    private DTO Voucherdto;
    /// <summary>
    /// Head-level fields of the QR template. GetQRvalue writes them as "titlevalue," pairs.
    /// </summary>
    private IList<PrintDataFieldDTO> templatedfield;
    /// <summary>
    /// Columns of the QR template's first print data table. It stays null when the template has no
    /// tables, which Page_Load checks before building rows.
    /// </summary>
    private IList<PrintDataColumnDTO> templateddetailefield;
    private DTO _voucherdto = new DTO();
    /// <summary>
    /// Head dictionaries from Session["HeadData"]. Only element 0 is read, and its values take
    /// priority over detail values in AddTableRow.
    /// </summary>
    private IList<Dictionary<string, string>> _headDic;
    private int printNum = 1;
    /// <summary>
    /// Solution name shown in the read-only header field in solution mode.
    /// </summary>
    private string printpland = "";
    /// <summary>
    /// Titles of the columns already added, each wrapped in bars. For example, titles 存货编码 and 数量
    /// give "|存货编码||数量|". The bars stop one title from matching inside a longer one.
    /// </summary>
    private string detailcoltitlestr = "";
    /// <summary>
    /// 用来赋值的表
    /// </summary>
    DataTable detailedatatable = new DataTable();
    /// <summary>
    /// Looks up inventory records by id or by a code filter. The results feed INVDtoLists and the
    /// per-row reads in AddTableRow.
    /// </summary>
    IInventoryService inventoryService = ServiceFactory.getService(typeof(IInventoryService)) as IInventoryService;

    /// <summary>
    /// 默认的打印模板
    /// </summary>
    private string defaultprinttemplate = "";
    /// <summary>
    /// Id of the default template chosen in PrintTemp. It is assigned together with
    /// defaultprinttemplate.
    /// </summary>
    private string defaultprinttemplateid = "";
    /// <summary>
    /// Class id and cab path for the cell print control, set in Page_Load according to
    /// ServerConstants.isaddnop.
    /// </summary>
    public string _clsid;
    public string _codebase;
    /// <summary>
    /// Inventory DTOs gathered while building rows or handling Ajax calls, in row order. Each
    /// builder ends by storing this list in Session["InventoryDtoList"].
    /// </summary>
    private IList<DTO> INVDtoLists = new List<DTO>();
    string detailsselectcode = "";
    /// <summary>
    /// Solution id copied from Session["barcodesolutions"] and passed to the string overload of
    /// CreateVoucherDetaile.
    /// </summary>
    string curr_barcodesolutions = "";
    /// <summary>
    /// Used by GenerateTableCol to read the account's decimal places for quantity and unit price
    /// columns.
    /// </summary>
    IAccountOptionService accOptionService = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;

    protected void Page_InitComplete(object sender, EventArgs e)
    {
        // Binds the voucher helper to the div2 container so the voucher built in Page_Load renders
        // there.
        vh = new VoucherHelper(div2, "", false);
    }

    /// <summary>
    /// Header values keyed by control field name: PrintTemp, printnum, barcodepland, barcodetype
    /// and, at the end of Page_Load, the detail table under BarcodePlandtables.
    /// </summary>
    public DTO VoucherDTO
    {
        get { return _voucherdto; }
        set { _voucherdto = value; }
    }

    /// <summary>
    /// 打印数据表，将打印数据表给到cell控件
    /// </summary>
    public DataTable DetaileDatatable
    {
        get { return detailedatatable; }
        set { detailedatatable = value; }
    }

    /// <summary>
    /// Set only in the dictionary branch of Page_Load. Elsewhere it stays null, and AddTableRow
    /// then takes values from the detail dictionary alone.
    /// </summary>
    public IList<Dictionary<string, string>> HeadDic
    {
        get { return _headDic; }
        set { _headDic = value; }
    }
    /// <summary>
    /// Picks one of three modes from Session, in priority order: a barcode solution, QR printing
    /// from a voucher, or head/detail dictionaries. Whichever mode runs, the grid settings, Session
    /// writes and LoadVoucher after the try block always run. If no key is present, the voucher
    /// still loads, but with no header controls or table.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // The two branches set different control ids and cab paths. Only these strings depend on
        // isaddnop.
        if (ServerConstants.isaddnop)
        {
            //新组件只支持5.3.2.6以上的
            this._clsid = "clsid:6F3FA5E9-B735-46B5-81F9-FA97AEC95AFA";
            this._codebase = "ocx/Cellunicode/CellWeb5.CAB#version=5,3,9,15";
        }
        else
        {
            //新组件只支持5.3.2.6以上的
            this._clsid = "clsid:3F166327-8030-4881-8BD2-EA25350E574A";
            this._codebase = "ocx/CellWeb5.CAB#version=5,3,9,15";
        }
        
            // Registers this class with AjaxPro so that client script can call the methods marked
            // AjaxMethod.
            AjaxPro.Utility.RegisterTypeForAjaxNonDefaultScript(typeof(CommonPage_printservices_BarcodePrint));
            IList qrDtoList = null;
            IList<Dictionary<string, string>> detaillDicList = null;
            try
            {
                // Name of the client function called when a header value changes.
                this.v.OnValueChange = "headchange";
                // Cleared on every load so that a menu code from an earlier print request is not
                // carried over. Only the dictionary branch sets it again, from the head data.
                Session["menuCode"] = null;
                // Solution mode: the grid starts with one empty template row, and the user can add
                // more rows through the client function rowadd.
                if (Session["barcodesolutions"] != null)
                {
                    //按照解决方案打印
                    this.tableinfo.SetFieldValue("AllowAdd", true);
                    this.tableinfo.SetFieldValue("AllowCopyNew", false);
                    this.tableinfo.OnRowAdded = "rowadd";
                    this.tableinfo.SetFieldValue("insertRow", "rowadd");
                    // The solution id is kept in a field for the detail builder and in the hidden
                    // field hidsolutions. GenerateTableCol reads hidsolutions to restrict
                    // reference lookups to that solution's inventories.
                    this.curr_barcodesolutions = Session["barcodesolutions"].ToString();
                    hidsolutions.Value = Session["barcodesolutions"].ToString();
                    CreateVoucherHead(true);
                    // PrintTemp must run before the detail builder because it sets
                    // defaultprinttemplate, which each built row copies into ptempCol.
                    VoucherDTO.SetFieldValue("PrintTemp", PrintTemp());
                    CreateVoucherDetaile(curr_barcodesolutions);
                }
                else if (Session["parameterStr"] != null && Session["printDataDtoList"] != null)
                {
                    //二维码，调用二维码模板打印
                    this.tableinfo.SetFieldValue("AllowAdd", false);
                    this.tableinfo.SetFieldValue("AllowCopyNew", false);
                    ok_btn.Visible = false;
                    CreateVoucherHead(false);
                    VoucherDTO.SetFieldValue("PrintTemp", PrintTemp());
                    // CreateVoucherHead adds printtemp, printnum, barcodepland and barcodetype in
                    // that order, so indices 1 to 3 hide everything but the template selector.
                    if (v.LabelControls.Count == 4)
                    {
                        v.LabelControls[1].SetFieldValue("Visible", false);
                        v.LabelControls[2].SetFieldValue("Visible", false);
                        v.LabelControls[3].SetFieldValue("Visible", false);
                    }
                    // Only the first voucher in the list is used. An empty list makes the indexer
                    // throw, and the catch below rethrows it.
                    Voucherdto = (Session["printDataDtoList"] as IList<DTO>)[0];
                    string voucherDtoName = Voucherdto.DtoClassName;
                    // The voucher type is the text after the last dot of the DTO class name, e.g.
                    // "X.Y.SaleDTO" gives "SaleDTO". With no dot, LastIndexOf returns -1 and the
                    // whole name is kept.
                    int lastDotIndex = voucherDtoName.LastIndexOf('.');
                    string voucherType = voucherDtoName.Substring(lastDotIndex + 1);
                    string sBillIdentity = null;
                    // parameterStr holds two parts split by a semicolon: the name of the detail
                    // collection field on the voucher, and a value passed to GetTemplateIdByName.
                    // Any other number of parts leaves sBillIdentity null and triggers the alert.
                    string[] arrlistPara = Session["parameterStr"].ToString().Split(';');
                    if (arrlistPara.Length == 2)
                    {
                        qrDtoList = Voucherdto.GetFieldValue(arrlistPara[0].ToString()) as IList;
                        sBillIdentity = printService.GetTemplateIdByName(voucherType, "二维码模板", arrlistPara[1].ToString());
                    }
                    if (sBillIdentity == null)
                    {
                        // Writes a script that alerts the user and closes the window. Page_Load
                        // still goes on to build and load the empty voucher.
                        Response.Write("<script>window.alert('请到单据模板设置中新建\"二维码模板\".');window.close();</script>");
                    }
                    else
                    {
                        PrintTemplateDTO tempdto = printService.GetPrintTemplateInfoByID(sBillIdentity);
                        this.templatedfield = tempdto.PrintDataFields;
                        // Only the first print data table of the template supplies detail columns.
                        if (tempdto.PrintDataTables.Count > 0)
                        {
                            this.templateddetailefield = tempdto.PrintDataTables[0].PrintDataColumns;
                        }
                        // Rows are generated only if the template has at least one head field or
                        // has a detail table.
                        if (templatedfield.Count == 0 && templateddetailefield == null)
                        {
                            Response.Write("<script>window.alert('你当前单据中\"二维码模板\"内容为空，无法生成二维码，请在模板中添加生成二维码的内容.');window.close();</script>");
                        }
                        else
                        {
                            CreateQRDetaile(qrDtoList);
                        }
                    }
                }
                else if (Session["DetailData"] != null || Session["HeadData"] != null)//param存货档案传递的各项参数
                {
                    this.tableinfo.SetFieldValue("AllowAdd", false);
                    this.tableinfo.SetFieldValue("AllowCopyNew", false);
                    freeitemControl();
                    HeadDic = (IList<Dictionary<string, string>>)Session["HeadData"];
                    detaillDicList = (IList<Dictionary<string, string>>)Session["DetailData"];
                    if (Session["detailsselectcode"] != null)
                    {
                        detailsselectcode = Session["detailsselectcode"].ToString();
                    }
                    // A menuCode in the first head dictionary is later passed to barcode matching
                    // and parsing, and used in the print event key.
                    if (HeadDic[0].ContainsKey("menuCode"))
                    {
                        Session["menuCode"] = HeadDic[0]["menuCode"];
                    }
                    // The head controls receive true only when more than one detail row was passed
                    // in.
                    if (detaillDicList!=null && detaillDicList.Count > 1)
                    {
                        CreateVoucherHead(true);
                    }
                    else
                    {
                        CreateVoucherHead(false);
                    }
                    VoucherDTO.SetFieldValue("PrintTemp", PrintTemp());
                    CreateVoucherDetaile(detaillDicList);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // New GUIDs give the voucher and the table unique client ids on each load.
            v.ID = System.Guid.NewGuid().ToString();
            tableinfo.ID = System.Guid.NewGuid().ToString();
            // The table name matches the VoucherDTO key set below, so LoadVoucher binds the
            // DataTable to this grid.
            tableinfo.Name = "BarcodePlandtables";
            tableinfo.ParentFieldName = "BarcodePlandtables";
            tableinfo.SetFieldValue("OnRowClick", "barCodeRowClick");
            tableinfo.SetFieldValue("EnableQuickPageMode", false);
            tableinfo.SetFieldValue("ShowAssistBar", false);
            tableinfo.IsSumDetail = false;
            tableinfo.EmptyRowCount = 0;
            tableinfo.TableFixedHeight = "300";
            tableinfo.ProviderType = -1;
            //自动模式会引起较严重的问题
            tableinfo.TotalRowVisible = false;
            // The helper gets the finished voucher definition only after every header control and
            // table has been added.
            vh.Voucher = v;
            VoucherDTO.SetFieldValue("BarcodePlandtables", DetaileDatatable);
            Session["BarcodePrint"] = "";
            Session["BarcodeDataTable"] = "";
            // These Session entries are what GetDTO and GetDataTable return to the client after
            // the page has loaded.
            Session["BarcodePrint"] = VoucherDTO;
            Session["BarcodeDataTable"] = DetaileDatatable;
            // Renders last, once v, tableinfo and VoucherDTO are complete.
            vh.LoadVoucher();
    }
    /// <summary>
    /// Completes each detail row's free items 0 to 9, so that any row with a name or a code for an
    /// item ends up with both when the enum lookup finds a match. Listdetails refers to the same
    /// list as detaillDicList, so the Add calls change the dictionaries held in Session, and the
    /// final assignment stores that same list again.
    /// </summary>
    private void freeitemControl()
    {
        //对自由项数据检查
        IList<Dictionary<string, string>> detaillDicList = (IList<Dictionary<string, string>>)Session["DetailData"];
        IList<Dictionary<string, string>> Listdetails = detaillDicList;
        if (detaillDicList.Count > 0)
        {
            for (int i = 0; i < detaillDicList.Count; i++)
            {
                // j runs from 0 to 9, giving keys Detail_FreeItem0 to Detail_FreeItem9 and their
                // Code counterparts.
                for (int j = 0; j < 10; j++)
                {
                    // Name without code: for example, Detail_FreeItem3="Red" is looked up by item
                    // name in EnumFreeitem3, and the matching item's code is added as
                    // Detail_FreeItem3Code.
                    if (detaillDicList[i].ContainsKey("Detail_FreeItem" + j.ToString()) && (!detaillDicList[i].ContainsKey("Detail_FreeItem" + j.ToString() + "Code")))
                    {
                        //处理自由项名称
                        Ufida.T.EAP.Domains.EnumItem freeitemname = enumService.getEnumItembyEnumNameItemName("EnumFreeitem" + j.ToString(), detaillDicList[i]["Detail_FreeItem" + j.ToString()].ToString());
                        if (freeitemname != null)
                        {
                            Listdetails[i].Add("Detail_FreeItem" + j.ToString() + "Code", freeitemname.Code);
                        }
                    }
                    // Code without name: looked up in EnumFreeitem{j}Code. When the previous block
                    // has just added the Code key, this test fails, so a single item is never
                    // looked up twice.
                    if (detaillDicList[i].ContainsKey("Detail_FreeItem" + j.ToString() + "Code") && (!detaillDicList[i].ContainsKey("Detail_FreeItem" + j.ToString())))
                    {

                        //处理自由项名称
                        Ufida.T.EAP.Domains.EnumItem freeitemcode = enumService.getEnumItembyEnumNameItemName("EnumFreeitem" + j.ToString() + "Code", detaillDicList[i]["Detail_FreeItem" + j.ToString() + "Code"].ToString());
                        if (freeitemcode != null)
                        {
                            Listdetails[i].Add("Detail_FreeItem" + j.ToString(), freeitemcode.Name);
                        }
                    }
                }
            }
            Session["DetailData"] = Listdetails;
        }
    }

    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
    public Object GetDTO()
    {
        // Returns the header DTO stored by the last Page_Load in this session, or null if no load
        // has stored one.
        return Session["BarcodePrint"];
    }

    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
    public Object GetDataTable()
    {
        // Returns the DataTable stored by the last Page_Load, the same table that VoucherDTO holds
        // under BarcodePlandtables.
        return Session["BarcodeDataTable"];
    }


    [AjaxPro.AjaxMethod]
    public string getClientTip_Voucher_PrintInstallCellJS()
    {
        // Returns the install tip resource that matches the cell control chosen in Page_Load.
        // Appending "" turns a missing resource into an empty string.
        if (ServerConstants.isaddnop)
        {
            return this.GetGlobalResourceObject("Voucher", "ClientTip_Voucher_PrintInstallCellUnicode") + "";
        }
        else
        {
            return this.GetGlobalResourceObject("Voucher", "ClientTip_Voucher_PrintInstallCell") + "";
        }
    }

    /// <summary>
    /// Finds an inventory in Session["InventoryDtoList"] and returns one field as display text.
    /// _type "Id" or "Code" matches on that field, and "barCode" matches the first barcode of each
    /// inventory. The first match wins. It returns "" when nothing matches or _type is another
    /// value.
    /// </summary>
    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
    public string GetFieldValuebyInv(string invtypeValue, string field, string _type)
    {
        IList<DTO> listinv = (IList<DTO>)Session["InventoryDtoList"];
        string resultstr = "";
        if (_type == "Id" || _type == "Code")
        {
            for (int i = 0; i < listinv.Count; i++)
            {
                // The field value is compared as a string, so an Id matches only when its ToString
                // equals invtypeValue exactly.
                if (listinv[i].GetFieldValue(_type).ToString() == invtypeValue)
                {
                    // GetValueForDTO resolves dotted paths such as "Unit.Name". Booleans are then
                    // shown as 是 or 否 before the free item handling below.
                    object value = GetValueForDTO(listinv[i], field);
                    if (value != null && value.GetType() == typeof(bool))
                    {
                        if ((bool)value)
                        {
                            value = "是";
                        }
                        else
                        {
                            value = "否";
                        }
                    }
                    resultstr = value == null ? "" : value.ToString();
                    // For Userfreeitem fields, the raw "0" is mapped to not enabled and anything
                    // else to enabled. The check compares the string value with "0".
                    if (field.IndexOf("Userfreeitem") == -1)
                    {
                        break;
                    }
                    else if ("0".Equals(value))
                    {
                        resultstr = "未启用";
                        break;
                    }
                    else
                    {
                        resultstr = "启用";
                        break;
                    }
                }
            }
        }
        else if (_type == "barCode")
        {
            // GetCurrBarcode and GetCurrQRBarcode insert the computed code at index 0 of
            // InvBarCodeDTOs, so this compares the scanned or printed code with the code built for
            // that row.
            for (int i = 0; i < listinv.Count; i++)
            {
                if (((List<InvBarCodeDTO>)listinv[i].GetFieldValue("InvBarCodeDTOs")).Count > 0 && ((List<InvBarCodeDTO>)listinv[i].GetFieldValue("InvBarCodeDTOs"))[0].BarCode == invtypeValue)
                {
                    object value = GetValueForDTO(listinv[i], field);
                    // The unit comes from the barcode entry itself, which GetCurrBarcode fills
                    // from the inventory's stored barcode record with the same code, rather than
                    // from the inventory's main unit.
                    if (field == "Unit.Name")
                    {
                        value = ((List<InvBarCodeDTO>)listinv[i].GetFieldValue("InvBarCodeDTOs"))[0].GetFieldValue(field);
                    }
                    if (value != null && value.GetType() == typeof(bool))
                    {
                        if ((bool)value)
                        {
                            value = "是";
                        }
                        else
                        {
                            value = "否";
                        }
                    }
                    resultstr = value == null ? "" : value.ToString();
                    if (field.IndexOf("Userfreeitem") == -1)
                    {
                        break;
                    }
                    else if ("0".Equals(value))
                    {
                        resultstr = "未启用";
                        break;
                    }
                    else
                    {
                        resultstr = "启用";
                        break;
                    }
                }
            }
        }

        return resultstr;
    }

    /// <summary>
    /// Resolves a path of up to three dot-separated segments. One segment: a DTO value gives its
    /// Name, and anything else is returned as is. Two segments: the second is read from the first
    /// when it is a DTO (a nested DTO again gives its Name), or name, code or id is read when it is
    /// an EnumItem. Three segments read the third from two nested DTOs. A null or empty path, or
    /// any path that does not resolve, returns "".
    /// </summary>
    private object GetValueForDTO(DTO dto, string fieldname)
    {
        if (fieldname == null || fieldname == "")
        {
            return "";
        }
        string[] arr = fieldname.Split('.');
        if (arr.Length == 1)
        {
            DTO d = dto.GetFieldValue(fieldname) as DTO;
            if (d != null)
            {
                return d.Name;
            }
            else
            {
                return dto.GetFieldValue(fieldname);
            }
        }
        if (arr.Length == 2)
        {
            DTO d1 = dto.GetFieldValue(arr[0]) as DTO;
            if (d1 != null)
            {
                DTO d2 = d1.GetFieldValue(arr[1]) as DTO;
                if (d2 != null)
                {
                    return d2.Name;
                }
                else
                {
                    return d1.GetFieldValue(arr[1]);
                }
            }
            else
            {
                // When the first segment is not a DTO, it is tried as an enum value. The second
                // segment is compared case-insensitively, so "Status.NAME" still returns
                // item.Name.
                EnumItem item = dto.GetFieldValue(arr[0]) as EnumItem;
                if (item != null)
                {
                    if (arr[1].ToLower() == "name")
                    {
                        return item.Name;
                    }
                    else if (arr[1].ToLower() == "code")
                    {
                        return item.Code;
                    }
                    else if (arr[1].ToLower() == "id")
                    {
                        return item.Id;
                    }
                }
            }
        }
        else if (arr.Length == 3)
        {
            DTO d1 = dto.GetFieldValue(arr[0]) as DTO;
            if (d1 != null)
            {
                DTO d2 = d1.GetFieldValue(arr[1]) as DTO;
                if (d2 != null)
                {
                    return d2.GetFieldValue(arr[2]);
                }
            }
        }
        // Reached for paths of four or more segments and for any two- or three-segment path whose
        // parts are not DTOs or enums.
        return "";
    }

    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
    public string GetsysInfo(string fieldname)
    {
        // Only three field names are recognised. Any other name returns "".
        string sysInfo = "";
        if (fieldname == "SystemInfo.Printer")
        {
            UserInfo userinfo = ((UserInfo)Session["UserInfo"]);
            sysInfo = userinfo.PersonName;
        }
        if (fieldname == "SystemInfo.DateTime")
        {
            UserInfo userinfo = ((UserInfo)Session["UserInfo"]);
            // The login date is formatted with the current culture's short date pattern, and every
            // slash becomes a hyphen.
            sysInfo = userinfo.LoginDate.ToShortDateString().Replace('/', '-');
        }
        if (fieldname == "SystemInfo.Company")
        {
            // The company name is the first element of the account attachment info.
            string[] arr = new AccountHandler().GetAttachInfo();
            sysInfo = arr[0];
        }
        return sysInfo;
    }
    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
    public string GetFreeItemName(string enumName, string itemcode)
    {
        // Looks up an enum item by enum name and code and returns its display name.
        EnumItem fe = enumService.getEnumValue(enumName, itemcode);
        return fe.Name;

    }

    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
    public void Setprintsession(string BarcodeTypestr, string PrintNumstr, string templateidstr)
    {
        // Stores the client's barcode type, copy count and template id as raw strings for later
        // print requests in the same session.
        Session["BarcodeType"] = BarcodeTypestr;
        Session["PrintNum"] = PrintNumstr;
        Session["templateid"] = templateidstr;
    }

    /// <summary>
    /// 根据表体行数据生成条形码及注释
    /// </summary>
    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
    public string GetCurrBarcode(List<List<string>> invlist, string type, bool IsPrint)
    {
        // invlist[0] holds the grid's column field names and rows 1 onward hold cell values. For
        // each row this resolves the solution fields, computes the code and notes, and, when
        // IsPrint is true, attaches the code to the row's inventory. The string returned describes
        // only the last row processed. An empty invlist returns "" or "~", depending on type.
        string result = "";
        string currbarcodeStr = "";
        string notes = "";
        string colIndexStr = "";
        if (invlist.Count > 0)
        {
            INVDtoLists.Clear();
            for (int row = 1; row < invlist.Count; row++)
            {
                List<Dictionary<string, string>> detailList = new List<Dictionary<string, string>>();
                Dictionary<string, string> detailValues = new Dictionary<string, string>();
                Dictionary<string, string> headValues = new Dictionary<string, string>();
                List<string> matchedCodes = new List<string>();
                currbarcodeStr = "";
                notes = "";
                int invIdIndex = -1;
                int invCodeIndex = -1;
                int barCodeIndex = -1;
                int detailCodeIndex = -1;
                int detailMarkIndex = -1;
                for (int col = 0; col < invlist[0].Count; col++)
                {
                    // Builds a lookup string of "name￥index@" entries, e.g. header [ColInvId,
                    // Inventory_Code] gives "ColInvId￥0@Inventory_Code￥1@". It is rebuilt for each
                    // row without being cleared, so IndexOf always finds the first copy, which
                    // carries the same index.
                    colIndexStr = colIndexStr + invlist[0][col] + "￥" + col + "@";
                    if (invlist[0][col] == "ColInvId")
                    {
                        invIdIndex = col;
                    }
                    if (invlist[0][col] == "Inventory_Code")
                    {
                        invCodeIndex = col;
                    }
                    if (invlist[0][col] == "InventoryBarCode")
                    {
                        barCodeIndex = col;
                    }
                    if (invlist[0][col] == "Detail_Code")
                    {
                        detailCodeIndex = col;
                    }
                    if (invlist[0][col] == "Detail_Mark")
                    {
                        detailMarkIndex = col;
                    }
                }
                IList<InvBarCodeInfo> barcodeinfos;
                // With a ColInvId column, the solution fields come from that row's inventory.
                // Otherwise the solution id held in the session is used.
                if (invIdIndex != -1)
                {
                    barcodeinfos = barcodesolutions.GetBarCodeInfos(invlist[row][invIdIndex]);
                }
                else
                {
                    barcodeinfos = barcodesolutions.GetBarCodeInfos(Session["barcodesolutions"].ToString());
                }
                // A solution with no fields is replaced by one entry named InventoryBarCode with a
                // null SolutionID. The row then uses its raw inventory barcode cell, in the branch
                // below.
                if (barcodeinfos.Count == 0)
                {
                    InvBarCodeInfo emptyinfo = new InvBarCodeInfo();
                    emptyinfo.Name = "InventoryBarCode";
                    emptyinfo.SolutionID = null;
                    barcodeinfos.Add(emptyinfo);
                }
                if (barcodeinfos != null && barcodeinfos.Count > 0)
                {
                    currbarcodeStr = "";
                    notes = "";
                    for (int j = 0; j < barcodeinfos.Count; j++)
                    {
                        // Finds a field's column index from the lookup string. For Name
                        // "Inventory_Code" in "ColInvId￥0@Inventory_Code￥1@", start and end
                        // bracket "1", so cellValue is invlist[row][1].
                        int start = colIndexStr.IndexOf("￥", colIndexStr.IndexOf(barcodeinfos[j].Name.ToString()));
                        int end = colIndexStr.IndexOf("@", colIndexStr.IndexOf(barcodeinfos[j].Name.ToString()));
                        string colIndex = colIndexStr.Substring(start + 1, end - start - 1);
                        string cellValue = invlist[row][int.Parse(colIndex)];
                        // Fields whose names contain "Head_" go to the head values and all others
                        // go to the detail values. Both are passed to BarCodeMatch.
                        if (barcodeinfos[j].Name.IndexOf("Head_") > -1)
                        {
                            headValues.Add(barcodeinfos[j].Name, cellValue);
                        }
                        else
                        {
                            detailValues.Add(barcodeinfos[j].Name, cellValue);
                        }
                    }
                    // For solutions of type 对照, the unit code and inventory barcode cells are
                    // always included. CreateVoucherDetaile adds those two columns for this type.
                    if (barcodeinfos[0].BarCodeType != null && barcodeinfos[0].BarCodeType.Name == "对照")
                    {
                        if (!detailValues.ContainsKey("Detail_UnitCode"))
                        {
                            int unitStart = colIndexStr.IndexOf("￥", colIndexStr.IndexOf("Detail_UnitCode"));
                            int unitEnd = colIndexStr.IndexOf("@", colIndexStr.IndexOf("Detail_UnitCode"));
                            string unitIndex = colIndexStr.Substring(unitStart + 1, unitEnd - unitStart - 1);
                            detailValues.Add("Detail_UnitCode", invlist[row][int.Parse(unitIndex)]);
                        }
                        if (!detailValues.ContainsKey("InventoryBarCode"))
                        {
                            int codeStart = colIndexStr.IndexOf("￥", colIndexStr.IndexOf("InventoryBarCode"));
                            int codeEnd = colIndexStr.IndexOf("@", colIndexStr.IndexOf("InventoryBarCode"));
                            string codeIndex = colIndexStr.Substring(codeStart + 1, codeEnd - codeStart - 1);
                            detailValues.Add("InventoryBarCode", invlist[row][int.Parse(codeIndex)]);
                        }
                    }
                    detailList.Add(detailValues);
                    // A null SolutionID, which includes the substitute entry, makes the code the
                    // raw InventoryBarCode cell. The note then reads "<code>: 表示存货条形码。".
                    if (barcodeinfos[0].SolutionID == null)
                    {
                        currbarcodeStr = detailValues["InventoryBarCode"].ToString();
                        notes = detailValues["InventoryBarCode"].ToString() + ": 表示存货条形码。";
                    }
                    else
                    {
                        // If matching or parsing throws, currbarcodeStr and notes keep the values
                        // set so far for this row (empty, or the matched code without notes).
                        try
                        {
                            if (Session["menuCode"] != null)
                            {
                                // Only the first code returned by the match is used.
                                matchedCodes = barcodesolutions.BarCodeMatch(detailList, headValues, Session["menuCode"].ToString());
                            }
                            else
                            {
                                matchedCodes = barcodesolutions.BarCodeMatch(detailList, headValues, "");
                            }
                            currbarcodeStr = matchedCodes[0];
                            // Notes are built only when the caller asks for type barcodeNotes.
                            // Each parsed segment becomes "value: 表示key。$", so {存货编码: A01} gives
                            // "A01: 表示存货编码。$", with $ separating entries.
                            if (type == "barcodeNotes" && barcodeinfos[0].SolutionID != null)
                            {
                                Dictionary<string, string> parsed = barcodesolutions.ParseBarCodeForPrint(currbarcodeStr, Session["menuCode"] == null ? null : Session["menuCode"].ToString(), barcodeinfos[0].SolutionID);
                                if (parsed.Count > 0)
                                {
                                    foreach (KeyValuePair<string, string> pair in parsed)
                                    {
                                        notes = notes + pair.Value + ": 表示" + pair.Key + "。$";
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                if (IsPrint)
                {
                    // invdto is a field, so it is cleared first, and a row whose lookup below
                    // finds no inventory is skipped.
                    invdto = null;
                    // The inventory is found by ColInvId first, then by Inventory_Code through a
                    // code filter, and last through the row's barcode. Single quotes in the value
                    // are doubled so it stays inside the quoted literal.
                    if (invIdIndex != -1 && !string.IsNullOrEmpty(invlist[row][invIdIndex]))
                    {
                        invdto = inventoryService.FindById(invlist[row][invIdIndex]);
                    }
                    else if (invCodeIndex != -1 && !string.IsNullOrEmpty(invlist[row][invCodeIndex]))
                    {
                        IList invs = inventoryService.FindList(" code='" + invlist[row][invCodeIndex].Replace("'", "''") + "' ");
                        if (invs.Count > 0)
                        {
                            invdto = invs[0] as InventoryDTO;
                        }
                    }
                    else
                    {
                        // Finds the barcode record with this code, then loads the inventory it
                        // belongs to through IdinventoryDTO.
                        IList barcodes = ((Ufida.T.BAP.Base.IEntityFindService<InvBarCodeDTO>)invbarcode).FindList("idinventoryDTO", " barcode ='" + (invlist[row][barCodeIndex] ?? "").Replace("'", "''") + "'");
                        if (barcodes.Count > 0)
                        {
                            InvBarCodeDTO barcodedto = barcodes[0] as InvBarCodeDTO;
                            invdto = inventoryService.FindById(barcodedto.IdinventoryDTO.ToString());
                        }
                    }
                    if (invdto == null)
                    {
                        continue;
                    }
                    // Copies free item values from the session detail row with the same
                    // Detail_Code into the inventory. For example, key Detail_FreeItem2 sets
                    // userfreeitem2, and Detail_FreeItem2Code sets userfreeitem2Code.
                    if (detailCodeIndex != -1)
                    {
                        IList<Dictionary<string, string>> sessionDetails = (IList<Dictionary<string, string>>)Session["DetailData"];
                        if (sessionDetails != null && sessionDetails.Count > 0)
                        {
                            string detailCode = invlist[row][detailCodeIndex];
                            if (!string.IsNullOrEmpty(detailCode))
                            {
                                for (int k = 0; k < sessionDetails.Count; k++)
                                {
                                    if (detailCode == sessionDetails[k]["Detail_Code"])
                                    {
                                        foreach (KeyValuePair<string, string> pair in sessionDetails[k])
                                        {
                                            if (pair.Key.IndexOf("Detail_FreeItem") > -1)
                                            {
                                                invdto.SetFieldValue("userfreeitem" + pair.Key.Replace("Detail_FreeItem", ""), pair.Value.ToString());
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // Free item columns in the grid are applied after the session values, so the
                    // grid wins. "Detail_FreeItem" is 15 characters, so the search for "Code" from
                    // index 15 looks only past that prefix, and Substring(0, 1) keeps a single
                    // digit, e.g. Detail_FreeItem4Code gives item 4 and a lookup of its name by
                    // code.
                    for (int col = 0; col < invlist[0].Count; col++)
                    {
                        if (invlist[0][col].ToString().IndexOf("Detail_FreeItem") > -1)
                        {
                            string freeItemNo = invlist[0][col].ToString().Replace("Detail_FreeItem", "").Substring(0, 1);
                            if (invlist[0][col].IndexOf("Code", 15) > -1)
                            {
                                EnumItem freeitem = enumService.getEnumValue("EnumFreeitem" + freeItemNo, invlist[row][col].ToString());
                                if (freeitem != null)
                                {
                                    invdto.SetFieldValue("userfreeitem" + freeItemNo, freeitem.Name.ToString());
                                }
                            }
                            else
                            {
                                invdto.SetFieldValue("userfreeitem" + freeItemNo, invlist[row][col].ToString());
                            }
                        }
                    }
                    // The computed code goes in front of the inventory's barcode list. When a
                    // stored barcode has the same code, its unit is copied across, which
                    // GetFieldValuebyInv relies on for Unit.Name.
                    InvBarCodeDTO newbarcode = new InvBarCodeDTO();
                    newbarcode.BarCode = currbarcodeStr;
                    InvBarCodeDTO existing = invdto.InvBarCodeDTOs.FirstOrDefault(o => o.BarCode == currbarcodeStr);
                    if (existing != null)
                    {
                        newbarcode.Unit = existing.Unit;
                    }
                    invdto.InvBarCodeDTOs.Insert(0, newbarcode);
                    if (detailMarkIndex != -1)
                    {
                        // The mark column's header text, Detail_Mark, becomes the name of a
                        // dynamic field holding the row's mark.
                        invdto.SetDynamicFieldValue(invlist[0][detailMarkIndex], invlist[row][detailMarkIndex]);
                    }
                    INVDtoLists.Add(invdto);
                }
            }
            // The list is stored, then handed to the LoadLabelPrintData web event for the current
            // menu code. With no menu code the key ends in "/", because a null string concatenates
            // as empty. The list is stored again afterwards so any changes the handlers make to it
            // are kept.
            if (IsPrint)
            {
                Session["InventoryDtoList"] = "";
                Session["InventoryDtoList"] = INVDtoLists;
                try
                {
                    AppEventArgs args = new AppEventArgs(INVDtoLists);
                    AppManager.Web["Ufida.T.EAP.Print.LoadLabelPrintData/" + (Session["menuCode"] == null ? null : Session["menuCode"].ToString())].Invoke(this, args);
                    Session["InventoryDtoList"] = "";
                    Session["InventoryDtoList"] = INVDtoLists;
                }
                catch (Exception)
                {
                }
            }
        }
        // "Currbarcode" returns the code alone. Any other type returns "code~notes", e.g.
        // "6901~6901: 表示存货条形码。".
        if (type == "Currbarcode")
        {
            result = currbarcodeStr;
        }
        else
        {
            result = currbarcodeStr + "~" + notes;
        }
        return result;
    }

    /// <summary>
    /// 二维码打印时记录存货及二维码内容
    /// </summary>
    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
    public string GetCurrQRBarcode(List<List<string>> invlist)
    {
        // The columns are fixed: [0] is the inventory id and [1] is the QR content. Row 0 is
        // skipped as the header. Each inventory gets the QR text as its first barcode entry, and
        // the result is always "".
        string result = "";
        if (invlist.Count > 0)
        {
            INVDtoLists.Clear();
            for (int row = 1; row < invlist.Count; row++)
            {
                string invid = invlist[row][0];
                string qrcode = invlist[row][1];
                invdto = inventoryService.FindById(invid);
                InvBarCodeDTO barcodedto = new InvBarCodeDTO();
                barcodedto.BarCode = qrcode;
                invdto.InvBarCodeDTOs.Insert(0, barcodedto);
                INVDtoLists.Add(invdto);
            }
            Session["InventoryDtoList"] = "";
            Session["InventoryDtoList"] = INVDtoLists;
        }
        return result;
    }

    /// <summary>
    /// 创建表头
    /// </summary>
    private void CreateVoucherHead(bool _readonly)
    {
        //打印模板选择
        info = new LabelControlInfo();
        // Adds the four header controls in a fixed order (printtemp, printnum, barcodepland,
        // barcodetype), all on tab TabHead1. Their field names are the keys Page_Load and the
        // detail builders set on VoucherDTO, and Page_Load's QR branch hides indices 1 to 3 on the
        // basis of this order.
        info.ControlType = "RefComboBox";
        info.Visible = true;
        info.FieldName = "printtemp";
        info.FieldType = "DTO";
        info.Title = "打印模板:";
        info.ControlID = "printtemp";
        info.TabPageName = "TabHead1";
        info.Name = "printtemp";
        info.EnumName = "printtemp"; ;
        // The load hook LoadFilterData and the click handler printtempChange are client script
        // names, attached as field values.
        info.SetFieldValue("AutoLoadData", true);
        info.SetFieldValue("BeforeDataLoad", "LoadFilterData");
        info.SetFieldValue("OnComboClick", "printtempChange");
        v.LabelControls.Add(info);

        //打印份数
        info = new LabelControlInfo();
        info.Visible = true;
        info.FieldName = "printnum";
        info.FieldType = "Int";
        info.Precision = 0;
        info.ControlType = "NumTextBox";
        info.Title = "打印份数:";
        info.ControlID = "printnum";
        info.TabPageName = "TabHead1";
        info.Name = "printnum";
        info.SetFieldValue("AutoLoadData", true);
        info.SetFieldValue("BeforeDataLoad", "LoadFilterData");
        info.SetFieldValue("OnComboClick", "printnumChange");
        // Four characters limit the typed copy count to at most 9999.
        info.SetFieldValue("maxLength", 4);
        v.LabelControls.Add(info);

        info = new LabelControlInfo();
        info.ControlType = "TextBox";
        info.Visible = true;
        // Read-only solution name, filled from VoucherDTO["barcodepland"] by the detail builders.
        info.AddReadOnly = true;
        info.FieldName = "barcodepland";
        info.FieldType = "String";
        info.Title = "条码方案：";
        info.ControlID = "barcodepland";
        info.TabPageName = "TabHead1";
        info.Name = "barcodepland";
        info.SetFieldValue("AutoLoadData", true);
        info.SetFieldValue("BeforeDataLoad", "LoadFilterData");
        v.LabelControls.Add(info);

        //条形码模板码制
        info = new LabelControlInfo();
        info.ControlType = "RefComboBox";
        info.Visible = true;
        info.FieldName = "barcodetype";
        info.FieldType = "Enum";
        info.Title = "码制:";
        info.ControlID = "barcodetype";
        info.TabPageName = "TabHead1";
        info.Name = "barcodetype";
        info.EnumName = "barcodetype";
        info.SetFieldValue("AutoLoadData", true);
        info.SetFieldValue("BeforeDataLoad", "LoadFilterData");
        info.SetFieldValue("OnComboClick", "BarcodeChange");
        v.LabelControls.Add(info);

        // The tab is added after the controls that name it in TabPageName.
        TabInfo headtabinfo = new TabInfo();
        headtabinfo.Name = "TabHead1";
        v.Tabs.Add(headtabinfo);
    }

    /// <summary>
    /// 创建表体
    /// </summary>
    private void CreateVoucherDetaile(IList<Dictionary<string, string>> _detailDic)
    {
        // Builds the grid from detail dictionaries. It first adds five hidden columns (ColInvId,
        // Currbarcode, barcodeNotes, Detail_Code, Detail_Mark), then one row per dictionary that
        // has an Inventory_ID and either barcode solution fields or a non-empty InventoryBarCode.
        // The grid gets the visible per-row print columns only through CreateFixCol, when more
        // than one row is built. With a single row, the header controls carry those settings
        // instead.
        Dictionary<string, string> detaildic = null;
        DataRow dr = null;
        int num = 0;
        bool bl = true;
        // Ends up holding the coding type of the last row that has solution fields. It seeds the
        // header default in barcodelist.
        Ufida.T.EAP.Domains.EnumItem item = new EnumItem();
        if (_detailDic != null && _detailDic.Count > 0)
        {
            //存货ID
            InvBarCodeInfo coldto = new InvBarCodeInfo();
            coldto.Name = "ColInvId";
            coldto.VFieldName = "ColInvId";
            coldto.Title = "存货ID";
            // Passing false, false makes the field name equal to Name and the column read-only,
            // since it is neither a print column nor built in solution mode.
            TableColumnInfo colid = GenerateTableCol(coldto, false, false);
            AddTableCol("ColInvId");
            colid.Visible = false;
            tableinfo.Columns.Add(colid);
            //条形码
            InvBarCodeInfo cba = new InvBarCodeInfo();
            cba.Name = "Currbarcode";
            cba.VFieldName = "Currbarcode";
            cba.Title = "条形码";
            TableColumnInfo colbarcode = GenerateTableCol(cba, false, false);
            AddTableCol("Currbarcode");
            colbarcode.Visible = false;
            tableinfo.Columns.Add(colbarcode);
            //打印条形码的描述
            string str = "";
            InvBarCodeInfo barcode = new InvBarCodeInfo();
            barcode.Name = "barcodeNotes";
            barcode.VFieldName = "barcodeNotes";
            barcode.Title = "条形码注释";
            TableColumnInfo coldis = GenerateTableCol(barcode, false, false);
            AddTableCol("barcodeNotes");
            coldis.Visible = false;
            tableinfo.Columns.Add(coldis);

            string detStr = "";
            InvBarCodeInfo comm = new InvBarCodeInfo();
            comm.Name = "Detail_Code";
            comm.VFieldName = "Detail_Code";
            comm.Title = "Detail_Code";
            TableColumnInfo Detail_Code = GenerateTableCol(comm, false, false);
            AddTableCol("Detail_Code");
            Detail_Code.Visible = false;
            tableinfo.Columns.Add(Detail_Code);

            InvBarCodeInfo comm1 = new InvBarCodeInfo();
            comm1.Name = "Detail_Mark";
            comm1.VFieldName = "Detail_Mark";
            comm1.Title = "Detail_Mark";
            comm1.FieldType = "String";
            comm1.ControlType = "TextBox";
            TableColumnInfo Detail_Mark = GenerateTableCol(comm1, false, false);
            AddTableCol("Detail_Mark");
            Detail_Mark.Visible = false;
            tableinfo.Columns.Add(Detail_Mark);

            // num counts the rows built. recordExist and num are always set together in the
            // branches below.
            bool recordExist = false;
            for (int i = 0; i < _detailDic.Count; i++)
            {
                // An exception anywhere inside one row abandons the rest of that row only. A row
                // already added to the table stays, and the loop goes on.
                try
                { 
                    detaildic = _detailDic[i];
                    if (detaildic != null && detaildic.ContainsKey("Inventory_ID"))
                    {
                        string invid = detaildic["Inventory_ID"];
                        // Each inventory is loaded and appended to INVDtoLists before its row is
                        // built. The list is stored in Session after the loop.
                        invdto = inventoryService.FindById(invid);
                        INVDtoLists.Add(invdto);
                        IList<InvBarCodeInfo> barcodeinfos = barcodesolutions.GetBarCodeInfos(invid);
                        // The six print columns are added to the DataTable once, on the first
                        // dictionary that has an Inventory_ID. CreateFixCol adds the matching grid
                        // columns later, only when num is greater than 1.
                        if (bl)
                        {
                            DetaileDatatable.Columns.Add("pnumCol", typeof(string));
                            DetaileDatatable.Columns.Add("plandCol", typeof(string));
                            DetaileDatatable.Columns.Add("btypeCol", typeof(string));
                            DetaileDatatable.Columns.Add("ptempCol", typeof(string));
                            DetaileDatatable.Columns.Add("hidbtypeCol", typeof(string));
                            DetaileDatatable.Columns.Add("hidptempCol", typeof(string));
                            bl = false;
                        }
                        bool isQuantity = false;
                        dr = DetaileDatatable.NewRow();
                        if (detaildic.ContainsKey("Detail_Code"))
                        {
                            dr["Detail_Code"] = detaildic["Detail_Code"];
                        }
                        if (detaildic.ContainsKey("Detail_Mark"))
                        {
                            dr["Detail_Mark"] = detaildic["Detail_Mark"];
                        }
                        // When the inventory has solution fields, the row starts with one copy,
                        // the solution name and the coding type, which falls back to Code128条码.
                        // The header solution name shows the last non-empty one.
                        if (barcodeinfos != null && barcodeinfos.Count > 0)
                        {
                            item = barcodeinfos[0].CodingType;
                            recordExist = true;//是否有记录
                            num++;
                            str = "";
                            detStr = "";
                            dr["ColInvId"] = invid;
                            dr["Currbarcode"] = str;
                            dr["barcodeNotes"] = detStr;
                            dr["pnumCol"] = 1;
                            dr["plandCol"] = barcodeinfos[0].SolutionName;
                            if (barcodeinfos[0].CodingType != null)
                            {
                                dr["btypeCol"] = barcodeinfos[0].CodingType.Name;
                            }
                            else
                            {
                                dr["btypeCol"] = "Code128条码";
                            }
                            dr["ptempCol"] = defaultprinttemplate;
                            if (!string.IsNullOrEmpty(barcodeinfos[0].SolutionName))
                            {
                                VoucherDTO.SetFieldValue("barcodepland", barcodeinfos[0].SolutionName);
                            }
                            // A column is created only for a title not seen before, but every
                            // field's value is written into this row by AddTableRow, using the
                            // field Name as the column.
                            for (int j = 0; j < barcodeinfos.Count; j++)
                            {
                                // When the solution itself includes a 数量 field, the quantity is
                                // part of the code, and the copy count below stays 1.
                                if (barcodeinfos[j].Title == "数量")
                                {
                                    isQuantity = true;
                                }
                                if (detailcoltitlestr.IndexOf("|" + barcodeinfos[j].Title + "|") == -1)
                                {
                                    detailcoltitlestr = detailcoltitlestr + "|" + barcodeinfos[j].Title + "|";
                                    TableColumnInfo col = GenerateTableCol(barcodeinfos[j], false, false);
                                    AddTableCol(barcodeinfos[j].Name.ToString());
                                    tableinfo.Columns.Add(col);
                                }
                                AddTableRow(dr, barcodeinfos[j], detaildic);
                                //根据查询出来的条码方案的属性barcodeinfos[j].Name的名称去detaildic中去看，如果有值，则将这个值赋值给tableinfo.Columns[(colname)]
                                //(注：tableinfo.Columns[(colname)]的colname就是barcodeinfos[j].Name对应的字符串)
                            }
                            // Solutions of type 对照 also get a unit code reference column and a
                            // hidden inventory barcode column, each added once, and take both
                            // values from the dictionary when present. GetCurrBarcode reads these
                            // two columns for this type.
                            if (barcodeinfos[0].BarCodeType != null && barcodeinfos[0].BarCodeType.Name == "对照")
                            {
                                if (detailcoltitlestr.IndexOf("计量单位编码") == -1)
                                {
                                    detailcoltitlestr = detailcoltitlestr + "|计量单位编码|";
                                    CrintColUnit();
                                    AddTableCol("Detail_UnitCode");
                                }
                                if (detaildic != null && detaildic.ContainsKey("Detail_UnitCode"))
                                {
                                    dr["Detail_UnitCode"] = detaildic["Detail_UnitCode"].ToString();
                                }
                                if (detailcoltitlestr.IndexOf("存货条形码") == -1)
                                {
                                    detailcoltitlestr = detailcoltitlestr + "|存货条形码|";
                                    creatcolInventoryBarCode();
                                    AddTableCol("InventoryBarCode");
                                }
                                if (detaildic != null && detaildic.ContainsKey("InventoryBarCode"))
                                {
                                    dr["InventoryBarCode"] = detaildic["InventoryBarCode"].ToString();
                                }
                            }
                            if (barcodeinfos[0].SolutionCode != null)
                            {
                                dr["markPosition"] = barcodeinfos[0].SolutionCode;
                            }
                            // The row is added before the copy count is set. Later writes to dr
                            // still change this row, because the table holds the same DataRow.
                            DetaileDatatable.Rows.Add(dr);
                            // The copy count comes from Detail_Quantity rounded up, and pnumCol
                            // stores its absolute value. For example, "2.3" gives 3, "-1.5" gives
                            // 1, and text that does not parse keeps 1.
                            if (detaildic.ContainsKey("Detail_Quantity") &&!isQuantity) 
                            {
                                int quantity = 1;
                                try
                                {
                                    quantity = (int)Math.Ceiling(decimal.Parse(detaildic["Detail_Quantity"]));
                                }
                                catch (Exception)
                                {
                                }
                                dr["pnumCol"] = Math.Abs(quantity);
                                VoucherDTO.SetFieldValue("printnum", quantity);
                            }
                            else
                            {
                                dr["pnumCol"] = 1;
                                VoucherDTO.SetFieldValue("printnum", 1);
                            }
                        }
                        else
                        {
                            // Without solution fields, a row is kept only if it has a non-empty
                            // InventoryBarCode. That column is created visible and read-only the
                            // first time it is needed.
                            if (detaildic != null && detaildic.ContainsKey("InventoryBarCode") && detaildic["InventoryBarCode"] != "")
                            {
                                recordExist = true;//是否有记录
                                num++;
                                if (detailcoltitlestr.IndexOf("存货条形码") == -1)
                                {
                                    detailcoltitlestr = detailcoltitlestr + "|存货条形码|";
                                    InvBarCodeInfo info1 = new InvBarCodeInfo();
                                    info1.Name = "InventoryBarCode";
                                    info1.VFieldName = "InventoryBarCode";
                                    info1.Title = "存货条形码";
                                    info1.FieldType = "String";
                                    TableColumnInfo col1 = GenerateTableCol(info1, true, false);
                                    AddTableCol("InventoryBarCode");
                                    tableinfo.Columns.Add(col1);
                                }
                                dr["InventoryBarCode"] = detaildic["InventoryBarCode"];
                                if (dr.Table.Columns.Contains("btypeCol"))
                                {
                                    dr["btypeCol"] = "Code128条码";
                                    dr["ptempCol"] = defaultprinttemplate;
                                    dr["pnumCol"] = 1;
                                }
                                else
                                {
                                    VoucherDTO.SetFieldValue("printnum", "1");
                                }
                                DetaileDatatable.Rows.Add(dr);
                                if (detaildic.ContainsKey("Detail_Quantity") &&!isQuantity)
                                {
                                    int quantity = 1;
                                    try
                                    {
                                        quantity = (int)Math.Ceiling(decimal.Parse(detaildic["Detail_Quantity"]));
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    dr["pnumCol"] = Math.Abs(quantity);
                                    VoucherDTO.SetFieldValue("printnum", quantity);
                                }
                                else
                                {
                                    dr["pnumCol"] = 1;
                                    VoucherDTO.SetFieldValue("printnum", 1);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    //未获取当前单据体行数据
                }

            }
            Session["InventoryDtoList"] = INVDtoLists;
            // With several rows, every row gets its own print columns from CreateFixCol, and the
            // header solution name and copy count are reset. With one row, the header selectors
            // stay editable and set the print options for the whole page.
            if (num > 1 && recordExist != false)
            {
                CreateFixCol(false);
                VoucherDTO.SetFieldValue("barcodepland", "");
                VoucherDTO.SetFieldValue("barcodetype", barcodelist(item));
                VoucherDTO.SetFieldValue("printnum", "1");
            }
            else
            {
                LabelControlInfo lc = v.FindLabelControl("barcodetype");
                if (lc != null)
                {
                    VoucherDTO.SetFieldValue("barcodetype", barcodelist(item));
                }
                LabelControlInfo pt = v.FindLabelControl("printtemp");
                if (pt != null)
                {
                    pt.AddReadOnly = false;
                }
                LabelControlInfo pn = v.FindLabelControl("printnum");
                if (pn != null)
                {
                    pn.AddReadOnly = false;
                }
            }
            // The table joins the voucher only when detail dictionaries were supplied. Otherwise
            // the page loads with no grid.
            v.Tables.Add(tableinfo);
        }
    }

    private void CreateVoucherDetaile(string solutionsid)
    {
        Dictionary<string, string> detaildic = null;
        // Solution mode: builds one editable template row. Columns are generated with Issolutions
        // true, so they are not made read-only and their reference lookups are limited to the
        // solution in hidsolutions. An empty id adds no table.
        if (solutionsid != "")
        {
            DataRow dr = null;

            //条形码
            InvBarCodeInfo cba = new InvBarCodeInfo();
            cba.Name = "Currbarcode";
            cba.VFieldName = "Currbarcode";
            cba.Title = "条形码";
            TableColumnInfo colbarcode = GenerateTableCol(cba, false, true);
            AddTableCol("Currbarcode");
            colbarcode.Visible = false;
            tableinfo.Columns.Add(colbarcode);
            //打印条形码的描述
            InvBarCodeInfo barcode = new InvBarCodeInfo();
            barcode.Name = "barcodeNotes";
            barcode.VFieldName = "barcodeNotes";
            barcode.Title = "条形码注释";
            TableColumnInfo coldis = GenerateTableCol(barcode, false, true);
            AddTableCol("barcodeNotes");
            coldis.Visible = false;
            tableinfo.Columns.Add(coldis);
            try
            {
                DetaileDatatable.Columns.Add("pnumCol", typeof(string));
                DetaileDatatable.Columns.Add("plandCol", typeof(string));
                DetaileDatatable.Columns.Add("btypeCol", typeof(string));
                DetaileDatatable.Columns.Add("ptempCol", typeof(string));
                DetaileDatatable.Columns.Add("hidbtypeCol", typeof(string));
                DetaileDatatable.Columns.Add("hidptempCol", typeof(string));
                // The print columns are added to the DataTable at the start of the try block, and
                // CreateFixCol always adds the matching grid columns after it, even when the
                // lookup returns nothing.
                IList<InvBarCodeInfo> barcodeinfos = barcodesolutions.GetBarCodeInfos(solutionsid);
                if (barcodeinfos != null && barcodeinfos.Count > 0)
                {
                    dr = DetaileDatatable.NewRow();
                    dr["pnumCol"] = 1;
                    dr["plandCol"] = barcodeinfos[0].SolutionName;
                    if (barcodeinfos[0].CodingType != null)
                    {
                        dr["btypeCol"] = barcodeinfos[0].CodingType.Name;
                        // The header coding type list gets the solution's coding type as its
                        // default, or Code128 when the solution has none.
                        VoucherDTO.SetFieldValue("barcodetype", barcodelist(barcodeinfos[0].CodingType));
                    }
                    else
                    {
                        VoucherDTO.SetFieldValue("barcodetype", barcodelist(null));
                        dr["btypeCol"] = "Code128条码";
                    }
                    dr["ptempCol"] = defaultprinttemplate;
                    printpland = barcodeinfos[0].SolutionName;
                    VoucherDTO.SetFieldValue("barcodepland", printpland);
                    VoucherDTO.SetFieldValue("printnum", 1);
                    for (int i = 0; i < barcodeinfos.Count; i++)
                    {
                        if (detailcoltitlestr.IndexOf("|" + barcodeinfos[i].Title + "|") == -1)
                        {
                            detailcoltitlestr = detailcoltitlestr + "|" + barcodeinfos[i].Title + "|";
                            TableColumnInfo col = GenerateTableCol(barcodeinfos[i], false, true);
                            AddTableCol(barcodeinfos[i].Name.ToString());
                            tableinfo.Columns.Add(col);
                        }
                        // detaildic is null here and _headDic is set only in dictionary mode, so
                        // each field cell starts as "".
                        AddTableRow(dr, barcodeinfos[i], detaildic);  //根据查询出来的条码方案的属性barcodeinfos[j].Name的名称去detaildic中去看，如果有值，则将这个值赋值给tableinfo.Columns[(colname)]
                                      //(注：tableinfo.Columns[(colname)]的colname就是barcodeinfos[j].Name对应的字符串)
                    }

                    // For 对照 solutions, the unit code and inventory barcode columns are added
                    // empty so that the user can fill them. GetCurrBarcode needs both columns.
                    if (barcodeinfos[0].BarCodeType.Name == "对照")
                    {
                        if (detailcoltitlestr.IndexOf("计量单位编码") == -1)
                        {
                            detailcoltitlestr = detailcoltitlestr + "|计量单位编码|";
                            CrintColUnit();
                            AddTableCol("Detail_UnitCode");
                            dr["Detail_UnitCode"] = "";
                        }
                        if (detailcoltitlestr.IndexOf("存货条形码") == -1)
                        {
                            detailcoltitlestr = detailcoltitlestr + "|存货条形码|";
                            creatcolInventoryBarCode();
                            AddTableCol("InventoryBarCode");
                            dr["InventoryBarCode"] = "";
                        }

                    }
                    dr["markPosition"] = barcodeinfos[0].SolutionCode;
                    DetaileDatatable.Rows.Add(dr);

                }
            }
            catch (Exception ex)
            {
                //未获取当前单据体行数据
            }
            CreateFixCol(false);
            v.Tables.Add(tableinfo);
        }

    }

    /// <summary>
    /// 生成table的列
    /// </summary>
    private TableColumnInfo GenerateTableCol(InvBarCodeInfo IBinfo,bool isVfieldname,bool Issolutions)
    {
        // Maps a barcode solution field to a grid column. With isVfieldname set, the field name is
        // VFieldName unless that is the empty string, in which case Name is used. The column Name
        // is always the solution field Name, which AddTableRow and the DataTable use as the key.
        TableColumnInfo onecol = new TableColumnInfo();
        if(isVfieldname)
        {
            onecol.FieldName = IBinfo.VFieldName == ""?IBinfo.Name: IBinfo.VFieldName;
        }else{
            onecol.FieldName = IBinfo.Name;
        }

        onecol.Name = IBinfo.Name;
        // The inventory barcode column cannot add records or change its settings. In solution mode
        // its dropdown is limited to barcodes of inventories assigned to the current solution,
        // with single quotes in the id doubled.
        if (onecol.Name == "InventoryBarCode")
        {
            onecol.SetFieldValue("AllowAdd", false);
            onecol.SetFieldValue("AllowColumnSet", false);
            if (Issolutions)
            {
                onecol.DropDownWhere = string.Format("{0}", @"InvBarCodeDTO.idinventoryDTO in( select id from AA_Inventory where idbarcodesolution='" + hidsolutions.Value.Replace("'", "''") + "')");
            }
        }
        onecol.Title = IBinfo.Title;
        onecol.Visible = true;
        onecol.FieldType = String.IsNullOrEmpty(IBinfo.FieldType) ? "String" : IBinfo.FieldType;
        // Decimal precision: 金额 gets 2, and 数量 and 单价 take the account option values "7" and "8".
        // Otherwise a format code such as "NumberFormat3" becomes "numberformat3" in lower case
        // and yields 3. A field with no FormatType gets 2, and any other format code leaves the
        // precision unset.
        if (IBinfo.FieldType == "Decimal")
        {
            if(onecol.Title == "金额")
            {
                onecol.Precision = 2;
            }else if (onecol.Title == "数量")
            {
                AccInformationDTO accInformationDTOQuantity = accOptionService.GetAccountInfo("7");
                onecol.Precision = int.Parse(accInformationDTOQuantity.Value);
            }
            else if (onecol.Title == "单价")
            {
                AccInformationDTO accInformationDTOPrice = accOptionService.GetAccountInfo("8");
                onecol.Precision = int.Parse(accInformationDTOPrice.Value);
            }
            else if (IBinfo.FormatType != null)
            {
                if (IBinfo.FormatType.Code.ToLower().IndexOf("numberformat") > -1)
                {
                    onecol.Precision = int.Parse(IBinfo.FormatType.Code.ToLower().Replace("numberformat", ""));
                }
            }
            else
            {
                onecol.Precision = 2;
            }
        }
        onecol.ColumnType = String.IsNullOrEmpty(IBinfo.ControlType) ? "TextBox" : IBinfo.ControlType;
        onecol.RefDataSource = IBinfo.RefDataSource;
        onecol.RefDtoName = IBinfo.RefDTOName;
        onecol.EnumName = IBinfo.EnumName;
        onecol.RefShowField = IBinfo.RefShowField;
        // Reference columns are locked against column, filter and edit changes. In solution mode
        // the inventory code and name references show only inventories of the current solution.
        // DTO and Enum columns are tagged with SumOrder FromPrintBarCode.
        if (onecol.FieldType == "DTO")
        {            
            if (Issolutions)
            {
                if (onecol.Name == "Inventory_Code" || onecol.Name == "Inventory_Name")
                {
                    onecol.SetFieldValue("NotGetObject", true);
                    onecol.RefWhere = string.Format("{0}", ":InventoryDTO.idBarCodeSolution='" + this.hidsolutions.Value.Replace("'", "''") + "'");
                    onecol.DropDownWhere = string.Format("{0}", "InventoryDTO.idBarCodeSolution='" + this.hidsolutions.Value.Replace("'", "''") + "'");
                }
            }
            onecol.SetFieldValue("AllowColumnSet", false);
            onecol.SetFieldValue("AllowFilterSet", false);
            onecol.SetFieldValue("AllowEditColumn", false);
            onecol.SetFieldValue("AllowAdd", false);
             onecol.SumOrder = "FromPrintBarCode";
        }
        if (onecol.FieldType == "Enum")
        {
            onecol.SumOrder = "FromPrintBarCode";
        }

        // Outside solution mode, a column stays editable only if its field name occurs in this
        // list (btypeCol, ptempCol, pnumCol). Every other column is made read-only with dropdown
        // match mode 5.
        string s = "btypeCol,ptempCol,pnumCol";
        if( s.IndexOf(onecol.FieldName) == -1&&! Issolutions)
        {
            onecol.SetFieldValue("EnumDropDownGridMatchMode", 5);
            onecol.SetFieldValue("ReadOnly", true);
        }
        return onecol;
    }
    private string GetQRvalue(DTO voucherdetailedto)
    {
        // Builds the QR text from the template: head fields as "titlevalue," and detail fields as
        // "title:value,". A decimal is formatted N2 in the current culture, so 1234.5 becomes
        // "1,234.50" where the culture groups with commas. A DateTime.MinValue date becomes "",
        // and true or false becomes 是 or 否.
        string Qrvalue = "";
        if (templatedfield != null)
        {
            string itemid = "";//模板中字段的名称
            string fieldname = "";//模板中的字段标题
            string fieldvalue = "";//模板中的字段值
            for (int i = 0; i < templatedfield.Count; i++)
            {
                fieldname = templatedfield[i].Title;
                itemid = templatedfield[i].Name;
                // Head fields are read from the first voucher DTO. fieldvalue is reset after each
                // field, so a missing field adds just its title.
                if (Voucherdto.GetFieldValue(itemid) != null)
                {
                    if ((Voucherdto.GetFieldValue(itemid)).GetType().Name == "Decimal")
                    {
                        fieldvalue = string.Format("{0:N2}", Voucherdto.GetFieldValue(itemid));
                    }
                    else if ((Voucherdto.GetFieldValue(itemid)).GetType().Name == "DateTime")
                    {
                        fieldvalue = (Voucherdto.GetFieldValue(itemid)).ToString();
                        if (Convert.ToDateTime(fieldvalue) == DateTime.MinValue)
                        {
                            fieldvalue = "";
                        }
                        else
                        {
                            DateTime tempdate = Convert.ToDateTime(fieldvalue);
                            fieldvalue = tempdate.ToShortDateString();
                        }
                    }
                    else
                    {
                        fieldvalue = (Voucherdto.GetFieldValue(itemid)).ToString();
                    }
                }
                if (string.Compare(fieldvalue, "true", true) == 0)
                {
                    fieldvalue = "是";
                }
                if (string.Compare(fieldvalue, "false", true) == 0)
                {
                    fieldvalue = "否";
                }

                Qrvalue = Qrvalue + fieldname + fieldvalue + ",";
                fieldname = "";
                fieldvalue = "";
            }
            if (templateddetailefield != null)
            {
                for (int j = 0; j < templateddetailefield.Count; j++)
                {
                    fieldname = templateddetailefield[j].Title;
                    // Detail column names carry the collection field name from parameterStr as a
                    // prefix. For example, "Details.Quantity" with prefix "Details" becomes
                    // "Quantity", which is read from the detail DTO.
                    itemid = templateddetailefield[j].Name.Replace(Session["parameterStr"].ToString().Split(';')[0].ToString() + ".", "");
                    // The template's row number pseudo-field is the detail's Code plus 1, so Code
                    // "0" prints as 1.
                    if (itemid == "_rowNo")
                    {
                        string RowIndex = ((voucherdetailedto.GetFieldValue("Code"))).ToString();
                        int rowno = int.Parse(RowIndex) + 1;
                        fieldvalue = rowno.ToString();
                    }
                    if (voucherdetailedto.GetFieldValue(itemid) != null)
                    {
                        if ((voucherdetailedto.GetFieldValue(itemid)).GetType().Name == "Decimal")
                        {
                            fieldvalue = string.Format("{0:N2}", voucherdetailedto.GetFieldValue(itemid));
                        }
                        else if ((voucherdetailedto.GetFieldValue(itemid)).GetType().Name == "DateTime")
                        {
                            fieldvalue = (voucherdetailedto.GetFieldValue(itemid)).ToString();
                            if (Convert.ToDateTime(fieldvalue) == DateTime.MinValue)
                            {
                                fieldvalue = "";
                            }
                            else
                            {
                                DateTime tempdate = Convert.ToDateTime(fieldvalue);
                                fieldvalue = tempdate.ToShortDateString();
                            }
                        }
                        else
                        {
                            fieldvalue = (voucherdetailedto.GetFieldValue(itemid)).ToString();
                        }
                    }
                    if (string.Compare(fieldvalue, "true", true) == 0)
                    {
                        fieldvalue = "是";
                    }
                    if (string.Compare(fieldvalue, "false", true) == 0)
                    {
                        fieldvalue = "否";
                    }
                    Qrvalue = Qrvalue + fieldname + ":" + fieldvalue + ",";
                    fieldname = "";
                    fieldvalue = "";
                }
            }
        }
        return Qrvalue;
    }
    /// <summary>
    /// 二维码查询返回DTO列表时
    /// </summary>
    /// <param name="dtolist"></param>
    private void CreateQRDetaile(IList dtolist)
    {
        // Makes one grid row per detail DTO that has an Inventory.Id, with columns for id
        // (hidden), code, name, unit, quantity, copy count and QR content. Each inventory is also
        // appended to INVDtoLists, which is stored in Session at the end.
        DTO voucherdetailedto = new DTO();
        DataRow dr = null;
        int num = 0;
        if (dtolist != null && dtolist.Count > 0)
        {
            // j never advances: both paths remove the item at j, so the next item moves into index
            // j. The loop ends when the list passed in is empty.
            for (int j = 0; j < dtolist.Count; )
            {
                num++;
                try
                {
                    //存货ID

                    voucherdetailedto = dtolist[j] as DTO;
                    if (voucherdetailedto != null && voucherdetailedto.GetFieldValue("Inventory.Id") != null)
                    {
                        dr = DetaileDatatable.NewRow();
                        string invid = ((voucherdetailedto.GetFieldValue("Inventory.Id"))).ToString();
                        invdto = inventoryService.FindById(invid);
                        INVDtoLists.Add(invdto);
                        InvBarCodeInfo coldto = new InvBarCodeInfo();
                        coldto.Name = "Inventoryid";
                        coldto.VFieldName = "Inventoryid";
                        coldto.Title = "存货id";
                        coldto.FieldType = "String";
                        coldto.ControlType = "TextBox";
                        TableColumnInfo colid = GenerateTableCol(coldto, false, false);
                        // Columns are created only while num is 1, that is, during the first list
                        // item. This keeps AddTableCol from adding a DataTable column twice.
                        if (num == 1)
                        {
                            colid.Visible = false;
                            AddTableCol("Inventoryid");
                            tableinfo.Columns.Add(colid);
                        }

                        dr["Inventoryid"] = invid;
                        InvBarCodeInfo coldto1 = new InvBarCodeInfo();
                        coldto1.Name = "Inventorycode";
                        coldto1.VFieldName = "Inventorycode";
                        coldto1.Title = "存货编码";
                        coldto1.FieldType = "String";
                        coldto1.ControlType = "TextBox";
                        TableColumnInfo colid1 = GenerateTableCol(coldto1, false, false);
                        if (num == 1)
                        {
                            AddTableCol("Inventorycode");
                            tableinfo.Columns.Add(colid1);
                        }
                        if (voucherdetailedto.GetFieldValue("Inventory.Code") != null)
                        {
                            dr["Inventorycode"] = ((voucherdetailedto.GetFieldValue("Inventory.Code"))).ToString();
                        }
                        else
                        {
                            dr["Inventorycode"] = "";
                        }
                        InvBarCodeInfo coldto2 = new InvBarCodeInfo();
                        coldto2.Name = "Inventoryname";
                        coldto2.VFieldName = "Inventoryname";
                        coldto2.Title = "存货名称";
                        coldto2.FieldType = "String";
                        coldto1.ControlType = "TextBox";
                        TableColumnInfo colid2 = GenerateTableCol(coldto2, false, false);
                        if (num == 1)
                        {
                            AddTableCol("Inventoryname");
                            tableinfo.Columns.Add(colid2);
                        }
                        if (voucherdetailedto.GetFieldValue("Inventory.Name") != null)
                        {
                            dr["Inventoryname"] = ((voucherdetailedto.GetFieldValue("Inventory.Name"))).ToString();
                        }
                        else
                        {
                            dr["Inventoryname"] = "";
                        }
                        InvBarCodeInfo coldto3 = new InvBarCodeInfo();
                        coldto3.Name = "Inventoryunit";
                        coldto3.VFieldName = "Inventoryunit";
                        coldto3.Title = "单位";
                        coldto3.FieldType = "String";
                        coldto1.ControlType = "TextBox";
                        TableColumnInfo colid3 = GenerateTableCol(coldto3, false, false);
                        if (num == 1)
                        {
                            AddTableCol("Inventoryunit");
                            tableinfo.Columns.Add(colid3);
                        }
                        if (voucherdetailedto.GetFieldValue("Inventory.Unit") != null)
                        {
                            dr["Inventoryunit"] = ((voucherdetailedto.GetFieldValue("Unit.Name"))).ToString();
                        }
                        else
                        {
                            dr["Inventoryunit"] = "";
                        }
                        InvBarCodeInfo coldto4 = new InvBarCodeInfo();
                        coldto4.Name = "Inventoryquantity";
                        coldto4.VFieldName = "Inventoryquantity";
                        coldto4.Title = "数量";
                        coldto4.FieldType = "Decimal";
                        coldto1.ControlType = "TextBox";
                        TableColumnInfo colid4 = GenerateTableCol(coldto4, false, false);
                        if (num == 1)
                        {
                            AddTableCol("Inventoryquantity");
                            tableinfo.Columns.Add(colid4);
                        }
                        if (voucherdetailedto.GetFieldValue("Quantity") != null)
                        {
                            dr["Inventoryquantity"] = ((voucherdetailedto.GetFieldValue("Quantity"))).ToString();
                        }
                        else
                        {
                            dr["Inventoryquantity"] = "";
                        }
                        InvBarCodeInfo coldto5 = new InvBarCodeInfo();
                        coldto5.Name = "pnumCol";
                        coldto5.VFieldName = "pnumCol";
                        coldto5.Title = "打印份数";
                        coldto5.FieldType = "Int";
                        coldto5.ControlType = "NumTextBox";
                        TableColumnInfo colid5 = GenerateTableCol(coldto5, false, false);
                        // Limits the copy count to four characters. The QR column below allows
                        // 2000 characters for the generated text.
                        colid5.SetFieldValue("maxLength", 4);
                        if (num == 1)
                        {
                            AddTableCol("pnumCol");
                            tableinfo.Columns.Add(colid5);
                        }
                        dr["pnumCol"] =1;

                        InvBarCodeInfo coldto6 = new InvBarCodeInfo();
                        coldto6.Name = "Inventoryqr";
                        coldto6.VFieldName = "Inventoryqr";
                        coldto6.Title = "二维码内容";
                        coldto6.FieldType = "String";
                        coldto6.ControlType = "TextBox";
                        TableColumnInfo colid6 = GenerateTableCol(coldto6, false, false);
                        colid6.SetFieldValue("maxLength", 2000);
                        if (num == 1)
                        {
                            AddTableCol("Inventoryqr");
                            tableinfo.Columns.Add(colid6);
                        }
                        // The QR content is built from the template fields of the voucher head and
                        // of this detail row.
                        dr["Inventoryqr"] = GetQRvalue(voucherdetailedto);
                        DetaileDatatable.Rows.Add(dr);
                    }
                    dtolist.RemoveAt(j);
                }
                catch
                {
                    //未获取当前单据体行数据
                    dtolist.RemoveAt(j);
                }
            }
            Session["InventoryDtoList"] = INVDtoLists;
            v.Tables.Add(tableinfo);
        }
    }
    private void AddTableCol(string colName)
    {
        // DataTable rejects a second column with the same name, so each caller guards with
        // detailcoltitlestr, the bl flag or num == 1.
        DetaileDatatable.Columns.Add(colName, typeof(string));
    }
    /// <summary>
    /// Fills one cell from a DTO and from the current invdto. A "Detail_" or "Head_" prefix is
    /// dropped and underscores become dots for the DTO path. For example, "Detail_Inventory_Code"
    /// reads "Inventory.Code" from dto, and invdto is read at "Code". An enum or DTO value on
    /// invdto gives its Code or its Name, depending on the field name. The DTO value wins over the
    /// inventory value.
    /// </summary>
    private void AddTableRow(DataRow dr, InvBarCodeInfo col, DTO dto)
    {
        string value = "";
        string fieldname = (col.Name.ToString());
        string value1 = "";
        if (col.Name.ToString().IndexOf("Detail_") > -1)
        {
            fieldname = col.Name.ToString().Replace("Detail_", "");
        }
        if (col.Name.ToString().IndexOf("Head_") > -1)
        {
            fieldname = col.Name.ToString().Replace("Head_", "");
        }
        value = dto.GetFieldValue(fieldname.Replace("_", ".")) == null ? "" : dto.GetFieldValue(fieldname.Replace("_", ".")).ToString();
        value1 = invdto.GetFieldValue(fieldname.Replace("Inventory_", "")) == null ? "" : invdto.GetFieldValue(fieldname.Replace("Inventory_", "")).ToString();
        if (invdto.GetFieldValue(col.VFieldName.ToString()) != null && invdto.GetFieldValue(col.VFieldName.ToString()) is EnumItem)
        {
            if (fieldname.ToUpper().IndexOf("CODE") > -1)
            {
                value1 = ((EnumItem)invdto.GetFieldValue(col.VFieldName.ToString())).Code;
            }
            else if (fieldname.ToUpper().IndexOf("NAME") > -1)
            {
                value1 = ((EnumItem)invdto.GetFieldValue(col.VFieldName.ToString())).Name;
            }
        }
        if (invdto.GetFieldValue(col.VFieldName.ToString()) != null && invdto.GetFieldValue(col.VFieldName.ToString()) is DTO)
        {
            if (fieldname.ToUpper().IndexOf("CODE") > -1)
            {
                value1 = ((DTO)invdto.GetFieldValue(col.VFieldName.ToString())).Code;
            }
            else
            {
                value1 = ((DTO)invdto.GetFieldValue(col.VFieldName.ToString())).Name;
            }

        }

        // For date fields, both candidate values are shown as short dates, and DateTime.MinValue
        // becomes "".
        if (col.FieldType == "DateTime")
        {
            if (Convert.ToDateTime(value) == DateTime.MinValue)
            {
                value = "";
            }
            else
            {
                DateTime tempdate = Convert.ToDateTime(value);
                value = tempdate.ToShortDateString();
            }
            if (Convert.ToDateTime(value1) == DateTime.MinValue)
            {
                value1 = "";
            }
            else
            {
                value1 = Convert.ToDateTime(value1).ToShortDateString();
            }
        }
        if (value != "")
        {

            dr[col.Name.ToString()] = value;
        }
        else if (value1 != "")
        {
            dr[col.Name.ToString()] = value1;

        }
        else
        {
            dr[col.Name.ToString()] = "";
        }
    }
    /// <summary>
    /// Fills one cell from the dictionaries, keyed by the solution field Name. The first head
    /// dictionary takes priority over the detail dictionary, and a cell with neither value is set
    /// to "".
    /// </summary>
    private void AddTableRow(DataRow dr, InvBarCodeInfo col, Dictionary<string, string> detaildic)
    {
        string value = "";
        string value1 = "";

        string fieldname = (col.Name.ToString());
        if (_headDic != null && _headDic[0].ContainsKey(fieldname))
        {
            value1 = _headDic[0][fieldname].ToString();
        }
            if (detaildic != null && detaildic.ContainsKey(fieldname))
        {
            value = detaildic[fieldname].ToString();
        }

        // Only the detail value is normalised: a date that parses is rewritten as yyyy-MM-dd, and
        // one that fails to parse or equals MinValue becomes "".
        if (value != "" && col.FieldType == "DateTime")
        {
            DateTime theDt;
            if (DateTime.TryParse(value, out theDt))
            {
                if (Convert.ToDateTime(value) != DateTime.MinValue)
                {
                    DateTime tempdate = Convert.ToDateTime(value);
                    value = tempdate.ToString("yyyy-MM-dd");
                }
                else
                {
                    value = "";
                }
            }
            else
            {
                value = "";
            }
        }

        if (value1 != "")
        {
            dr[col.Name.ToString()] = value1;
        }
        else if (value != "")
        {
            dr[col.Name.ToString()] = value;
        }
        else
        {
            dr[col.Name.ToString()] = "";
        }
    }
    /// <summary>
    /// 单位编码列
    /// </summary>
    private void CrintColUnit()
    {
        // Reference column to UnitDTO showing the unit Code. Its DataTable column is added
        // separately by the caller.
        InvBarCodeInfo cinfo = new InvBarCodeInfo();
        cinfo.Name = "Detail_UnitCode";
        cinfo.VFieldName = "Detail_UnitCode";
        cinfo.Title = "计量单位编码";
        cinfo.FieldType = "DTO";
        cinfo.ControlType = "RefComboBox";
        cinfo.RefDataSource = "RefDtoName";
        cinfo.RefDTOName = "UnitDTO";
        cinfo.RefShowField = "Code";
        TableColumnInfo col = GenerateTableCol(cinfo, true, false);
        tableinfo.Columns.Add(col);
    }

    /// <summary>
    /// 存货条形码
    /// </summary>
    private void creatcolInventoryBarCode()
    {
        // Hidden reference column to InvBarCodeDTO. It carries the inventory barcode for 对照
        // solutions without showing it.
        InvBarCodeInfo cinfo = new InvBarCodeInfo();
        cinfo.Name = "InventoryBarCode";
        cinfo.VFieldName = "InventoryBarCode";
        cinfo.Title = "存货条形码";
        cinfo.FieldType = "String";
        cinfo.ControlType = "RefComboBox";
        cinfo.RefDataSource = "RefDtoName";
        cinfo.RefDTOName = "InvBarCodeDTO";
        TableColumnInfo col = GenerateTableCol(cinfo, true, false);
        col.Visible = false;
        tableinfo.Columns.Add(col);
    }

    /// <summary>
    /// 创建不可见默认的列条码方案和条码类型的列
    /// </summary>
    private void CreateFixCol(bool isdto)
    {
        // Adds the six per-row print columns, whose DataTable columns the detail builders add
        // earlier: solution name, coding type from enum BarcodeSystem, print template, copy count,
        // and hidden coding type and template ids. With Issolutions false, only btypeCol, ptempCol
        // and pnumCol remain editable.
        InvBarCodeInfo cinfo = new InvBarCodeInfo();
        cinfo.Name = "plandCol";
        cinfo.VFieldName = "plandCol";
        cinfo.Title = "条码方案";
        cinfo.FieldType = "String";
        cinfo.ControlType = "TextBox";
        TableColumnInfo col = GenerateTableCol(cinfo, isdto, false);
        tableinfo.Columns.Add(col);
        InvBarCodeInfo cinfo1 = new InvBarCodeInfo();
        cinfo1.Name = "btypeCol";
        cinfo1.VFieldName = "btypeCol";
        cinfo1.Title = "码制";
        cinfo1.FieldType = "Enum";
        cinfo1.ControlType = "RefComboBox";
        cinfo1.EnumName = "BarcodeSystem";
        cinfo1.RefShowField = "Name";
        TableColumnInfo col1 = GenerateTableCol(cinfo1, isdto, false);
        tableinfo.Columns.Add(col1);

        InvBarCodeInfo cinfo2 = new InvBarCodeInfo();
        cinfo2.Name = "ptempCol";
        cinfo2.VFieldName = "ptempCol";
        cinfo2.Title = "打印模板";
        cinfo2.FieldType = "DTO";
        cinfo2.ControlType = "RefComboBox";
        cinfo2.RefDataSource = "RefPrintTemplateDTO";
        cinfo2.RefDTOName = "PrintTemplateDTO";
        cinfo2.RefShowField = "Title";
        TableColumnInfo col2 = GenerateTableCol(cinfo2, isdto, false);
        col2.SetFieldValue("AllowColumnSet", false);
        col2.SetFieldValue("AllowFilterSet", false);
        col2.SetFieldValue("AllowEditColumn", false);
        col2.SetFieldValue("AllowAdd", false);
        // Template choices are limited to one fixed print directory id and to templates marked
        // isSelect.
        col2.DropDownWhere = string.Format("{0}", @"PrintTemplateDTO.idPrintDir='2C62E7AC-9DED-4A8D-BBD0-73078A930373' AND PrintTemplateDTO.isSelect=1");
        tableinfo.Columns.Add(col2);

        InvBarCodeInfo cinfo3 = new InvBarCodeInfo();
        cinfo3.Name = "pnumCol";
        cinfo3.VFieldName = "pnumCol";
        cinfo3.Title = "打印份数";
        cinfo3.FieldType = "Int";
        cinfo3.ControlType = "NumTextBox";
        TableColumnInfo col3 = GenerateTableCol(cinfo3, isdto, false);
        col3.SetFieldValue("maxLength", 4);
        tableinfo.Columns.Add(col3);
        //隐藏列 条形码类别和模板
        InvBarCodeInfo cinfo4 = new InvBarCodeInfo();
        cinfo4.Name = "hidbtypeCol";
        cinfo4.VFieldName = "hidbtypeCol";
        cinfo4.Title = "码制ID";
        cinfo4.FieldType = "String";
        cinfo4.ControlType = "TextBox";
        TableColumnInfo col4 = GenerateTableCol(cinfo4, isdto, false);
        col4.Visible = false;
        tableinfo.Columns.Add(col4);

        InvBarCodeInfo cinfo5 = new InvBarCodeInfo();
        cinfo5.Name = "hidptempCol";
        cinfo5.VFieldName = "hidptempCol";
        cinfo5.Title = "打印模板ID";
        cinfo5.FieldType = "String";
        cinfo5.ControlType = "TextBox";
        TableColumnInfo col5 = GenerateTableCol(cinfo5, isdto, false);
        col5.Visible = false;
        tableinfo.Columns.Add(col5);
    }
    /// <summary>
    /// 生成表头条码方案默认值
    /// </summary>
    private DataTable barcodelist(EnumItem defaultitem)
    {
        // Returns the list of nine barcode symbologies as Id/Name rows, in a fixed order starting
        // with Code39 and Code128. It also sets the hidden default type fields to the given item,
        // or to Code128 when no item with a code is given. Where those assignments sit among the
        // rows does not affect the table.
        DataTable enumTable = new DataTable();
        enumTable.Columns.Add("Id", typeof(string));
        enumTable.Columns.Add("Name", typeof(string));
        DataRow dr = enumTable.NewRow();
        dr["Id"] = "Code39";
        dr["Name"] = "CODE39条码";
        enumTable.Rows.Add(dr);
        dr = enumTable.NewRow();

        dr["Id"] = "Code128";
        dr["Name"] = "Code128条码";
        enumTable.Rows.Add(dr);
        if (defaultitem != null && defaultitem.Code != null)
        {
            this.hiddefaultBarcodeTypetxt.Value = defaultitem.Name;
            this.hiddefaultBarcodeTypeValue.Value = defaultitem.Code;
        }
        else
        {
            this.hiddefaultBarcodeTypetxt.Value = "Code128条码";
            this.hiddefaultBarcodeTypeValue.Value = "Code128";
        }
        dr = enumTable.NewRow();
        dr["Id"] = "CodeEAN13";
        dr["Name"] = "CodeEAN13条码";
        enumTable.Rows.Add(dr);

        dr = enumTable.NewRow();
        dr["Id"] = "Code93";
        dr["Name"] = "Code93条码";
        enumTable.Rows.Add(dr);

        dr = enumTable.NewRow();
        dr["Id"] = "CodeIndustrial_2of5";
        dr["Name"] = "CodeIndustrial_2of5条码";
        enumTable.Rows.Add(dr);

        dr = enumTable.NewRow();
        dr["Id"] = "CodeLOGMARS";
        dr["Name"] = "CodeLOGMARS条码";
        enumTable.Rows.Add(dr);

        dr = enumTable.NewRow();
        dr["Id"] = "CodeMSI";
        dr["Name"] = "CodeMSI条码";
        enumTable.Rows.Add(dr);

        dr = enumTable.NewRow();
        dr["Id"] = "CodeUPC_A";
        dr["Name"] = "CodeUPC_A条码";
        enumTable.Rows.Add(dr);

        dr = enumTable.NewRow();
        dr["Id"] = "PDF417";
        dr["Name"] = "PDF417条码";
        enumTable.Rows.Add(dr);

        return enumTable;
    }
    private DataTable PrintTemp()
    {
        // Lists the templates in the Inventory print directory that have IsSelect set, and writes
        // them to client script. Here state is "()", which is not longer than two characters, so
        // each name is the bare title.
        string printtempry = "";
        DataTable enumTable = new DataTable();
        enumTable.Columns.Add("Id", typeof(string));
        enumTable.Columns.Add("Name", typeof(string));
        // All choices come from the print directory named "Inventory".
        PrintDirDTO dirdto = printService.GetTemplatesByName("Inventory");
        IList<PrintTemplateDTO> templatelist = dirdto.PrintTemplates;
        DataRow dr = null;
        bool isflag = true;
        foreach (PrintTemplateDTO ptemplate in templatelist)
        {
            string state = "(";
            if (ptemplate.IsSelect)
            {
                state += ")";
                dr = enumTable.NewRow();
                dr["Id"] = ((DTO)ptemplate).ID.ToString();
                dr["Name"] = ptemplate.Title + (state.Length > 2 ? state : "");
                enumTable.Rows.Add(dr);
                printtempry = printtempry + dr["Name"] + "," + dr["Id"] + ",";

                if (ptemplate.IsDefault)
                {
                    // isflag is never cleared, so each IsDefault template overwrites the defaults,
                    // and the last one in list order wins.
                    if (isflag)
                    {
                        hidDefaultTemptxt.Value = ptemplate.Title + (state.Length > 2 ? state : "");
                        hidDefaultTempValue.Value = ((DTO)ptemplate).ID.ToString();
                        defaultprinttemplate = ptemplate.Title + (state.Length > 2 ? state : "");
                        defaultprinttemplateid = ((DTO)ptemplate).ID.ToString();
                    }
                }

            }


        }
        // The template list is emitted as a client-side string of alternating name,id pairs each
        // followed by a comma, e.g. two templates A and B give "A,idA,B,idB,". Titles and ids are
        // escaped for use inside a single-quoted script string.
        Response.Write("<script language='javascript'>var printtemp='" + printtempry.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\\"").Replace("<", "\\x3C").Replace(">", "\\x3E").Replace("\r", "\\r").Replace("\n", "\\n") + "';</script>");
        // Returns the Id/Name table that Page_Load stores as the header's PrintTemp field.
        return enumTable;
    }
}
