/*
 * Applies one chosen change to many inventory records at once from a single voucher form.
 * Page_Load builds the voucher, sets up its reference combo boxes and wires the execute button. On
 * click, CheckParaCompleted reads the control that matches the UpdateItem value and fills the
 * shared fields UpdateItemName and TargetValue, and CheckCalcError rejects a zero divisor. The
 * handler then builds a where clause from the session selections or the current search and passes
 * it, with the field names and target value, to the IUpdateValidate service. Validate splits the
 * rows into updatable and failed ones, Update writes the first set, and every outcome is shown
 * through a client-side MessageBox script.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Ufida.T.EAP.WebController;

using Ufida.T.EAP.Voucher.WebComponent;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.Web.Util;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.DTO;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.BAP.Web.Manager;
using Ufida.T.EAP.Web.Util;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.MetaData;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.QueryExt.DTO;

public partial class BaseInfo_InventoryBatchUpdate : System.Web.UI.Page
{
    /// <summary>
    /// Built on every load in Page_Load; setComboBox reaches label controls through its Voucher, so
    /// setComboBox must run after this is assigned.
    /// </summary>
    private VoucherHelper vh;
    private SearchControlManager scm;
    /// <summary>
    /// Item number that each CheckCompleted method writes alongside UpdateItemName.
    /// </summary>
    private int UpdateItemNum;
    /// <summary>
    /// Supplies the row-permission SQL fragments that are joined with " and " into the combo box
    /// filters and the update where clause.
    /// </summary>
    PrivilegeManager privilegeManager = new PrivilegeManager();
    IEnumService myEnumService = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
    /// <summary>
    /// Column name to update, or several names joined by commas for the free-item and attribute
    /// cases; the click handler reads it after CheckParaCompleted fills it.
    /// </summary>
    private string UpdateItemName = "";
    /// <summary>
    /// Value string handed to Validate and Update. For multi-column updates it holds one
    /// comma-separated entry per name in UpdateItemName, and for numeric items it is an operator
    /// followed by the operand, such as "+5".
    /// </summary>
    private string TargetValue = "";
    private string EnumItemId = "";
    private string IsUsedId = "";
    private string MustInputId = "";
    private string FreeItemName = "";
    private string MustInputName = "";
    private string ControlRangeName = "";
    private string RefId = "";
    /// <summary>
    /// Numeric operand of the formula, parsed from UpdateValueDecimal by CheckCalcError and
    /// CheckCompletedForFormula; it is set to null only when an assignment formula has no value.
    /// </summary>
    private decimal? decimalValue = 0;
    /// <summary>
    /// Upper-cased formula identifier that both GetFormulaValue overloads compare against.
    /// </summary>
    private string formulaId = "";
    private string text = "";
    /// <summary>
    /// Raw combo values for the attribute flags, read by CheckCompletedForAtt and converted with
    /// TransAtt.
    /// </summary>
    private string AttSelf = "";
    private string AttReq = "";
    private string AttPur = "";
    private string AttMat = "";
    private string AttSale = "";
    private string AttPhantom = "";
    private string AttLabor = "";
    private string AttSuite = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        // The response is buffered, marked as already expired and not storable, so the browser
        // does not reuse a cached copy of the form.
        Response.Buffer = true;
        //   response   设置为立即到期   
        Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1);
        //   清除缓存流   
        Response.Cache.SetExpires(System.DateTime.Now.AddDays(-1));
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
        Response.Cache.SetNoStore();


        //设置页面title
        InitPage();
        // The voucher is rebuilt on each request from the "InventoryBatchUpdate" layout and bound
        // to PartnerUpdatesParamsDTO; setComboBox below depends on vh being set here.
        vh = new VoucherHelper(WebVoucher1, typeof(PartnerUpdatesParamsDTO));
        vh.LoadVoucher("InventoryBatchUpdate");
        // The Click handler is attached on every request, postbacks included, because handlers
        // added in code are not kept between requests and Page_Load runs before the postback event
        // is raised.
        SimpleSearchButton.Click += new EventHandler(SimpleSearchButton_Click);

        //根据Session语言设置
        SimpleSearchButton.Text = GetGlobalResourceObject("AA", "AA_ExecuteBatchUpdate").ToString();
        CancelButton.Text = GetGlobalResourceObject("AA", "AA_ReplacePartner_Cancel").ToString();
        // Sets the initial focus to the search control's inventory code box.
        WebVoucher1.Voucher.SetFieldValue("DefaultFocus", "SimpleSearchControl1_B_InventoryDTO_Code");

        // Combo filters and edit flags are applied after the voucher has loaded its controls.
        setComboBox();
    }

    #region

    /// <summary>
    /// 设置refcombobox的下拉参照的查询条件，控制编辑
    /// </summary>
    protected void setComboBox()
    {
        // FindControl returns null when the voucher layout has no control with that ID, so every
        // block below is guarded and a missing control is skipped.
        RefComboBox ref1 = WebVoucher1.FindControl("InventoryClass") as RefComboBox;
        RefComboBox ref2 = WebVoucher1.FindControl("ProductInfo") as RefComboBox;
        RefComboBox ref3 = WebVoucher1.FindControl("Warehouse") as RefComboBox;
        RefComboBox ref4 = WebVoucher1.FindControl("Partner") as RefComboBox;
        RefComboBox ref5 = WebVoucher1.FindControl("BarCodeSolution") as RefComboBox;
        RefComboBox ref6 = WebVoucher1.FindControl("InvLocation") as RefComboBox;

        //是否增值税
        RefComboBox ref7 = WebVoucher1.FindControl("TaxRate") as RefComboBox;
        RefComboBox ref8 = WebVoucher1.FindControl("IsSale") as RefComboBox;
        RefComboBox ref9 = WebVoucher1.FindControl("IsMadeSelf") as RefComboBox;
        RefComboBox ref10 = WebVoucher1.FindControl("IsMadeRequest") as RefComboBox;
        RefComboBox ref11 = WebVoucher1.FindControl("IsPurchase") as RefComboBox;
        RefComboBox ref12 = WebVoucher1.FindControl("IsMaterial") as RefComboBox;
        RefComboBox ref13 = WebVoucher1.FindControl("IsPhantom") as RefComboBox;
        RefComboBox ref14 = WebVoucher1.FindControl("IsSuite") as RefComboBox;
        RefComboBox ref15 = WebVoucher1.FindControl("IsNew") as RefComboBox;
        RefComboBox ref16 = WebVoucher1.FindControl("isLaborCost") as RefComboBox;
        RefComboBox ref17 = WebVoucher1.FindControl("batchRunNumber") as RefComboBox;
        RefComboBox ref18 = WebVoucher1.FindControl("IsFreeItemUsed") as RefComboBox;
        RefComboBox ref19 = WebVoucher1.FindControl("IsFreeItemMustInput") as RefComboBox;  


        if (ref1 != null)
        {
            // Only enabled leaf classes are offered, so records can be moved only into end-node
            // classes.
            ref1.DropDownWhere = "InventoryClassDTO.Disabled = 0 and InventoryClassDTO.isEndNode = 1";
            ref1.RefAddPageWidth = "410px";
            ref1.RefAddPageHeight = "360px";
            ref1.AllowAdd = false;
            //不允许编辑
            LabelControlInfo t1 = vh.Voucher.FindLabelControl("InventoryClass");
            t1.SetFieldValue("AllowEditColumn", false);
            ref1.AllowColumnSet = false;
            ref1.AllowFilterSet = false;
        }

        if (ref2 != null)
        {
            ref2.ShowEmptyRow = true;
            //不允许编辑
            LabelControlInfo t2 = vh.Voucher.FindLabelControl("ProductInfo");
            t2.SetFieldValue("AllowEditColumn", false);
            ref2.AllowColumnSet = false;
            ref2.AllowFilterSet = false;
        }
        
        // The row-permission fragment is appended after " AND ", so the drop-down lists only
        // enabled warehouses that the current user may see.
        string tempSqlw = privilegeManager.GetRowAuthSql("WarehouseDTO");
        if (ref3 != null)
        {
            ref3.DropDownWhere = "WarehouseDTO.Disabled = 0 AND " + tempSqlw;
            ref3.RefAddPageWidth = "410px";
            ref3.RefAddPageHeight = "425px";
            ref3.AllowAdd = false;
            //不允许编辑
            LabelControlInfo t3 = vh.Voucher.FindLabelControl("Warehouse");
            t3.SetFieldValue("AllowEditColumn", false);
            ref3.AllowColumnSet = false;
            ref3.AllowFilterSet = false;
        }

        string tempSqlp = privilegeManager.GetRowAuthSql("PartnerDTO");
        if (ref4 != null)
        {
            ref4.DropDownWhere = "PartnerDTO.Disabled = 0 and (PartnerDTO.PartnerType.Code='00' or PartnerDTO.PartnerType.Code='02') and " + tempSqlp;
            // RefWhere holds a PartnerClassDTO condition and a PartnerDTO condition separated by a
            // colon; the second repeats the drop-down filter, so the reference page and the
            // drop-down list the same partners.
            ref4.RefWhere = "PartnerClassDTO.Disabled = 0"
                          + ":PartnerDTO.Disabled = 0 and (PartnerDTO.PartnerType.Code='00' or PartnerDTO.PartnerType.Code='02') and " + tempSqlp;
            ref4.RefDataSource = "PartnerDTO";
            ref4.RefContinuumSelectButtonVisible = false;
            ref4.AllowAdd = false;

            //不允许编辑
            LabelControlInfo t4 = vh.Voucher.FindLabelControl("Partner");
            t4.SetFieldValue("AllowEditColumn", false);
            ref4.AllowColumnSet = false;
            ref4.AllowFilterSet = false;
        }

        string tempSql = privilegeManager.GetRowAuthSql("BarCodeSolutionDTO");
        if (ref5 != null)
        {
            ref5.RefContinuumSelectButtonVisible = false;
            ref5.AllowAdd = false;
            //不允许编辑
            LabelControlInfo t5 = vh.Voucher.FindLabelControl("BarCodeSolution");
            t5.SetFieldValue("AllowEditColumn", false);
            ref5.AllowColumnSet = false;
            ref5.AllowFilterSet = false;
        }
        if (ref6 != null)
        {
            ref6.RefDataSource = "BaseRefInvLocationDTO";
            ref6.RefContinuumSelectButtonVisible = false;
            string tempSqlw1 = privilegeManager.GetRowAuthSql("WarehouseDTO");
            // The warehouse permission fragment is rewritten to test InvLocationDTO.IDWarehouse
            // instead of WarehouseDTO.ID, so a location is listed only when its warehouse passes
            // the user's permission; a fragment "WarehouseDTO.ID in (...)" becomes
            // "InvLocationDTO.IDWarehouse in (...)".
            string temptemp = tempSqlw.Replace("WarehouseDTO.ID", "InvLocationDTO.IDWarehouse");
            ref6.DropDownWhere = "InvLocationDTO.Disabled = 0 and " + temptemp;
            ref6.AllowAdd = false;
            //不允许编辑
            LabelControlInfo t6 = vh.Voucher.FindLabelControl("InvLocation");
            t6.SetFieldValue("AllowEditColumn", false);
            ref6.AllowColumnSet = false;
            ref6.AllowFilterSet = false;
        }

        // The remaining combo boxes only gain an empty first row, so the user can pick no value;
        // TransAtt and CheckCompletedForAtt treat that empty value as not set.
        if (ref7 != null)
        {
            ref7.ShowEmptyRow = true;
        }
        if (ref8 != null)
        {
            ref8.ShowEmptyRow = true;
        }
        if (ref9 != null)
        {
            ref9.ShowEmptyRow = true;
        }
        if (ref10 != null)
        {
            ref10.ShowEmptyRow = true;
        }
        if (ref11 != null)
        {
            ref11.ShowEmptyRow = true;
        }
        if (ref12 != null)
        {
            ref12.ShowEmptyRow = true;
        }
        if (ref13 != null)
        {
            ref13.ShowEmptyRow = true;
        }
        if (ref14 != null)
        {
            ref14.ShowEmptyRow = true;
        }
        if (ref15 != null)
        {
            ref15.ShowEmptyRow = true;
        }
        if (ref16 != null)
        {
            ref16.ShowEmptyRow = true;
        }
        if (ref17 != null)
        {
            ref17.ShowEmptyRow = true;
        }
        if (ref18 != null)
        {
            ref18.ShowEmptyRow = true;
        }
        if (ref19 != null)
        {
            ref19.ShowEmptyRow = true;
        }
    }
    #endregion

    #region

    /// <summary>
    /// 检查是否要检测计算引起的Exception
    /// </summary>
    /// <returns></returns>
    protected bool CheckCalcError()
    {
        // Returns false in one case only: the chosen item is one of the nine numeric items that
        // CheckParaCompleted routes through CheckCompletedForFormula, the Formula value is the
        // identifier GetFormulaValue treats as division, and UpdateValueDecimal parses to zero.
        // Every other combination returns true.
        bool resultCode = false;
        if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper().Equals("CE14E05B-9010-4C83-9B1A-CD047D11A76E")
            || WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper().Equals("4C9B6BCD-AC91-44BD-B8EC-DE97910A1192")
            || WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper().Equals("5016945A-DCC0-47CA-B888-BB40DEAD8E0E")
            || WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper().Equals("2C64C18F-E142-47E7-8B2F-65508DEC90EA")
            || WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper().Equals("92445B0A-93EC-4539-8265-DFE4C34247DE")
            || WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper().Equals("40009985-40F1-4FDC-B20B-274C03E922DD")
            || WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper().Equals("376696F9-5D4F-4A6A-9111-A43500EEBBEE")
            || WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper().Equals("D8523BCA-B14C-42BB-8F71-9ACBB6A49740")
            || WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper().Equals("ECB9A9E1-A918-4E00-B13A-1CBF4C214F66"))
        {
            // decimal.Parse throws FormatException when the value is empty or not numeric.
            // Example: "0" sets decimalValue to 0 and returns false, while "2.5" falls through to
            // true.
            if (WebVoucher1.getLabelControlByID("Formula").Value.ToString().ToUpper() == "7B092F5F-583A-46BE-924A-112DB0B16E6E")
            {
                decimalValue = decimal.Parse(WebVoucher1.getLabelControlByID("UpdateValueDecimal").Value.ToString());
                if (decimalValue == 0 && decimalValue != null)
                {
                    return resultCode;
                }
            }
        }
        return true;
    }
    #endregion
    private void SimpleSearchButton_Click(object sender, EventArgs e)
    {
        // Alert texts are loaded from the AA resource set before any check, so each early return
        // can show one.
        String sSqlFrom = GetGlobalResourceObject("AA", "InventoryBatchUpdateError01").ToString();
        String sSqlWhere = GetGlobalResourceObject("AA", "InventoryBatchUpdateError02").ToString();
        string msgNoPar = GetGlobalResourceObject("AA", "PartnerBatchUpdateError03").ToString();//传入参数的值不完整
        string msgErrCal = GetGlobalResourceObject("AA", "PartnerBatchUpdateError04").ToString();//有除法的时候，被除数不能为0
        // CheckParaCompleted must run first: besides validating, it fills UpdateItemName,
        // TargetValue and the formula fields that the rest of this handler reads.
        bool RetMsgPar = CheckParaCompleted();
        if (!RetMsgPar)
        {
            // Every alert registers under the key "eee"; each path registers one script and then
            // returns, so no alert is dropped as a duplicate key.
            ClientScript.RegisterStartupScript(GetType(), "eee", "MessageBox.Alert('d','" + sSqlFrom + "',DisableGIF());", true);
            RefComboBox updItem = WebVoucher1.FindControl("UpdateItem") as RefComboBox;
            if (updItem != null)
            {
                // Clearing UpdateItem after a rejection sends the form back with no item chosen.
                updItem.Value = "";
            }
            return;
        }
        //检查错误，防止后面出现运行时的错误
        bool RetMsgErr = CheckCalcError();
        if (!RetMsgErr)
        {
            ClientScript.RegisterStartupScript(GetType(), "eee", "MessageBox.Alert('d','" + msgNoPar + "',DisableGIF());", true);
            RefComboBox updItem = WebVoucher1.FindControl("UpdateItem") as RefComboBox;
            if (updItem != null)
            {
                updItem.Value = "";
            }
            return;
        }


        // Fetched once so the later exit paths can clear UpdateItem.
        RefComboBox currentUpdateItem = WebVoucher1.FindControl("UpdateItem") as RefComboBox;

        if (UpdateItemName.ToLower().Contains("userfreeitem"))
        {
            // TargetValue here is the three-entry "used,mustInput,0" string built by
            // CheckCompletedForFreeItem, so indexes 0 and 1 exist. Example: "0,1,0" is rejected,
            // while "1,1,0" and "1,,0" pass.
            string[] s = TargetValue.Split(",".ToCharArray());
            if ((s[0] == "0") && (s[1] == "1"))// 是否启用为false，必输项为true的情况，不符合逻辑，提示用户，不要修改
            {
                ClientScript.RegisterStartupScript(GetType(), "eee", "MessageBox.Alert('d','" + GetGlobalResourceObject("AA", "AA11119").ToString() + "',DisableGIF());", true);
                if (currentUpdateItem != null)
                {
                    currentUpdateItem.Value = "";
                }
                return;
            }
        }
        string Msgresult = GetGlobalResourceObject("AA", "BatchUpdateOK").ToString();
        // The user ID from the session UserInfo keys both session entries read below.
        UserInfo obUser = System.Web.HttpContext.Current.Session["UserInfo"] as UserInfo;

        string selSql = string.Empty;

        RadioButton rbtnAll = WebVoucher1.FindControl("rbtnUpdateSelected") as RadioButton;
        // When rbtnUpdateSelected is checked, only the IDs stored in session are updated;
        // otherwise the stored full-list condition or the current search condition is used.
        if (rbtnAll.Checked == true)
        {
            if (Session["SelectedList_AA1022" + obUser.UserID] == null || string.IsNullOrEmpty(Session["SelectedList_AA1022" + obUser.UserID].ToString()))
            {
                ClientScript.RegisterStartupScript(GetType(), "eee", "MessageBox.Alert('d','" + GetGlobalResourceObject("AA", "AA_BatchUpdate_NotSelectData").ToString() + "',DisableGIF());", true);
                if (currentUpdateItem != null)
                {
                    currentUpdateItem.Value = "";
                }
                return;
            }
            string selectSql = Session["SelectedList_AA1022" + obUser.UserID].ToString();

            // Stored IDs are separated by '|', and each is quoted with its single quotes doubled
            // before the trailing comma is trimmed. Example: "a|b'c" becomes " InventoryDTO.ID
            // IN('a','b''c') ".
            string[] selections = selectSql.Split("|".ToCharArray());
            string sqlID = ""; //id集合
            foreach (string sqlG in selections)
            {
                sqlID = sqlID + "'" + sqlG.Replace("'", "''") + "',";
            }
            sqlID = sqlID.TrimEnd(",".ToCharArray());
            selSql = " InventoryDTO.ID IN(" + sqlID + ") ";
        }
        else
        {
            // A where clause saved under the "_All" key wins; without it the InventoryList
            // tab-page search SQL is used.
            if (Session["SelectedList_AA1022" + obUser.UserID + "_All"] != null && !string.IsNullOrEmpty(Session["SelectedList_AA1022" + obUser.UserID + "_All"].ToString()))
            {
                selSql = Session["SelectedList_AA1022" + obUser.UserID + "_All"].ToString();
            }
            else
            {
                selSql = SearchControlManager.GetSeachSql("InventoryList", SearchStyle.TabPageSearch);
            }
            string inventorySql = privilegeManager.GetRowAuthSql("InventoryDTO");
            // The inventory row-permission fragment is prefixed, so this branch updates only
            // records the user may see.
            selSql = inventorySql + " and " + selSql;
        }

        if (UpdateItemName.Equals("IdInventoryClass"))
        {
            // For a class change, records already in the target class are excluded; the target ID
            // has its quotes doubled before it is embedded.
            selSql = "InventoryDTO.IdInventoryClass <> '" + TargetValue.Replace("'", "''") + "' and " + selSql;
        }

        IUpdateValidate masterDAOUpdateValidate = ServiceFactory.getService(typeof(IUpdateValidate)) as IUpdateValidate;
        UFTable[] retDs = null;
        try
        {
            // Validate returns tables that are used by position: rows in retDs[0] are passed to
            // Update and counted as valid, and rows in retDs[1] carry Name, ErrorCode and
            // OperatingValue for the error list.
            retDs = masterDAOUpdateValidate.Validate(new InventoryDTO(), UpdateItemName, TargetValue, selSql, "AA_Inventory");
        }
        catch (Ufida.T.EAP.ErrorInfo.BusinessException emx)//存货多属性值查不到抛异常处理
        {
            // On a BusinessException the error code is formatted into the message and Update is
            // never reached; the alert gets the WindowsClose callback.
            string ex = emx.ErrorCode.ToString();
            Msgresult = string.Format(GetGlobalResourceObject("AA", "AA_InventoryAttribute_TooMuch").ToString(), ex);
            Msgresult = Msgresult.Replace("\\", @"\\").Replace("'", @"\'").Replace("\"", "\\\"");
            ClientScript.RegisterStartupScript(GetType(), "eee", "MessageBox.Alert('d','" + Msgresult + "',WindowsClose);", true);
            return;
        }

        // Only the rows that Validate returned in its first table are written.
        masterDAOUpdateValidate.Update(UpdateItemName, TargetValue, retDs[0], "AA_Inventory");

        if (retDs[1].Count > 0)
        {
            // With failures, the message gives both counts and then one line per failed row.
            // Example: 8 valid and 2 failed rows produce the summary followed by two
            // "[name]：error" lines.
            Msgresult = string.Format(GetGlobalResourceObject("AA", "AA_BatchUpdate_Result").ToString(), retDs[0].Count.ToString(), retDs[1].Count.ToString()) + "<br/>";
            Msgresult = Msgresult + GetGlobalResourceObject("AA", "AA_BatchUpdate_ErrorListTitle").ToString() + "<br/>";
            foreach (DataRow dr in retDs[1])
            {
                // The row name is HTML-encoded, and the resource text keyed by ErrorCode has its
                // {0} replaced with the row's OperatingValue.
                Msgresult = Msgresult + "[" + HttpUtility.HtmlEncode(dr["Name"].ToString()) + "]：" + GetGlobalResourceObject("AA", dr["ErrorCode"].ToString()).ToString().Replace("{0}", (dr["OperatingValue"]).ToString()) + "<br/>";
            }
        }
        else if (retDs[0].Count == 0)
        {
            // With no failures and no valid rows, the no-data text replaces the default success
            // text; in every other case the success text stays.
            Msgresult = GetGlobalResourceObject("AA", "AA_BatchUpdate_NoData").ToString();
        }
        // Backslashes are escaped first, then single and double quotes, so the message can sit
        // inside the '...' JavaScript literal without doubling the backslashes just added.
        // Example: a\b'c becomes a\\b\'c.
        Msgresult = Msgresult.Replace("\\", @"\\").Replace("'", @"\'").Replace("\"", "\\\"");
        ClientScript.RegisterStartupScript(GetType(), "eee", "MessageBox.Alert('d','" + Msgresult + "',WindowsClose);", true);
        if (currentUpdateItem != null)
        {
            currentUpdateItem.Value = "";
        }
    }



    /// <summary>
    /// 将参照转化为TRUE FALSE，如果参照为空或者未定义返回原有值
    /// </summary>
    /// <param name="current"></param>
    /// <param name="para"></param>
    /// <returns></returns>
    protected bool TransAtt(bool current, string para)
    {
        // Returns current unless para matches one of two fixed identifiers, compared upper-cased:
        // the first gives true and the second false. An empty para keeps current.
        bool bRstVale;
        bRstVale = current;
        if (para.ToUpper() == "F19C8E7B-0D70-40E3-A2F1-0F3FF721E68D") { bRstVale = true; }
        else if (para.ToUpper() == "173A2E13-4AD6-4E53-8F97-495BA4117512") { bRstVale = false; }
        return bRstVale;
    }

    /// <summary>
    /// 将参照转化为1 0，如果参照为空值或未定义返回空值""
    /// </summary>
    /// <param name="para"></param>
    /// <returns></returns>
    string TransAtt(string para)
    {
        // Maps the same two identifiers to "1" and "0"; any other value, empty included, gives "",
        // which leaves an empty slot in the comma-separated TargetValue lists.
        string sRstVale;
        sRstVale = "";
        if (para.ToUpper() == "F19C8E7B-0D70-40E3-A2F1-0F3FF721E68D") { sRstVale = "1"; }
        else if (para.ToUpper() == "173A2E13-4AD6-4E53-8F97-495BA4117512") { sRstVale = "0"; }
        return sRstVale;
    }

    /// <summary>
    /// The starting value is current converted to bool, with nonzero meaning true, and the
    /// identifiers then override it as in TransAtt. Example: current 5 with an empty para returns
    /// true.
    /// </summary>
    protected bool TransAtt2(byte current, string para)
    {
        bool bRstVale;
        bRstVale = (current == 0 ) ? false : true ;//转换是为确保一定会有值返回
        if (para.ToUpper() == "F19C8E7B-0D70-40E3-A2F1-0F3FF721E68D") { bRstVale = true; }
        else if (para.ToUpper() == "173A2E13-4AD6-4E53-8F97-495BA4117512") { bRstVale = false; }
        return bRstVale;
    }

    /// <summary>
    /// Gives the same "1", "0" or "" results as TransAtt(string).
    /// </summary>
    string TransAtt2(string para)
    {
        string sRstVale;
        sRstVale = "";
        if (para.ToUpper() == "F19C8E7B-0D70-40E3-A2F1-0F3FF721E68D") { sRstVale = "1"; }
        else if (para.ToUpper() == "173A2E13-4AD6-4E53-8F97-495BA4117512") { sRstVale = "0"; }
        return sRstVale;
    }
    /// <summary>
    /// Only the false identifier overrides here, so the true identifier keeps the byte-derived
    /// value. Example: current 0 with the true identifier still returns false.
    /// </summary>
    protected bool TransAtt3(byte current, string para)
    {
        bool bRstVale;
        bRstVale = (current == 0 ) ? false : true ;
        if (para.ToUpper() == "173A2E13-4AD6-4E53-8F97-495BA4117512") { bRstVale = false; }
        return bRstVale;
    }


    /// <summary>
    /// 根据公式的类型得到公式计算的结果
    /// </summary>
    /// <param name="currentValue"></param>
    /// <returns></returns>
    protected decimal? GetFormulaValue(decimal? currentValue)
    {
        // A null current value counts as 0, and formulaId selects add, subtract, multiply, divide
        // or assign, with decimalValue as the operand; an unmatched formulaId returns 0. Example:
        // current 10 and decimalValue 3 give 13, 7, 30, about 3.33, or 3. A decimalValue of 0
        // makes division throw DivideByZeroException, and a null decimalValue makes each
        // arithmetic result null.
        decimal? newValue = 0;
        if (currentValue == null)
        {
            currentValue = 0;
        }
        if (formulaId.ToUpper() == "6D9F8504-785B-48DC-A16D-1BF25054AA7F")
        {
            newValue = currentValue + decimalValue;
        }
        else if (formulaId.ToUpper() == "4049CFA9-0886-40A6-8181-36C518DB907D")
        {
            newValue = currentValue - decimalValue;
        }
        else if (formulaId.ToUpper() == "4BED1816-2621-4BF0-ABAB-DBA597BD6A21")
        {
            newValue = currentValue * decimalValue;
        }
        else if (formulaId.ToUpper() == "7B092F5F-583A-46BE-924A-112DB0B16E6E")
        {
            newValue = currentValue / decimalValue;
        }
        else if (formulaId.ToUpper() == "93437A04-FC7D-49CE-B0AF-542A64E1237A")
        {
            newValue = decimalValue;
        }
        return newValue;
    }

    /// <summary>
    /// 根据公式的类型和值得到公式和值的字符串
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    protected string GetFormulaValue(string value)
    {
        // Prefixes the value with the operator sign that matches formulaId. Example: "5" with the
        // multiply identifier becomes "*5"; an unmatched formulaId returns the value with no sign.
        string temp;
        temp = value.ToString();
        if (formulaId.ToUpper() == "6D9F8504-785B-48DC-A16D-1BF25054AA7F")
        {
            temp = "+" + value.ToString();
        }
        else if (formulaId.ToUpper() == "4049CFA9-0886-40A6-8181-36C518DB907D")
        {
            temp = "-" + value.ToString();
        }
        else if (formulaId.ToUpper() == "4BED1816-2621-4BF0-ABAB-DBA597BD6A21")
        {
            temp = "*" + value.ToString();
        }
        else if (formulaId.ToUpper() == "7B092F5F-583A-46BE-924A-112DB0B16E6E")
        {
            temp = "/" + value.ToString();
        }
        else if (formulaId.ToUpper() == "93437A04-FC7D-49CE-B0AF-542A64E1237A")
        {
            temp = "=" + value.ToString();
        }
        return temp;
    }

    #region

    /// <summary>
    /// 判断Item列表中操作是否完整
    /// </summary>
    /// <param name="Itemstr"></param>
    /// <param name="UpdateItemName"></param>
    /// <param name="TargetValue"></param>
    /// <returns></returns>
    private bool CheckCompletedForItem(int ItemNum, string ItemName, string CtlID, string ctlType, bool IsCheckNull)
    {
        // Name and number are stored before the empty check, so a false result still leaves them
        // set for this request.
        UpdateItemNum = ItemNum;
        UpdateItemName = ItemName;
        // With IsCheckNull false an empty value passes and is sent as the target; for example an
        // empty Warehouse combo yields TargetValue "".
        if (IsCheckNull && WebVoucher1.getLabelControlByID(CtlID).Value.ToString() == "")
        {
            return false;
        }
        // ctlType is compared upper-cased, so "ref" and "REF" select the same branch.
        if (ctlType.ToUpper() == "REF")
        {
            RefId = WebVoucher1.getLabelControlByID(CtlID).Value.ToString();
        }
        else if (ctlType.ToUpper() == "ENUM" || ctlType.ToUpper() == "CHECKBOX")
        {
            EnumItemId = WebVoucher1.getLabelControlByID(CtlID).Value.ToString();
        }
        else if (ctlType.ToUpper() == "TEXT")
        {
            text = WebVoucher1.getLabelControlByID(CtlID).Value.ToString();
        }
        if (ctlType.ToUpper() == "CHECKBOX")
        {
            // A checkbox item sends "1" only when the control holds the identifier that TransAtt
            // maps to true; any other value, empty included, sends "0".
            TargetValue = EnumItemId.ToUpper() == "F19C8E7B-0D70-40E3-A2F1-0F3FF721E68D" ? "1" : "0";
        }
        else
        {
            TargetValue = WebVoucher1.getLabelControlByID(CtlID).Value.ToString();
        }
        return true;
    }
    #endregion

    #region

    /// <summary>
    /// 公式的相关计算
    /// </summary>
    /// <returns></returns>
    private bool CheckCompletedForFormula(int ItemNum, string ItemName, bool IsCheckNull)
    {
        //ItemName可能为空，如果为空则引用已经的ItemName
        if (!string.IsNullOrEmpty(ItemName))
        {
            // Callers that pass an empty name set UpdateItemNum and UpdateItemName themselves just
            // before the call.
            UpdateItemNum = ItemNum;
            UpdateItemName = ItemName;
        }

        // With IsCheckNull true a null value fails; with false a null value is allowed only for
        // the assignment formula.
        if (IsCheckNull)
        {
            if (WebVoucher1.getLabelControlByID("UpdateValueDecimal").Value == null)
            {
                return false;
            }

            // decimal.Parse throws on non-numeric text, so the control must hold a number by this
            // point.
            decimalValue = decimal.Parse(WebVoucher1.getLabelControlByID("UpdateValueDecimal").Value.ToString());
            if (WebVoucher1.getLabelControlByID("Formula").Value.ToString() == null)
            {
                return false;
            }

            formulaId = WebVoucher1.getLabelControlByID("Formula").Value.ToString().ToUpper();
            // The target joins operator and operand; for example the add identifier with 5 gives
            // "+5".
            TargetValue = GetFormulaValue(decimalValue.ToString());
        }
        else
        {
            formulaId = WebVoucher1.getLabelControlByID("Formula").Value.ToString().ToUpper();
            if (WebVoucher1.getLabelControlByID("UpdateValueDecimal").Value == null)
            {
                if (formulaId != "93437A04-FC7D-49CE-B0AF-542A64E1237A")
                {
                    return false;
                }
                else
                {
                    // A null decimalValue prints as an empty string, so TargetValue becomes just
                    // "=".
                    decimalValue = null;
                }
            }
            else
            {
                decimalValue = decimal.Parse(WebVoucher1.getLabelControlByID("UpdateValueDecimal").Value.ToString());
            }
            TargetValue = GetFormulaValue(decimalValue.ToString());
        }

        return true;
    }
    #endregion
    #region

    /// <summary>
    /// 业务选项查值
    /// </summary>
    /// <param name="ItemNum"></param>
    private void CheckCompletedForOneFreeItem(int ItemNum, string itemIndex)
    {
        UpdateItemNum = ItemNum;

        // Builds the three column names of one free item from its index; index "3" gives
        // userfreeitem3, mustinputfreeitem3 and controlRangeFreeitem3.
        FreeItemName = "userfreeitem" + itemIndex;
        MustInputName = "mustinputfreeitem" + itemIndex;
        ControlRangeName = "controlRangeFreeitem" + itemIndex;
    }

    private bool CheckCompletedForFreeItem()
    {
        // Maps the ten free-item identifiers to indexes 0 to 9 and item numbers 20 to 29; with no
        // match the name fields keep their earlier values, which start empty on each request.
        if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "1665ABC8-82B8-4003-A955-2F8C4D01D893")
        {
            CheckCompletedForOneFreeItem(20, "0");
        }
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "33E6E4F9-CC86-48DB-9C6B-1454C0AEDC40")
        {
            CheckCompletedForOneFreeItem(21, "1");
        }
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "D01FD9C0-C799-4878-926E-407460DA3932")
        {
            CheckCompletedForOneFreeItem(22, "2");
        }
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "FF638726-685A-44DE-8D3B-5D75248A36AA")
        {
            CheckCompletedForOneFreeItem(23, "3");
        }
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "05AA33B6-7615-4755-98A2-1946BC6DAF69")
        {
            CheckCompletedForOneFreeItem(24, "4");
        }
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "4149BD04-C951-481D-B623-57FB6BFC2CA9")
        {
            CheckCompletedForOneFreeItem(25, "5");
        }
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "7CA783A6-58D1-4034-BEC1-BC0463E0451B")
        {
            CheckCompletedForOneFreeItem(26, "6");
        }
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "B0A2DFFB-B0E4-4CA9-A120-C198E33A6858")
        {
            CheckCompletedForOneFreeItem(27, "7");
        }
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "F97D02DD-209C-4A34-AB72-19AE516BA2AD")
        {
            CheckCompletedForOneFreeItem(28, "8");
        }
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "460F00AB-C01E-4005-A7A0-6E498984FC1B")
        {
            CheckCompletedForOneFreeItem(29, "9");
        }
        IsUsedId = WebVoucher1.getLabelControlByID("IsFreeItemUsed").Value.ToString();
        MustInputId = WebVoucher1.getLabelControlByID("IsFreeItemMustInput").Value.ToString();
        // Three columns are updated together, and the third value is the fixed "0". Example: used
        // set to the true identifier and must-input left empty gives TargetValue "1,,0".
        UpdateItemName = FreeItemName + "," + MustInputName + "," + ControlRangeName;
        TargetValue = TransAtt(IsUsedId) + "," + TransAtt(MustInputId) + ",0";
        // Returns true in every case; the click handler later rejects the "0,1" combination.
        return true;
    }

    private bool CheckCompletedForAtt()
    {
        UpdateItemNum = 1;
        // Seven columns are updated together, and their values in TargetValue follow the same
        // order, so the n-th entry pairs with the n-th name.
        UpdateItemName = "IsSale,IsMadeSelf,IsMadeRequest,IsPurchase,IsMaterial,IsLaborCost,IsSuite";
        AttSelf = WebVoucher1.getLabelControlByID("IsMadeSelf").Value.ToString();
        AttReq = WebVoucher1.getLabelControlByID("IsMadeRequest").Value.ToString();
        AttPur = WebVoucher1.getLabelControlByID("IsPurchase").Value.ToString();
        AttMat = WebVoucher1.getLabelControlByID("IsMaterial").Value.ToString();
        AttSale = WebVoucher1.getLabelControlByID("IsSale").Value.ToString();
        AttPhantom = WebVoucher1.getLabelControlByID("IsPhantom").Value.ToString();
        AttLabor = WebVoucher1.getLabelControlByID("IsLaborCost").Value.ToString();
        AttSuite = WebVoucher1.getLabelControlByID("IsSuite").Value.ToString();
        // The request counts as incomplete only when all eight controls are empty; otherwise each
        // empty one becomes a "" entry.
        if (AttSelf == "" && AttReq == "" && AttPur == "" && AttMat == "" && AttSale == "" && AttPhantom == "" && AttLabor == "" && AttSuite == "")
        {
            return false;
        }

        // Example: IsSale set to the true identifier, IsPurchase set to the false identifier and
        // the rest empty give "1,,,0,,,".
        TargetValue = TransAtt(AttSale) + "," + TransAtt(AttSelf) + "," + TransAtt(AttReq) + "," + TransAtt(AttPur) + "," + TransAtt(AttMat) + "," + TransAtt(AttLabor) + "," + TransAtt(AttSuite);
        return true;
    }

    #endregion

    #region
    protected bool CheckParaCompleted()
    {
        // Dispatches on the UpdateItem identifier, compared upper-cased, to the reader for that
        // item; an empty UpdateItem returns false.
        bool IsValid = false;
        if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString() == "")
        {
            return IsValid;
        }
        //存货分类
        if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "486E6221-F12F-45CB-9B4F-E3E3E15C20A5")
        {
            return CheckCompletedForItem(0, "IdInventoryClass", "InventoryClass", "ref", true);
        }
        //属性相关
        if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "CFE5E7C2-3D8E-4DCA-A57D-0641E9A7FC95")
        {
            return CheckCompletedForAtt();
        }
        //规格型号
        if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "23B65099-5CED-4E77-8740-6D40CD621D97")
        {
            // This branch sets its fields directly and falls through to the final return true, so
            // an empty specification is accepted.
            UpdateItemNum = 3;
            UpdateItemName = "Specification";
            text = WebVoucher1.getLabelControlByID("Specification").Value.ToString();
            TargetValue = WebVoucher1.getLabelControlByID("Specification").Value.ToString();
        }
        //商品类型
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "7E571D3D-8F2C-458D-A425-1AC7FC27C6DC")
        {
            // ProductInfo, TaxRate, IdWarehouse, IdInvLocation, IdPartner and PickBatchMethod pass
            // IsCheckNull false, so an empty selection is sent as the target value.
            return CheckCompletedForItem(4, "ProductInfo", "ProductInfo", "enum", false);
        }
        //是否增值税
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "E9C07ECF-FC66-4AF2-BC62-EC3B92EFB7AE")
        {
            return CheckCompletedForItem(5, "TaxRate", "TaxRate", "enum", false);
        }
        //计价方式
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "A959D488-9EB3-48F6-BB16-1714444F6237")
        {
            return CheckCompletedForItem(6, "ValueType", "ValueType", "enum", true);
        }
        //禁用
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "087E2E2A-BD20-4854-AD78-6B1F4D9C3DAC")
        {
            return CheckCompletedForItem(7, "Disabled", "EnumDisabled", "checkbox", true);
        }
        //最低库存，最高库存，安全库存时
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "CE14E05B-9010-4C83-9B1A-CD047D11A76E"
            || WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "4C9B6BCD-AC91-44BD-B8EC-DE97910A1192"
            || WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "5016945A-DCC0-47CA-B888-BB40DEAD8E0E"
            || WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "376696F9-5D4F-4A6A-9111-A43500EEBBEE")
        {
            // The four stock and cost items only set the name and number here;
            // CheckCompletedForFormula is then called with an empty name, so it keeps them.
            if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "CE14E05B-9010-4C83-9B1A-CD047D11A76E")
            {
                UpdateItemNum = 8;
                UpdateItemName = "LowQuantity";
            }
            else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "4C9B6BCD-AC91-44BD-B8EC-DE97910A1192")
            {
                UpdateItemNum = 9;
                UpdateItemName = "TopQuantity";
            }
            else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "376696F9-5D4F-4A6A-9111-A43500EEBBEE")
            {
                UpdateItemNum = 39;
                UpdateItemName = "InvSCost";
            }
            else
            {
                UpdateItemNum = 10;
                UpdateItemName = "SafeQuantity";
            }
            return CheckCompletedForFormula(0, "", true);
        }
        //默认仓库
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "E2DDDA9A-B07A-4063-870E-233DF7480299")
        {
            return CheckCompletedForItem(11, "IdWarehouse", "Warehouse", "ref", false);
        }
        //默认货位
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "B2924175-F190-4528-874A-190E2F437A46")
        {
            return CheckCompletedForItem(12, "IdInvLocation", "InvLocation", "ref", false);
        }
        //是否批次管理和保质期管理
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "6557D1B9-4F8F-4B5D-8370-9E4223648FD5"
            || WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "F972B58F-A28B-4EAB-BBF6-2C21ED20A8EB")
        {
            // IsBatch and IsQualityPeriod read the same EnumDisabled control as Disabled.
            if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "6557D1B9-4F8F-4B5D-8370-9E4223648FD5")
            {
                return CheckCompletedForItem(13, "IsBatch", "EnumDisabled", "checkbox", true);
            }
            else
            {
                return CheckCompletedForItem(14, "IsQualityPeriod", "EnumDisabled", "checkbox", true);
            }
        }
        //供应商
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "5AE5B272-4F84-4756-8140-E854FE018672")
        {
            return CheckCompletedForItem(15, "IdPartner", "Partner", "ref", false);
        }//当为条码方案时
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "FB14A0CD-EBDF-4EC6-967A-B2DBEB90F10A")
        {
            return CheckCompletedForItem(36, "IdBarCodeSolution", "BarCodeSolution", "ref", true);
        }
        //当更新参数为 采购批量/生产批量/领料量时
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "2C64C18F-E142-47E7-8B2F-65508DEC90EA"
        || WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "92445B0A-93EC-4539-8265-DFE4C34247DE"
        || WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "40009985-40F1-4FDC-B20B-274C03E922DD")
        {
            if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "2C64C18F-E142-47E7-8B2F-65508DEC90EA")
            {
                UpdateItemNum = 16;
                UpdateItemName = "ProcureBatch";
            }
            else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "92445B0A-93EC-4539-8265-DFE4C34247DE")
            {
                UpdateItemNum = 17;
                UpdateItemName = "ProduceBatch";
            }
            else
            {
                UpdateItemNum = 18;
                UpdateItemName = "PickBatch";
            }
            return CheckCompletedForFormula(0, "", true);
        }
        //领料批则为 取得领料批的方法
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "3DF92942-51F1-4E3C-A7CE-701A576572CA")
        {
            return CheckCompletedForItem(19, "PickBatchMethod", "PickBatchMethod", "enum", false);
        }
        //自由项0到9
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "1665ABC8-82B8-4003-A955-2F8C4D01D893"
            || WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "33E6E4F9-CC86-48DB-9C6B-1454C0AEDC40"
            || WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "D01FD9C0-C799-4878-926E-407460DA3932"
            || WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "FF638726-685A-44DE-8D3B-5D75248A36AA"
            || WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "05AA33B6-7615-4755-98A2-1946BC6DAF69"
            || WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "4149BD04-C951-481D-B623-57FB6BFC2CA9"
            || WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "7CA783A6-58D1-4034-BEC1-BC0463E0451B"
            || WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "B0A2DFFB-B0E4-4CA9-A120-C198E33A6858"
            || WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "F97D02DD-209C-4A34-AB72-19AE516BA2AD"
            || WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "460F00AB-C01E-4005-A7A0-6E498984FC1B")
        {
            // The free-item result is not returned; the branch falls through to return true.
            CheckCompletedForFreeItem();
        }
        //生产批次号规则
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "66E84708-BA47-43A2-8657-C2957FC1BDB6")
        {
            return CheckCompletedForItem(30, "BatchRunNumber", "BatchRunNumber", "text", true);
        }
        //市场区
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "DD0B1DE8-F513-4FA1-816F-6797770E1127")
        {
            return CheckCompletedForItem(31, "IdMarketingOrgan", "MarketingOrgan", "ref", true);
        }
        //新产品
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "58F7344B-0A1C-4893-8B6C-8646DCF9B768")
        {
            return CheckCompletedForItem(32, "IsNew", "IsNew", "checkbox", true);
        }
        //称重
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "CEB8935E-7044-4C11-8233-DDFB8F0C0E23")
        {
            return CheckCompletedForItem(36, "IsWeigh", "IsWeigh", "checkbox", true);
        }
        //建档
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "B97D7A5F-2152-471E-87C2-483A70BD2527")
        {
            return CheckCompletedForItem(33, "MadeRecordDate", "MadeRecordDate", "ref", true);
        }
        //描述
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "F520E85A-3A28-4E25-9777-742D0AC8DC46")
        {
            return CheckCompletedForItem(34, "InventoryDescript", "InventoryDescript", "text", true);
        }
        //近效期提醒天数
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "35A30641-8836-4619-BF33-0B6E70A23682")
        {
            return CheckCompletedForItem(35, "ReNewGoodSellDays", "ReNewGoodSellDays", "text", true);
        }
        //失效期提醒天数
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "B7445C54-129C-44E5-800D-92E209D255DB")
        {
            return CheckCompletedForItem(35, "ReNewGoodAheadDays", "ReNewGoodAheadDays", "text", true);
        }
        //零售计量单位
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "FD9280AF-D527-43C6-89DC-C78B940FC1B6")
        {
            return CheckCompletedForItem(31, "UnitByRetail", "UnitByRetail", "ref", true);
        }
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "D8523BCA-B14C-42BB-8F71-9ACBB6A49740")
        { 
            // NewProductPeriod and Expired pass IsCheckNull false, so with the assignment formula
            // an empty value is accepted and TargetValue becomes "=".
            return CheckCompletedForFormula(32, "NewProductPeriod", false);
        }
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "ECB9A9E1-A918-4E00-B13A-1CBF4C214F66")
        {
            return CheckCompletedForFormula(37, "Expired", false);
        }
        else if (WebVoucher1.getLabelControlByID("UpdateItem").Value.ToString().ToUpper() == "907B885B-CF70-40EB-B8FE-CD056626A193")
        {
            return CheckCompletedForItem(38, "ExpiredUnit", "ExpiredUnit", "ref", true);
        }
        // Any UpdateItem value not listed above also returns true and leaves UpdateItemName and
        // TargetValue as they were.
        return true;
    }
    #endregion
    /// <summary>
    /// 根据修改的项不同，客户化条件
    /// </summary>
    /// <param name="searchSQL"></param>
    /// <returns></returns>
    protected string FilterSql(string searchSQL)
    {
        // Neutralises fixed filter fragments by replacing them with 1=1; for example "a and
        // InventoryDTO.Disabled='1'" becomes "a and 1=1".
        String str = searchSQL;
        if (str.IndexOf("InventoryDTO.Disabled='1'") > -1)
        {
            str = str.Replace("InventoryDTO.Disabled='1'", "1=1");
        }
        // After the first ToLower the whole string, literals included, is lower case, and each
        // pattern is matched in lower case; a fragment that is absent leaves the string unchanged.
        str = str.ToLower().Replace("(inventorydto.issale='0' or (inventorydto.issale is null))", "1=1");
        str = str.ToLower().Replace("(inventorydto.ismadeself='0' or (inventorydto.ismadeself is null))", "1=1");
        str = str.ToLower().Replace("(inventorydto.ismaderequest='0' or (inventorydto.ismaderequest is null))", "1=1");
        str = str.ToLower().Replace("(inventorydto.ispurchase='0' or (inventorydto.ispurchase is null))", "1=1");
        str = str.ToLower().Replace("(inventorydto.ismaterial='0' or (inventorydto.ismaterial is null))", "1=1");
        str = str.ToLower().Replace("(inventorydto.isphantom='0' or (inventory.isphantom is null))", "1=1");
        str = str.ToLower().Replace("(inventorydto.islaborcost='0' or (inventory.islaborcost is null))", "1=1");
        return str;
    }

    /// <summary>
    /// 初始化页面
    /// </summary>
    protected void InitPage()
    {
        // Names the client-side function the voucher calls when a reference value changes, and
        // places the help control on the form using the current URL.
        WebVoucher1.OnRefChanged = "onMyRefChanged";
        HelpControl.PutContainer(this.Form, Request.Url.ToString(), 20);
    }

}
