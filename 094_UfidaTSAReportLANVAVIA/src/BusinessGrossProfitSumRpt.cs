/*
 * Serves the business gross profit summary report page and exposes AjaxPro methods to its client
 * script. SetSearchPlan splits two semicolon-separated link strings into case-insensitive
 * key/value maps. It then makes the target report's default search plan the current plan for the
 * signed-in user through the search service. The three Is* methods each read one account option
 * through the account option service and return whether its value is the string "1". The view-init
 * override keeps the base context flags but turns the default user solution off.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.Report.Model;
using Ufida.T.BAP.Web.Report;
using AjaxPro;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.SA.Report.LANVAVIA
{
    #region 自动生成的代码
    public class BusinessGrossProfitSumRpt : SAReportWithSimpleSearchBase
    {
        #region Web 窗体设计器生成的代码
        /// <summary>
        /// The method expects linkURL as segments like "Col|Key;Col2|Key2" and linkWhere as text
        /// holding "ReportName=R;Param=V". Each non-empty segment must contain its separator,
        /// because element [1] is read without a length check.
        /// </summary>
        [AjaxMethod()]
        public void SetSearchPlan(string sourceName, string targetName, string linkURL, string linkWhere)
        {
            if (linkWhere != null && linkWhere.Length > 0)
            {
                // Everything before the first "ReportName" is cut off, so "a=1;ReportName=R;b=2"
                // becomes "ReportName=R;b=2". The marker must be present: without it IndexOf
                // returns -1 and Substring throws.
                int tmpIndex = linkWhere.IndexOf("ReportName");

                linkWhere = linkWhere.Substring(tmpIndex, linkWhere.Length - tmpIndex);
            }

            string[] vlinkURL = null;
            string[] vlinkWhere = null;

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
            // Both maps ignore key case, so "ReportName" and "reportname" are one key. The first
            // occurrence of a key is kept and later ones are skipped.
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
                            // A segment "Col|Key" maps key "Col" to "Key"; empty segments, such as
                            // the one after a trailing ';', are skipped.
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
                            // "ReportName=R" maps "ReportName" to "R". For "a=b=c" only "b" is
                            // kept, since only elements 0 and 1 are read.
                            vlinkParamAndValue = vlinkWhere[i].Split('=');

                            if (!dictWhere.ContainsKey(vlinkParamAndValue[0]))
                            {
                                dictWhere.Add(vlinkParamAndValue[0], vlinkParamAndValue[1]);

                            }
                        }
                    }

                    // Link URL pairs are added only for keys the where text did not set, so a
                    // where value wins a clash. The merge runs only when linkWhere produced
                    // segments.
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
            SearchPlanInfo tmpSearchPlan = sPlanService.GetCurrentSearchPlan(sourceName, SearchStyle.Report,
                                         Ufida.T.BAP.Base.BusinessContext.Current.UserInfo.UserID);

            // The target report's default plan for the current user is fetched and then stored as
            // that user's current plan.
            SearchPlanInfo targetInfo = sPlanService.GetDefaultSearchPlan(targetName, SearchStyle.Report, Ufida.T.BAP.Base.BusinessContext.Current.UserInfo.UserID);
            sPlanService.SetCurrentSearchPlan(targetInfo);
        }
        #endregion Web 窗体设计器生成的代码

        /// <summary>
        /// The assignment comes after the base call, so it overrides any value the base set for
        /// UseDefaultUserSolution.
        /// </summary>
        protected override void SetCtxStateWhenViewInit(Dictionary<string, bool> state)
        {
            base.SetCtxStateWhenViewInit(state);
            state["UseDefaultUserSolution"] = false;
        }

        /// <summary>
        /// Returns true only when the SA option SAAccount is exactly "1"; any other text gives
        /// false.
        /// </summary>
        [AjaxMethod()]
        public bool IsInvoiceAccount()
        {
            IAccountOptionService AopService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO accInformation = AopService.GetAccountInfo("SA", "SAAccount");
            return accInformation.Value == "1";
        }

        /// <summary>
        /// Same test as IsInvoiceAccount, applied to the SA option SAWorkflow.
        /// </summary>
        [AjaxMethod()]
        public bool IsSAWorkflow()
        {
            IAccountOptionService AopService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO accInformation = AopService.GetAccountInfo("SA", "SAWorkflow");
            return accInformation.Value == "1";
        }

        /// <summary>
        /// Reads the Retail option from the SM group rather than SA, and compares it with "1" in
        /// the same way.
        /// </summary>
        [AjaxMethod()]
        public bool IsRetail()
        {
            IAccountOptionService AopService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO accInformation = AopService.GetAccountInfo("SM", "Retail");
            return accInformation.Value == "1";
        }
    }
    #endregion
}
