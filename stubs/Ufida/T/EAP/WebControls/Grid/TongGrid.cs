// Stand-in for the platform's grid control (Ufida.T.EAP.WebControls.Grid.TongGrid): the third-party grid (SmartGrid) under the platform's name.
namespace Ufida.T.EAP.WebControls.Grid
{
    public class TongGrid : Smart.Web.UI.WebControls.SmartGrid
    {
        public bool RowHeaderVisible { get; set; }
        public bool AllowPaging { get; set; }
        public bool ShowRowCheckBox { get; set; }
        /// <summary>The client functions called when a cell's value changes and when a row is clicked.</summary>
        public string OnValueChange { get; set; }
        public string OnRowClick { get; set; }
        /// <summary>The grid's definition, and the XML of its multi-row header (&lt;col&gt; elements).</summary>
        public Ufida.T.EAP.SystemObject.TongGrid.TableInfo TableInfo { get; set; }
        public string MultirowHeaderXml { get; set; }
    }
}
