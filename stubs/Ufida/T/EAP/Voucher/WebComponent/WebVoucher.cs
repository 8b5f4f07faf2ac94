// Stand-in for the platform's voucher page control (Ufida.T.EAP.Voucher.WebComponent.WebVoucher): the head fields, the
// head and body tab strips and the grids a voucher template is rendered into; the client functions the page names go to the
// page as its attributes.
using System.Collections.Generic;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.WebControls.Grid;

namespace Ufida.T.EAP.Voucher.WebComponent
{
    public class WebVoucher : System.Web.UI.WebControls.WebControl
    {
        private readonly List<LabelControl> labelControls = new List<LabelControl>();
        private readonly TabStrip headTabs = new TabStrip();
        private readonly TabStrip bodyTabs = new TabStrip();
        private readonly List<TongGrid> grids = new List<TongGrid>();

        public List<LabelControl> LabelControls { get { return labelControls; } }
        public TabStrip HeadTabs { get { return headTabs; } }
        public TabStrip BodyTabs { get { return bodyTabs; } }
        public List<TongGrid> Grids { get { return grids; } }

        /// <summary>The client function called once the voucher is laid out.</summary>
        public string AfterLoadVoucherClientEvent { get; set; }

        /// <summary>The edit control of the head field of that name (any case), null when the voucher has none.</summary>
        public Ufida.T.EAP.WebControls.EditControl getLabelControl(string name)
        {
            LabelControl label = labelControls.Find(l => string.Equals(l.ID, name, System.StringComparison.OrdinalIgnoreCase));
            return label == null ? null : label.ctlControl as Ufida.T.EAP.WebControls.EditControl;
        }

        /// <summary>The voucher template laid out in the control.</summary>
        public Ufida.T.EAP.SystemObject.VoucherInfo Voucher { get; set; }

        /// <summary>The client function called when a reference field's value changes.</summary>
        public string OnRefChanged { get; set; }

        public Ufida.T.EAP.WebControls.EditControl getLabelControlByID(string name)
        {
            return getLabelControl(name);
        }

        protected override void AddAttributesToRender(System.Web.UI.HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (!string.IsNullOrEmpty(AfterLoadVoucherClientEvent))
                writer.AddAttribute("afterLoadVoucher", AfterLoadVoucherClientEvent);
            if (!string.IsNullOrEmpty(OnRefChanged))
                writer.AddAttribute("onRefChanged", OnRefChanged);
        }
    }
}
