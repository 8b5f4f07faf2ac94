// Stand-in for the platform's voucher page control (Ufida.T.EAP.Voucher.WebComponent.WebVoucher): the head fields, the
// head and body tab strips and the grids a voucher template is rendered into.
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
    }
}
