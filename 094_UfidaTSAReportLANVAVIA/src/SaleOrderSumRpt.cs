/*
 * Sets, for the current user, which quantity columns of a report are shown or hidden, based on
 * account options. GetControlCols asks SAAuthHelper whether multiple units are in use and reads
 * the SM "Manufacture" account option. It then lets SAAuthHelper.JoinAndFlags append an entry for
 * manufactureQuantity and one for manufactureQuantity2, each tied to its conditions. InitColumn
 * splits each entry on ',', ';' or ':' and sorts the names into a hidden list and a shown list. It
 * calls SetCanDisplayForTableColsByUser once for each list that is not empty, then marks the
 * report solution as changed.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.SA.Report.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.Base.Report;
using System.Collections;
using Ufida.T.BAP.Web.SearchControl;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Report.Model;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.SearchControl;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.SA.Report.LANVAVIA
{
    public class SaleOrderSumRpt : SAReportWithSimpleSearchBase
    {

        /// <summary>
        /// 设置过滤上下文
        /// </summary>
        /// <returns></returns>
        public override FilterContext GetFilterContext()
        {
            // No filter context is supplied for this report.
            return null;
        }

        public override void InitColumn()
        {
            IList<String> controledCols = new List<String>();
            controledCols = GetControlCols();

            {
                IList<String> falseCols = new List<String>();
                IList<String> trueCols = new List<String>();
                String[] splitedS;
                foreach (String str in controledCols)
                {
                    // Only part 0 (the column name) and part 1 (the first flag) are read. For an
                    // entry such as "manufactureQuantity;1", the name is "manufactureQuantity" and
                    // the flag is "1". Every entry must therefore contain at least one separator.
                    splitedS = str.Split(new char[] { ',', ';', ':' });
                    // Only the exact text "0" hides a column; any other flag value, such as "1",
                    // shows it.
                    if (splitedS[1] == "0")
                    {
                        falseCols.Add(splitedS[0]);
                    }
                    else
                    {
                        trueCols.Add(splitedS[0]);
                    }
                }
                // A list is sent only when it holds at least one name, so an empty control list
                // changes nothing for the user.
                if (falseCols.Count >= 1)
                {
                    this.Context.ReportService.SetCanDisplayForTableColsByUser(this.Context.ReportName, this.Context.UserID, falseCols, false);
                }
                if (trueCols.Count >= 1)
                {
                    this.Context.ReportService.SetCanDisplayForTableColsByUser(this.Context.ReportName, this.Context.UserID, trueCols, true);
                }
            }
            ReportSolutionChange = true;
        }

        /// <summary>
        /// 用于指定需要设置显隐性的报表列
        /// </summary>
        /// <returns>
        ///      返回值格式如下：只启用多计量单位：true,成套；
        ///      分别使用每个控制条件对应的布尔值做为返回值的一个字段的值.
        /// </returns>
        public IList<String> GetControlCols()
        {
            IList<String> controledCols = new List<String>();

            bool enableMultiUnit = SAAuthHelper.HaveUsedMultiUnit();
            IAccountOptionService accountOptionService = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            // The manufacture setting is read from the SM module's "Manufacture" account option.
            // Only the value "1" counts as enabled.
            AccInformationDTO dto = accountOptionService.GetAccountInfo("SM", "Manufacture");
            //启用成套属性时为true，否则为false。
            bool enableManufacture = dto.Value == "1";
            String temp1 = "manufactureQuantity;";
            // manufactureQuantity depends on the manufacture option alone.
            SAAuthHelper.JoinAndFlags(ref controledCols, temp1, new bool[] { enableManufacture});
            String temp2 = "manufactureQuantity2;";
            // manufactureQuantity2 is passed both the manufacture flag and the multi-unit flag.
            // How JoinAndFlags combines them into the entry is decided inside that helper.
            SAAuthHelper.JoinAndFlags(ref controledCols, temp2, new bool[] { enableManufacture, enableMultiUnit });
            return controledCols;
        }
        /// <summary>
        /// 关联报表前报表参数转换
        /// </summary>
        /// <param name="url">关联报表url</param>
        /// <param name="code">编码</param>
        /// <param name="tabText">标签Text</param>
        /// <returns></returns>
        public string[] BeforeAssociate(Ufida.T.LANVAVIA.Util.UrlInfo url, string code, string tabText)
        {
            // Returns the URL text, the code and the tab text unchanged, in that order.
            return new string[] { url.ToString(), code, tabText };
        }
    }
}
