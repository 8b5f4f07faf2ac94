/*
 * Backs a formula-guide page. Each load reads the formula text from session, builds an XML list of
 * formula types (the current subsystem's types plus extension types) and an XML list of all
 * formulas, and hands both to the Guider control. Guider's search, type-click and verify events
 * are wired to handlers that return formula XML or a verification result, and VerifyFormula is
 * also registered as an AjaxPro method. CreateXml for types sets currFormulaTypeId as a side
 * effect, so the formula list is built only when at least one type is visible and has a non-empty
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ufida.T.EAP.FormReport.UI;
using AjaxPro;
using System.Web.UI.HtmlControls;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.EAP.FormReport.Interface;
using System.Text;
using Ufida.T.EAP.Aop;
using Ufida.T.LANVAVIA.Base.ExceptionHandler;
using Ufida.T.EAP.UFWeb.UI;

[AjaxNamespace("ReportPage")]
public partial class FormReport_FormulaGuide : FormReportControlerBase
{
    /// <summary>
    /// These fields are resolved once per page instance. Because of the `as` cast, a service that
    /// does not implement the interface becomes null.
    /// </summary>
    private IReportFormulaType reportFormulaTypeService = ServiceFactory.getService(typeof(IReportFormulaType)) as IReportFormulaType;
    private IReportFormula reportFormulaService = ServiceFactory.getService(typeof(IReportFormula)) as IReportFormula;
    private IFormulaExpert formulaExpertService = ServiceFactory.getService(typeof(IFormulaExpert)) as IFormulaExpert;
    private IReportFormulaExtend reportFormulaExtendService = ServiceFactory.getService(typeof(IReportFormulaExtend)) as IReportFormulaExtend;
    protected string pageTitle = "";
    /// <summary>
    /// Empty until CreateXml(typeList) sets it to the first visible type's id. InitForm uses it
    /// only as a flag to decide whether to build the formula list.
    /// </summary>
    protected string currFormulaTypeId = "";
    protected string strFormula = "";
    protected string defaultFormula = "";
    protected string btnOK = "";
    protected string btnCancel = "";
    /// <summary>
    /// Default 1. InitForm overwrites cols and rows from the request, and the verify handlers fall
    /// back to them.
    /// </summary>
    protected int cols = 1;
    protected int rows = 1;
    protected void Page_Load(object sender, EventArgs e)
    {
        this.pageTitle = base.GetResourceName("FPTitle042");

        // A missing session entry yields an empty formula rather than null, so GetFirstFormula and
        // InitContent always get a string.
        this.strFormula = this.Session["FormReportFormulaGuide"] == null ? string.Empty : this.Session["FormReportFormulaGuide"].ToString();
        // strFormula must be set before InitForm, because InitForm reaches GetFirstFormula through
        // GetDefaultIndex.
        this.InitForm();
        // The handlers are attached again on every load.
        Guider.funcSearchEventHandler += new Ufida.T.EAP.Formula.Formula_FuncSearchEventHandler(this.Guider_funcSearchEventHandler);
        Guider.clickFuncTypeEventHandler += new Ufida.T.EAP.Formula.Formula_ClickFuncTypeEventHandler(this.Guider_clickFuncTypeEventHandler);
        Guider.verifyFormulaEventHandler += new Ufida.T.EAP.Formula.Formula_VerifyFormulaEventHandler(this.Guider_verifyFormulaEventHandler);
        this.RegisterAjax();
        this.formulaTextId = Guider.CurrentFormulaTextId;
        this.InitContent();
    }
    protected string formulaTextId;
    private string GetFirstFormula()
    {
        IReportFormulaEngine engine = ServiceFactory.getService(typeof(IReportFormulaEngine)) as IReportFormulaEngine;
        try
        {
            // Any exception in the analysis or the extraction below is swallowed. defaultFormula
            // then keeps its previous value, which is empty on a fresh page.
            List<Dictionary<string, string[]>> analyseRes = engine.AnalyseFormula(strFormula);
            if (analyseRes.Count > 0)
            {
                string[][] analyseMsg = new string[2][];
                Dictionary<string, string[]> analyseDic = analyseRes[0];
                // The target holds two slots, so an entry with more than two values makes CopyTo
                // throw, and the catch absorbs it.
                analyseDic.Values.CopyTo(analyseMsg, 0);
                // Takes the second-to-last element of the first value array. For example,
                // ["x","SUM","y"] gives "SUM". A one-element array indexes -1 and ends in the
                // catch.
                this.defaultFormula = analyseMsg[0][analyseMsg[0].Length - 2];
            }
        }
        catch
        {
        }
        return defaultFormula;
    }
   protected override void InitForm()
    {
        // HandleException is called on a missing user, but execution continues with the rest of
        // InitForm.
        if (base.CurrentUser == null)
        {
            base.HandleException();
        }

        btnOK = base.GetResourceName("FP0095");
        btnCancel = base.GetResourceName("FP0160");
        cols = HttpGetter.GetInt("cols");
        rows = HttpGetter.GetInt("rows");

        List<ReportFormulaTypeDTO> typeList = reportFormulaTypeService.GetFormulaTypeBySubSysID(base.CurrentSubSys);

        //获取扩展函数
        List<ReportFormulaExtendDTO> extendList = reportFormulaExtendService.GetFormulaExtendBySubSys(base.CurrentSubSys);
        if (extendList != null && extendList.Count > 0)
        {
            foreach (ReportFormulaExtendDTO extendDTO in extendList)
            {
                // For a Module extension, PointId is parsed case-insensitively as a
                // ReportSubSysDTO name. Enum.Parse throws on an unknown name, and nothing here
                // catches that.
                if (extendDTO.ExtendType == ReportFormulaExtendDTO.FormulaExtendType.Module)
                {
                    List<ReportFormulaTypeDTO> extendTypeList = reportFormulaTypeService.GetFormulaTypeOnlyBySubSysID((ReportSubSysDTO)Enum.Parse(typeof(ReportSubSysDTO), extendDTO.PointId, true));
                    if (extendTypeList != null)
                    {
                        foreach (ReportFormulaTypeDTO typeDTO in extendTypeList)
                        {
                            // Contains relies on the DTO's equality to avoid listing a type twice.
                            if (!typeList.Contains(typeDTO))
                            {
                                typeList.Add(typeDTO);
                            }
                        }
                    }
                }
                else if (extendDTO.ExtendType == ReportFormulaExtendDTO.FormulaExtendType.SpecificType)
                {
                    // For a SpecificType extension, PointId is used only if it is a valid GUID
                    // string. Otherwise the extension is skipped.
                    if (PageCommon.IsGuidValidate(extendDTO.PointId))
                    {
                        ReportFormulaTypeDTO typeDTO = reportFormulaTypeService.GetFormulaTypeByID(new Guid(extendDTO.PointId));
                        if (typeDTO != null && !typeList.Contains(typeDTO))
                        {
                            typeList.Add(typeDTO);
                        }
                    }
                }
            }
        }

        // Must run before the check below, since this call is what fills currFormulaTypeId.
        Guider.FuncTypeXML = CreateXml(typeList);

        if (currFormulaTypeId.Length > 0)
        {
            List<ReportFormulaDTO> allFormulaList = reportFormulaService.GetAllFormula();
            // Sorts all formulas by ShowIndex in ascending order, so the first entry gets the
            // select flag in CreateXml.
            Reverser<ReportFormulaDTO> reverse = new Reverser<ReportFormulaDTO>(new ReportFormulaDTO(), "ShowIndex", ReverserInfo.Direction.ASC);
            allFormulaList.Sort(reverse);
            Guider.DefalutSelFormula = GetDefaultIndex(allFormulaList);
            Guider.FuncDefinitionXML = CreateXml(allFormulaList);
        }

        // A past expiry combined with no-cache keeps the browser from reusing a stale guide page.
        this.Response.Expires = -1;
        this.Response.ExpiresAbsolute = DateTime.Now.AddSeconds(-1);
        this.Response.CacheControl = "no-cache";
    }

    /// <summary>
    /// Locates the formula named by the current formula text and returns "FormulaId#TypeID#" for
    /// it. For example, a match on SUM gives "id#typeId#". With no case-insensitive match, the bare
    /// name is returned, or an empty string when the analysis failed.
    /// </summary>
    private string GetDefaultIndex(List<ReportFormulaDTO> formulaList)
    {
        string formulaName = GetFirstFormula();
        foreach (ReportFormulaDTO dto in formulaList)
        {
            if (string.Compare(dto.FormulaName, formulaName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return dto.FormulaId + "#" + dto.TypeID + "#";
            }
        }
        return formulaName;
    }

    protected void InitContent()
    {          
        Guider.FormulaText = strFormula;
    }

    /// <summary>
    /// 生成类别XML
    /// </summary>
    string CreateXml(List<ReportFormulaTypeDTO> typeList)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("<formulaTypes>");

        // Values are substituted as they stand, without encoding.
        String formulaType = "<formulaType id='$id$' name='$name$'  $sel$ ></formulaType>";
        string str = "";
        int index = 0;
        foreach (ReportFormulaTypeDTO dto in typeList)
        {
            // Hidden types and types with an empty name are skipped and do not advance the index.
            // The first type that passes is marked select="true" and recorded as
            // currFormulaTypeId.
            if (dto.IsVisible && dto.TypeName.Length > 0)
            {
                str = formulaType.Replace("$id$", dto.TypeID);
                if (index == 0)
                {
                    currFormulaTypeId = dto.TypeID;
                    str = str.Replace("$sel$", "select=\"true\"");
                }
                else
                {
                    str = str.Replace("$sel$", "");
                }
                str = str.Replace("$name$", dto.TypeName);
                sb.Append(str);
                index++;
            }
        }

        sb.Append("</formulaTypes>");

        return sb.ToString();
    }

    /// <summary>
    /// 生成函数XML
    /// </summary>
    string CreateXml(List<ReportFormulaDTO> formulaList)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("<formulas>");

        // Of these values, only ReferenceUrl is HTML-encoded (below). The rest are inserted
        // unchanged.
        String formulaType = "<formula id='$id$' name='$name$' code='$code$' title='$title$' func='$func$' format='$format$' description='$description$'  select='$sel$' referenceurl='$referenceurl$' Example='$Example$' ></formula>";
        string str = "";
        int index = 0;
        foreach (ReportFormulaDTO dto in formulaList)
        {
            str = formulaType.Replace("$id$", dto.FormulaId);
            str = str.Replace("$name$", dto.FormulaName);
            str = str.Replace("$code$", dto.FormulaCode);
            str = str.Replace("$title$", dto.FormulaTitle);
            str = str.Replace("$format$", dto.FormulaFormat);
            str = str.Replace("$description$", dto.FormulaDescription);
            str = str.Replace("$func$", dto.FormulaHelp);
            str = str.Replace("$Example$", dto.Example);
            // Only the first formula in list order gets select='1'. The others get an empty select
            // attribute.
            if (index == 0) {
                str = str.Replace("$sel$", "1");
            } else {
                str = str.Replace("$sel$", "");
            }
            // Formulas without a reference get an empty referenceurl attribute.
            if (dto.IsHasReference)
            {
                str = str.Replace("$referenceurl$", Server.HtmlEncode(dto.ReferenceUrl));
            }
            else
            {
                str = str.Replace("$referenceurl$", "");
            }
            sb.Append(str);
            index++;
        }

        sb.Append("</formulas>");

        return sb.ToString();
    }
    private void RegisterAjax()
    {
        try
        {
            // Registration exposes the [AjaxMethod] members to client script. A failure is passed
            // to the platform exception handler against this page instead of propagating.
            AjaxPro.Utility.RegisterTypeForAjax(typeof(FormReport_FormulaGuide));
        }
        catch (Exception exce)
        {
            ExceptionHandlerFactory.GetExceptionHandler(exce).Handle(this.Page);
        }
    }

    /// <summary>
    /// Guider的事件，处理输入查询事件
    /// </summary>
    string[] Guider_funcSearchEventHandler(string nameOrTitile)
    {
        string[] result = new string[2];
        // Slot 0 tags the reply as a Search call, and slot 1 carries the matching formulas as XML.
        result[0] = Ufida.T.EAP.Formula.CallType.Search.ToString();

        List<ReportFormulaDTO> resultList = reportFormulaService.GetFormulaByKey(nameOrTitile);

        string xml = CreateXml(resultList);

        result[1] = xml;

        return result;
    }
    /// <summary>
    /// Guider的事件，处理函数类型点击显示
    /// </summary>
    string Guider_clickFuncTypeEventHandler(object id)
    {
        string strId = id.ToString();
        // The id must be a GUID string, because new Guid throws on anything else. The result is
        // sorted by ShowIndex in the same way as the full list.
        List<ReportFormulaDTO> functionResultList = reportFormulaService.GetFormulaByTypeID(new Guid(strId));
        Reverser<ReportFormulaDTO> reverse = new Reverser<ReportFormulaDTO>(new ReportFormulaDTO(), "ShowIndex", ReverserInfo.Direction.ASC);
        functionResultList.Sort(reverse);
        string xml = CreateXml(functionResultList);
        return xml;
    }
    /// <summary>
    /// 公式校验
    /// </summary>
    [AjaxMethod]
    public string VerifyFormula(string formula, int curCols, int curRows)
    {
        // A client that sends a column count below 1 falls back to the page's cols. curRows is
        // passed through unchanged.
        if (curCols < 1)
        {
            curCols = cols;
        }
        return this.VeryFormula(formula, curCols, curRows).ToString();
    }
    public string Guider_verifyFormulaEventHandler(string formula)
    { 
        // When cols was not established, both values are reread from the GET query string before
        // delegating to VerifyFormula.
        if(cols < 1) {
            cols =  HttpGetter.GetInt("cols", HttpGetter.HttpMethod.Get);
            rows =  HttpGetter.GetInt("rows", HttpGetter.HttpMethod.Get);
        }
        return VerifyFormula(formula, cols, rows);
    }
}
