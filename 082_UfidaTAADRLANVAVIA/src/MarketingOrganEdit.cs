/*
 * Card page for a marketing organ, built on the user-defined article card controller, that loads
 * two extra client scripts and relabels fields. PageTitle returns a fixed franchisee title when
 * ClassDTO is set and the base title otherwise. InitVoucher first lets the base build the voucher,
 * then retitles the code, name and Parent labels as organ code, organ name and parent organ.
 */
using Ufida.T.AA.LANVAVIA.UserDefineArticle;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.BaseInfo.Edit;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.Manager;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.ErrorInfo;
using System.Web.UI;
using Ufida.T.EAP.Aop;
using Ufida.T.AA.DR.DTO;
using Ufida.T.BAP.Web.Util;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.BAP.Web.Voucher.VoucherCard;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DR.LANVAVIA
{
    [ClientObject("Ufida.T.AA.DR.Client.MarketingOrganEdit")]
    public class MarketingOrganEdit : UserDefineArticleCardController
    {
        #region
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            // The shared resource script is added before the card script, and the base scripts
            // come first.
            this.AddJsFile("BaseInfo/DR/Js/AADR-resx.js");
            this.AddJsFile("BaseInfo/DR/Store/Js/MarketingOrganCard.js");           
        }

        protected override string PageTitle
        {
            get
            {
                if (ClassDTO != null)
                {
                    return "加盟商";
                }
                else
                {
                    return base.PageTitle;
                }
            }
        }

        protected override void InitVoucher()
        {
            base.InitVoucher();
            // Each label is checked against all three IDs; the comparisons are exact and
            // case-sensitive, so a control named Code would keep its title.
            foreach (LabelControlInfo lab in VoucherInfo.LabelControls)
            {
                if (lab.ControlID == "code")
                {
                    lab.Title = "机构编码";
                }
                if (lab.ControlID == "name")
                {
                    lab.Title = "机构名称";
                }
                if (lab.ControlID == "Parent")
                {
                    lab.Title = "上级机构";
                }
            }
        }
        #endregion
    }
}
