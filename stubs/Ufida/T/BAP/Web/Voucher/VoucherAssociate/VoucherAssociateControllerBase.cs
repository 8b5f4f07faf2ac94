// Stand-in for the platform's base of a "linked documents" page (Ufida.T.BAP.Web.Voucher.VoucherAssociate.VoucherAssociateControllerBase):
// the grid's rows come from GetGridData over the fields the grid shows; scripts and toolbar functions as on the other pages. On a
// BAPView list page (BAPView/BaseInfoPage) it shows its rows.
using System.Collections.Generic;
using System.Web.UI;
using Ufida.T.BAP.Web.Base;
using Ufida.T.EAP.Data;

namespace Ufida.T.BAP.Web.Voucher.VoucherAssociate
{
    public abstract class VoucherAssociateControllerBase : Page
    {
        public List<string> JsFiles { get; } = new List<string>();
        public UiFunction UiFunction { get; } = new UiFunction();
        /// <summary>The fields the grid shows ("*" when none is named).</summary>
        public string SelectedFields { get; set; } = "*";

        protected abstract UFTable GetGridData();

        protected virtual void ImportJsFile()
        {
        }

        protected virtual void InitFunction()
        {
        }

        protected void AddJsFile(string path)
        {
            JsFiles.Add(path);
        }

        private UFTable rows;

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            ImportJsFile();
            InitFunction();
            rows = GetGridData();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            Ufida.T.BAP.Web.BAPView.BaseInfoPage.Write(writer, GetType(), JsFiles, "", new Dictionary<string, object>
            {
                { "ClientObject", Ufida.T.BAP.Web.BAPView.BaseInfoPage.ClientObject(GetType()) }, { "Data", rows }, { "Functions", UiFunction.States }
            });
        }
    }
}
