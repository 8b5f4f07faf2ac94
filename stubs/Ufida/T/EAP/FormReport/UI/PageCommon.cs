// Stand-in for the form-report pages' common helper (Ufida.T.EAP.FormReport.UI.PageCommon): the Cell control's element id, the check
// of a Guid text, and the account's first period (the earliest of SM_Period).
using System;
using System.Collections;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.PeriodSetting.DTO;

namespace Ufida.T.EAP.FormReport.UI
{
    public static class PageCommon
    {
        /// <summary>The id of the Cell report control on the form-report pages.</summary>
        public static string GetCellName()
        {
            return "CellWeb1";
        }

        public static bool IsGuidValidate(string text)
        {
            Guid guid;
            return !string.IsNullOrEmpty(text) && Guid.TryParse(text, out guid);
        }

        /// <summary>The period the account was set up in (its first period); an empty period when it has none.</summary>
        /// <summary>The account, with the period it was set up in (its first period) as the enable period.</summary>
        public static Ufida.T.SM.AccountInfo.DTO.AccInformationDTO GetAccount()
        {
            return new Ufida.T.SM.AccountInfo.DTO.AccInformationDTO { EnablePeriod = GetAccountYear() };
        }

        /// <summary>A colour for the Cell control from its hex parts ("FF","FF","FF"): the number the control takes (red + green*256 + blue*65536).</summary>
        public static string GetRgb(string red, string green, string blue)
        {
            return (Convert.ToInt32(red, 16) + Convert.ToInt32(green, 16) * 256 + Convert.ToInt32(blue, 16) * 65536).ToString();
        }

        /// <summary>Ledger when the Ledger option is set, else Standard when StdAccount is, else Other.</summary>
        public static FormReportControlerBase.AccountType GetAccountType()
        {
            var options = new Ufida.T.SM.AccountOption.Interface.AccountOptionService();
            if ((bool)options.GetAccValue(typeof(bool), "Ledger"))
                return FormReportControlerBase.AccountType.Ledger;
            return (bool)options.GetAccValue(typeof(bool), "StdAccount") ? FormReportControlerBase.AccountType.Standard : FormReportControlerBase.AccountType.Other;
        }

        public static PeriodDTO GetAccountYear()
        {
            IList list = new NewDTOPersister().Search(new PeriodDTO(), new OqlCommand { SelectOql = "top 1 this.*", WhereOql = "1=1 order by begindate" });
            return list.Count == 0 ? new PeriodDTO() : (PeriodDTO)list[0];
        }
    }
}
