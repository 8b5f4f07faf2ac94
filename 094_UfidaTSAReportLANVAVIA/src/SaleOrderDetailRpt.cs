/*
 * Sets per-user column visibility for a sale order detail report from system options.
 * GetControlCols builds flagged entries for the manufacture quantity columns. InitColumn splits
 * them into hide and show lists and passes each non-empty list to the report service for the
 * current report and user. The filter context is always null, and BeforeAssociate returns its
 * inputs unchanged.
 */
using System;
using System.Collections.Generic;

using Ufida.T.BAP.Base.Report;
using Ufida.T.SM.AccountOption.Interface;


namespace Ufida.T.SA.Report.LANVAVIA
{
    public class SaleOrderDetailRpt : SAReportWithSimpleSearchBase
    {
        public override FilterContext GetFilterContext()
        {
            return null;
        }
        public override void InitColumn()
        {
            IList<string> cols = new List<string>();
            // 包含控制的列从这个方法中取值 
            cols = GetControlCols();
            IList<string> hideCols = new List<string>();
            IList<string> showCols = new List<string>();
            string[] values;
            foreach (string colKeyValues in cols)
            {
                // Entries may use ',', ';' or ':' as the separator. An entry such as
                // "manufactureQuantity;0" gives name manufactureQuantity and flag 0, and any flag
                // other than "0" means show. Each entry must contain a separator so that values[1]
                // exists.
                values = colKeyValues.Split(',', ';', ':');
                if (values[1] == "0")
                {
                    hideCols.Add(values[0]);
                }
                else
                {
                    showCols.Add(values[0]);
                }
            }

            // Hidden columns are sent first, then shown ones; an empty list causes no call.
            if (hideCols.Count >= 1) this.Context.ReportService.SetCanDisplayForTableColsByUser(this.Context.ReportName, this.Context.UserID, hideCols, false);
            if (showCols.Count >= 1) this.Context.ReportService.SetCanDisplayForTableColsByUser(this.Context.ReportName, this.Context.UserID, showCols, true);

            this.ReportSolutionChange = true;
        }
        /// <summary>
        /// 获取需要判断的控制列
        /// </summary>
        /// <returns></returns>
        public IList<string> GetControlCols()
        {
            IList<string> strList = new List<string>();
            bool haveUsedMultiUnit = SAAuthHelper.HaveUsedMultiUnit();
            IAccountOptionService AopService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            // 获取制造系统选项[制造系统启用]
            Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accInformation = AopService.GetAccountInfo("SM", "Manufacture");
            // True only when the SM option Manufacture is exactly "1".
            bool isManufacture = accInformation.Value == "1" ? true : false;

            string manufactureQuantity = "manufactureQuantity;";
            SAAuthHelper.JoinAndFlags(ref strList, manufactureQuantity, isManufacture);

            string manufactureQuantity2 = "manufactureQuantity2;";
            // The second quantity column depends on both manufacture and multi-unit use, so the
            // helper receives both flags.
            SAAuthHelper.JoinAndFlags(ref strList, manufactureQuantity2, isManufacture, haveUsedMultiUnit);

            return strList;
        }
        public string[] BeforeAssociate(Ufida.T.LANVAVIA.Util.UrlInfo url, string code, string tabText)
        {
            return new string[] { url.ToString(), code, tabText };

        }
    }
}
