public partial class UA_CommonStock_QuantityControl
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected Ufida.T.EAP.WebControls.Tab tab1;
    protected Ufida.T.EAP.WebControls.Tab tab2;
    protected Ufida.T.EAP.WebControls.Tab tab3;
    protected Ufida.T.EAP.WebControls.Tab tab4;
    protected Ufida.T.EAP.WebControls.Tab tab5;
    protected Ufida.T.EAP.WebControls.TabStrip RadTabStrip1;
    protected System.Web.UI.WebControls.Label Label1;
    protected Ufida.T.EAP.WebControls.Grid.TongGrid TongGrid1;
    protected Ufida.T.EAP.WebControls.PageView PageView1;
    protected Ufida.T.EAP.WebControls.Grid.TongGrid TongGrid2;
    protected Ufida.T.EAP.WebControls.PageView PageView2;
    protected Ufida.T.EAP.WebControls.Grid.TongGrid TongGrid3;
    protected Ufida.T.EAP.WebControls.PageView PageView3;
    protected Ufida.T.EAP.WebControls.Grid.TongGrid TongGrid4;
    protected Ufida.T.EAP.WebControls.PageView PageView4;
    protected Ufida.T.EAP.WebControls.Grid.TongGrid TongGrid5;
    protected Ufida.T.EAP.WebControls.PageView PageView5;
    protected Ufida.T.EAP.WebControls.MultiPage RadMultiPage1;
    protected System.Web.UI.WebControls.LinkButton LinkButton1;
    protected System.Web.UI.WebControls.LinkButton LinkButton2;
    protected System.Web.UI.WebControls.LinkButton LinkButton3;
    protected System.Web.UI.WebControls.LinkButton LinkButton4;
    protected System.Web.UI.WebControls.LinkButton LinkButton5;
    protected System.Web.UI.WebControls.Button butQuantity;
    protected System.Web.UI.WebControls.Label Label2;
    protected System.Web.UI.WebControls.Label Label3;
    protected System.Web.UI.WebControls.CheckBox chkIsDelete;
    protected System.Web.UI.WebControls.Label IsDelete;
    protected System.Web.UI.WebControls.Label pwd;
    protected System.Web.UI.WebControls.TextBox TextBox1;
    protected System.Web.UI.WebControls.Label OnlineTip;
    protected System.Web.UI.WebControls.Button btnOK;
    protected System.Web.UI.WebControls.Button btnCancel;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
}
