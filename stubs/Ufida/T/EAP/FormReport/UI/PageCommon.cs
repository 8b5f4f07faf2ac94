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
        public static PeriodDTO GetAccountYear()
        {
            IList list = new NewDTOPersister().Search(new PeriodDTO(), new OqlCommand { SelectOql = "top 1 this.*", WhereOql = "1=1 order by begindate" });
            return list.Count == 0 ? new PeriodDTO() : (PeriodDTO)list[0];
        }
    }
}
