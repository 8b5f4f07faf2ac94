public partial class CommonPage_CardDesigner_UserDefineItems
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected Ufida.T.EAP.WebControls.TabStrip RadTabStrip1;
    protected Ufida.T.EAP.WebControls.MultiPage RadMultiPage1;
    protected System.Web.UI.WebControls.Label LabTip;
    protected System.Web.UI.WebControls.TextBox txtPostBack;
    protected System.Web.UI.WebControls.Button btnSave;
    protected System.Web.UI.HtmlControls.HtmlInputHidden hidValue;
    protected System.Web.UI.HtmlControls.HtmlInputHidden isUADUsed;
    protected System.Web.UI.HtmlControls.HtmlInputHidden isForMultiTabs;
    protected System.Web.UI.HtmlControls.HtmlForm frmMain;
}
