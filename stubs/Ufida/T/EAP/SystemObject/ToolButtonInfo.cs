// Stand-in for the platform's toolbar button description (Ufida.T.EAP.SystemObject.ToolButtonInfo): a button of a menu, with its sub-buttons.
using System.Collections.Generic;

namespace Ufida.T.EAP.SystemObject
{
    public class ToolButtonInfo
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public List<ToolButtonInfo> Items { get; set; } = new List<ToolButtonInfo>();
        public object ID { get; set; }
        public string ToolTip { get; set; }

        /// <summary>Takes the button from a row of the menu's operations (ID, OperationName, Title, ToolTip where the row has them).</summary>
        public void SetData(System.Data.DataRow row)
        {
            System.Data.DataColumnCollection columns = row.Table.Columns;
            ID = columns.Contains("ID") ? row["ID"] : null;
            Name = columns.Contains("OperationName") ? System.Convert.ToString(row["OperationName"]) : Name;
            Title = columns.Contains("Title") ? System.Convert.ToString(row["Title"]) : Title;
            ToolTip = columns.Contains("ToolTip") ? System.Convert.ToString(row["ToolTip"]) : Title;
        }
    }
}
