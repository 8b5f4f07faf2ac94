/*
 * Lists voucher information for the IDs, codes and voucher type passed in the query string, one
 * row per entry in the single-column table tabMsg. Page_Load first sets the page title from a
 * global resource, then fetches the list through the common service and fills the table, padding
 * it with blank rows so at least eight rows appear.
 */
#region using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Specialized;
using Ufida.T.AM.Interface.Common;

#endregion

public partial class AM_Asset_frm_DeleteAlert : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        InitCulture();
        GetAndDisplayHandleVoucher();
    }

    protected void GetAndDisplayHandleVoucher()
    {
        IAMCommonService commonService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IAMCommonService)) as IAMCommonService;

        string[] ids=QueryString["IDs"].Split(',');
        string[] codes=QueryString["Codes"].Split(',');
        string voucherType=QueryString["VoucherType"];
        IList lstVoucherInfo=commonService.GetVoucherInfoAfterVoucher(ids,codes,voucherType);

        //初始化表格
        TableRow Row = new TableRow();
        TableCell Cell = new TableCell();
        int nMaxShowLine = lstVoucherInfo.Count;
        // With 3 vouchers the table still gets 8 rows, 3 filled and 5 blank; with 10 vouchers it
        // gets exactly 10.
        if (nMaxShowLine < 8)
        {
            nMaxShowLine = 8;
        }
        //生成行
		int i=0;
		while (i < nMaxShowLine ) 
		{
            Row = new TableRow();
            Row.Height = 18;
            Cell = new TableCell();
		    if ( i < lstVoucherInfo.Count ) 
			{
				Cell.Text = lstVoucherInfo[i].ToString();
			} 
			else 
			{
			    Cell.Text = " ";
			}
            Row.Cells.Add(Cell);
            this.tabMsg.Rows.Add(Row);
		    i++;
		}
    }
    protected void InitCulture()
    {
        object result = this.GetGlobalResourceObject("AM", "AM_UA_00009");
        // The title stays unchanged when the resource lookup returns null.
        if (result != null)
            Title = result.ToString();
    }

    protected NameValueCollection QueryString
    {
        get
        {
            return HttpContext.Current.Request.QueryString;
        }
    }
}
