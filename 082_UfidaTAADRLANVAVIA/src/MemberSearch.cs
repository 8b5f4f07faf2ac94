/*
 * Search page controller for members: it keeps the base control setup and adds the member search
 * script and then the shared AADR resource script to the page.
 */
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Voucher.VoucherSearch;
using Ufida.T.AA.DR.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.AA.DR.DTO;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.AA.DR.LANVAVIA;
namespace Ufida.T.AA.DR.LANVAVIA
{
    [ClientObject("Ufida.T.AA.DR.Client.MemberSearch")]
    public class MemberSearch : VoucherSearchController
    {
        protected override void InitControl()
        {
            base.InitControl();
        }

        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            base.AddJsFile("BaseInfo/DR/Member/JS/MemberSearch.js");
            base.AddJsFile("BaseInfo/DR/JS/AADR-resx.js");
        }
    }
}
