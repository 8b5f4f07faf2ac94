// Stand-in for the third-party grid control (Smart.Web.UI.WebControls.SmartGrid, not served by a registry): its column lists.
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace Smart.Web.UI.WebControls
{
    public class SmartGrid : WebControl
    {
        private readonly List<SmartGridColumn> columns = new List<SmartGridColumn>();
        private readonly List<SmartGridColumn> frozenColumns = new List<SmartGridColumn>();

        public List<SmartGridColumn> Columns { get { return columns; } }
        public List<SmartGridColumn> FrozenColumns { get { return frozenColumns; } }
    }
}
