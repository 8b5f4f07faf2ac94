// The controls of site/FormReport/FormulaGuide.aspx that the page's code uses (the designer file that ASP.NET would generate from the view).
public partial class FormReport_FormulaGuide
{
    protected global::Ufida.T.EAP.Formula.Formula_Guide Guider;
}
