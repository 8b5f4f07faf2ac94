public partial class CommonPage_printservices_BarcodePrint
{
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl div2;

    protected global::System.Web.UI.HtmlControls.HtmlInputHidden hidsolutions;

    protected global::System.Web.UI.WebControls.Button ok_btn;

    protected global::System.Web.UI.HtmlControls.HtmlInputHidden hiddefaultBarcodeTypetxt;

    protected global::System.Web.UI.HtmlControls.HtmlInputHidden hiddefaultBarcodeTypeValue;

    protected global::System.Web.UI.HtmlControls.HtmlInputHidden hidDefaultTemptxt;

    protected global::System.Web.UI.HtmlControls.HtmlInputHidden hidDefaultTempValue;
}
