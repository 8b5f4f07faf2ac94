/*
 * Chart view of the business gross profit summary report, with AjaxPro methods for its client
 * script. SetSearchPlan parses the link strings into case-insensitive maps in the same way as the
 * table view in BusinessGrossProfitSumRpt. It then stores the target report's default search plan
 * as the current plan for the signed-in user. The three Is* methods each fetch one account option
 * and compare its value with "1".
 */
using System;
using System.Collections.Generic;

using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;

using Ufida.T.BAP.Web.Base.Attribute;

using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Web.Report;
using AjaxPro;

namespace Ufida.T.SA.Report.LANVAVIA
{
    [ClientObject("Ufida.T.SA.Report.Client.BusinessGrossProfitSumRptChartView")]
    public class BusinessGrossProfitSumRptChartView : TReportChartView
    {
        /// <summary>
        /// linkURL is a list of "Col|Key" segments joined by ';', and linkWhere holds "Name=Value"
        /// segments starting at "ReportName". Every non-empty segment needs its separator, since
        /// element [1] is read directly.
        /// </summary>
        [AjaxMethod()]
        public void SetSearchPlan(string sourceName, string targetName, string linkURL, string linkWhere)
        {
            if (linkWhere != null && linkWhere.Length > 0)
            {
                // Text before the first "ReportName" is dropped, so "x;ReportName=R" becomes
                // "ReportName=R". The marker must be present, because IndexOf returns -1 and a
                // negative Substring start throws.
                int tmpIndex = linkWhere.IndexOf("ReportName");

                linkWhere = linkWhere.Substring(tmpIndex, linkWhere.Length - tmpIndex);
            }

            string[] vlinkURL = null;
            string[] vlinkWhere = null;

            // Null or empty inputs leave their arrays null, and the parsing loops below then do
            // nothing.
            if (linkURL != null && linkURL.Length > 0)
            {
                vlinkURL = linkURL.Split(';');
            }

            if (linkWhere != null && linkWhere.Length > 0)
            {
                vlinkWhere = linkWhere.Split(';');
            }

            string[] vlinkColAndParamKey = null;
            string[] vlinkParamAndValue = null;
            // Keys compare case-insensitively, and a repeated key keeps its first value.
            Dictionary<string, string> dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, string> dictWhere = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (vlinkURL != null)
            {
                int urlLen = vlinkURL.Length;

                if (urlLen > 0)
                {
                    for (int i = 0; i < urlLen; i++)
                    {
                        if (vlinkURL[i].Length > 0)
                        {
                            // "Col|Key" adds Col → Key unless Col is already present in any letter
                            // case.
                            vlinkColAndParamKey = vlinkURL[i].Split('|');
                            if (!dict.ContainsKey(vlinkColAndParamKey[0]))
                            {
                                dict.Add(vlinkColAndParamKey[0], vlinkColAndParamKey[1]);
                            }
                        }
                    }
                }
            }

            if (vlinkWhere != null)
            {
                int intLen = vlinkWhere.Length;
                if (intLen > 0)
                {
                    for (int i = 0; i < intLen; i++)
                    {
                        if (vlinkWhere[i].Length > 0)
                        {
                            // "Param=V" adds Param → V; text after a second '=' is ignored.
                            vlinkParamAndValue = vlinkWhere[i].Split('=');

                            if (!dictWhere.ContainsKey(vlinkParamAndValue[0]))
                            {
                                dictWhere.Add(vlinkParamAndValue[0], vlinkParamAndValue[1]);
                            }
                        }
                    }

                    // URL pairs fill only keys missing from the where map, so where values take
                    // precedence. This happens only when linkWhere was non-empty.
                    if (dict != null && dict.Count > 0)
                    {
                        foreach (KeyValuePair<string, string> de in dict)
                        {
                            if (!dictWhere.ContainsKey(de.Key))
                            {
                                dictWhere.Add(de.Key, de.Value);
                            }
                        }
                    }
                }
            }

            ISearchService sPlanService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(ISearchService)) as ISearchService;
            SearchPlanInfo tmpSearchPlan = sPlanService.GetCurrentSearchPlan(sourceName, SearchStyle.Report, Ufida.T.BAP.Base.BusinessContext.Current.UserInfo.UserID);

            // Looks up the target report's default plan for the current user and makes it that
            // user's current plan.
            SearchPlanInfo targetInfo = sPlanService.GetDefaultSearchPlan(targetName, SearchStyle.Report, Ufida.T.BAP.Base.BusinessContext.Current.UserInfo.UserID);
            sPlanService.SetCurrentSearchPlan(targetInfo);
        }

        /// <summary>
        /// True only when the SA option SAAccount equals "1".
        /// </summary>
        [AjaxMethod()]
        public bool IsInvoiceAccount()
        {
            IAccountOptionService AopService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO accInformation = AopService.GetAccountInfo("SA", "SAAccount");
            return accInformation.Value == "1";
        }

        /// <summary>
        /// True only when the SA option SAWorkflow equals "1".
        /// </summary>
        [AjaxMethod()]
        public bool IsSAWorkflow()
        {
            IAccountOptionService AopService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO accInformation = AopService.GetAccountInfo("SA", "SAWorkflow");
            return accInformation.Value == "1";
        }

        /// <summary>
        /// Reads the SM option Retail, not an SA option, and returns true only for "1".
        /// </summary>
        [AjaxMethod()]
        public bool IsRetail()
        {
            IAccountOptionService AopService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO accInformation = AopService.GetAccountInfo("SM", "Retail");
            return accInformation.Value == "1";
        }
    }
}
