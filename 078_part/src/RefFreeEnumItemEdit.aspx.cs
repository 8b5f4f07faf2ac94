/*
 * Serves a page for adding one custom item to an enum named by the EnumName query string, falling
 * back to "TaxRate". Page_Load resolves the enum, caps the name box at the limit from
 * GetMaxNameLength, sets the title and writes page variables to a client script through
 * RegisterScript. A save looks the enum up again, rejects a code or name that matches a live item,
 * stores the new item and swaps a fresh copy of the enum into DataCache.EnumCache. btnAdd_Click
 * wraps the save and reads the isAddSuccess flag it sets to build a confirmation script.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ufida.T.Common.Utility;
using Ufida.T.EAP;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.SystemObject;
using Ufida.T.LANVAVIA.Base.ExceptionHandler;
using System.Text;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct;
using Ufida.UESP.Platform.Core.Pub;

public class CommonPage_CardDesigner_RefFreeEnumItemEdit : BasePage, System.Web.SessionState.IRequiresSessionState
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.HtmlControls.HtmlInputText rtbCode;
    protected System.Web.UI.HtmlControls.HtmlInputText rtbName;
    protected System.Web.UI.WebControls.Button btnAdd;
    protected System.Web.UI.WebControls.Button btnSave;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    public EnumObj myEnum = new EnumObj();
    /// <summary>
    /// Static, so one service instance is created with the type and shared by every request to this
    /// page.
    /// </summary>
    public static IEnumService myEnumService = ServiceFactory.getService<IEnumService>();

    public string strEnumName = "TaxRate";
    public string strCode = string.Empty;
    /// <summary>
    /// Only set to "ADD" by btnAdd_Click; the save path does not read it.
    /// </summary>
    public string strStatus = string.Empty; 
    public string strID = string.Empty;
    public string strName = string.Empty;
    public int maxLength = 50;
    protected string strLoadJavaScript = string.Empty;
 
    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
    }

    protected System.Web.HttpApplication ApplicationInstance
    {
        get { return this.Context.ApplicationInstance; }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // An empty or missing parameter keeps the "TaxRate" default rather than clearing it.
            if (Request.QueryString["EnumName"] != null && Request.QueryString["EnumName"] != "")
            {
                try
                {
                    strEnumName = Request.QueryString["EnumName"].Trim();
                }
                catch
                {
                    strEnumName = "";
                }
            }
            myEnum = myEnumService.getEnumByName(strEnumName);
            // Must run before the MaxLength assignment so the input box limit matches the enum's
            // free item limit.
            maxLength = GetMaxNameLength(myEnum.Id);
            this.rtbName.MaxLength = maxLength;
            Page.Title = myEnum.Title;
            RegisterScript();
                   
        }
        catch (Exception ex)
        {
            ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(Page);  
        }
    }

    /// <summary>
    /// Set by btnSave_Click and read then reset by btnAdd_Click, so a flag left over from one add
    /// cannot trigger a second confirmation.
    /// </summary>
    private bool isAddSuccess = false;

    /// <summary>
    /// Maps full-width characters to their ASCII forms: the ideographic space 12288 becomes a
    /// space, and 65281 to 65374 shift down by 65248, so 'Ａ' (65313) becomes 'A' (65). Other
    /// characters pass through unchanged.
    /// </summary>
    public static string ToDBC(string input)
    {
        char[] c = input.ToCharArray();
        for (int i = 0; i < c.Length; i++)
        {
            if (c[i] == 12288)
            {
                c[i] = (char)32;
                continue;
            }
            if (c[i] > 65280 && c[i] < 65375)
                c[i] = (char)(c[i] - 65248);
        }
        return new string(c);
    }

    protected void btnAdd_Click(object sender, EventArgs e)
    {
        strStatus = "ADD";
        // Runs the whole save in this same request, so isAddSuccess is already set when the check
        // below runs.
        btnSave_Click(sender, e);

        if (isAddSuccess == true)
        {
            StringBuilder jsBuilder = new StringBuilder();
            jsBuilder.Append("var saveRes=document.getElementById('saveRes');");
            jsBuilder.Append("saveRes.style.display='block';");
            // Shows the saveRes element and hides it again after 2000 ms.
            jsBuilder.Append("setTimeout(\"saveRes.style.display='none';\",2000);");
            strLoadJavaScript = jsBuilder.ToString();
            isAddSuccess = false;
        }
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        try
        {
            if (Request.QueryString["EnumName"] != null && Request.QueryString["EnumName"] != "")
            {
                try
                {
                    strEnumName = Request.QueryString["EnumName"].Trim();
                }
                catch
                {
                    strEnumName = "";
                }
            }
            // If the parameter trimmed to nothing, nothing is saved and the page posts back with
            // no message.
            if (strEnumName != "")
            {
                myEnum = myEnumService.getEnumByEnumName(strEnumName);
                if (myEnum == null)
                {
                    strLoadJavaScript = "Talert('" + ResourceHelper.GetResourceValue("Voucher", "Voucher8087") + "',5)";
                    return;
                }
                // The new item is placed one past the current highest position, so it sorts after
                // the existing items.
                int iMaxPosition = myEnumService.GetMaxPosition(myEnum.Id);
                string strMaxCode = myEnumService.GetNewEnumCode(myEnum.Id);
                iMaxPosition = iMaxPosition + 1;
                EnumItem item = new EnumItem();
                item.Id = ObjectID.NewObjectID().ToString();
                // A blank code box, or one still holding the placeholder prompt, takes the code
                // the service generates.
                if (string.IsNullOrEmpty(this.rtbCode.Value) || rtbCode.Value.Equals("如果不输入编码，系统会自动生成。"))
                {
                    item.Code = strMaxCode;
                }
                else
                {
                    item.Code = this.rtbCode.Value.Trim();
                }
                // The name is normalised to half-width before the duplicate check, so full-width
                // and ASCII spellings of the same name count as equal.
                item.Name = ToDBC(rtbName.Value.Trim());

                item.IsExtend = 1;
                item.Position = iMaxPosition;
                item.CustomUse = false;

                // Items flagged IsDelete == 1 are ignored, so a deleted item's code or name can be
                // reused. Code is checked before name, and the first clash stops the save.
                foreach (EnumItem itemTemp in myEnum.Items) {
                    if (itemTemp.IsDelete != 1) {
                        if (item.Code.ToLower().Equals(itemTemp.Code.ToLower())) {
                            ClientScript.RegisterStartupScript(GetType(), "", "ItemCodeExistAlert()", true); //"此编码已存在，请重新输入。";
                            return;
                        }
                        if (item.Name.ToLower().Equals(itemTemp.Name.ToLower())) {
                            ClientScript.RegisterStartupScript(GetType(), "", "ItemNameExistAlert()", true); //"此名称已存在，请重新输入。";
                            return;
                        }
                    }
                }
                try
                {
                    myEnumService.addEnumValue(myEnum.Id, item);
                    strID = item.Id;
                    strCode = item.Code;
                    strName = item.Name;

                    EnumObj enumObj = null;
                    // The cached enum is matched by case-insensitive name, removed and replaced
                    // with a fresh copy from the service so later readers see the new item. If no
                    // cached entry matches, the cache is left alone.
                    foreach(var objEnum in DataCache.EnumCache.EnumList) {
                        if (objEnum.Name.ToLower() == strEnumName.ToLower()) {
                            enumObj = objEnum;
                            break;
                        }
                    }
                    if (enumObj != null) {
                        DataCache.EnumCache.EnumList.Remove(enumObj);
                        enumObj = myEnumService.getEnum(myEnum.Id, false);
                        DataCache.EnumCache.EnumList.Add(enumObj);
                    }

                    rtbCode.Value = "";
                    rtbName.Value = "";
                    isAddSuccess = true;
                }
                catch (Exception ex)
                {
                    // Session errors go on to the outer handler. Any other failure only sets
                    // strName to "catch" and leaves isAddSuccess false.
                    if (ex is SessionException)
                    {
                        throw ex;
                    }
                    strName = "catch";
                }
            }
        }
        catch (Exception ex)
        {
            ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(Page);
        }
    }

    /// <summary>
    /// 获取枚举项名称长度
    /// </summary>
    public int GetMaxNameLength(string enumid)
    {
        //初始值为50
        int maxLength = 50;
        if (myEnumService.IsFreeValuebyEnumId(enumid))
        {
            EnumObj enumObj = myEnumService.getEnum(enumid);
            // Free-value enum names carry a four-character prefix before the free item name, and
            // Substring(4) throws if the name is shorter.
            string freeitemname = enumObj.Name.Substring(4);

            IVoucherDesignService iVoucherDesignService = ServiceFactory.getService<IVoucherDesignService>();
            FreeItemInfo freeitem = iVoucherDesignService.GetFreeItemInfoByName(freeitemname);
            // Non-free enums keep the default of 50.
            maxLength = freeitem.MaxLength;
        }
        return maxLength;
    }

    private void RegisterScript()
    {
        string strScriptStartup = "<script language='javascript'> ";
        // String values are passed through JavaScriptStringEncode so quotes in them cannot end the
        // script literals. maxLength is a number and goes in as is.
        strScriptStartup += "var strEnumName='" + HttpUtility.JavaScriptStringEncode(strEnumName) + "';";
        strScriptStartup += "var maxLength=" + maxLength + ";";
        strScriptStartup += "var strCode='" + HttpUtility.JavaScriptStringEncode(strCode) + "';";
        strScriptStartup += "var strName='" + HttpUtility.JavaScriptStringEncode(strName) + "';";
        strScriptStartup += "var strID='" + HttpUtility.JavaScriptStringEncode(strID) + "';";
        strScriptStartup += this.strLoadJavaScript;
        strScriptStartup += "</script>";
        // The block is registered once under the key "ThemeName". It holds the field values as
        // they are when this method runs.
        if (!Page.ClientScript.IsClientScriptBlockRegistered("ThemeName"))
        {
            Page.ClientScript.RegisterClientScriptBlock(GetType(), "ThemeName", strScriptStartup);
        }
    }
}
