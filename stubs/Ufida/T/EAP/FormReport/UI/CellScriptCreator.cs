// Stand-in for the form-report script writer of the Cell report control (Ufida.T.EAP.FormReport.UI.CellScriptCreator): JavaScript
// that drives the control with the given element name. The control's registration code is the vendor's licence: none is written.
namespace Ufida.T.EAP.FormReport.UI
{
    public class CellScriptCreator
    {
        private readonly string name;

        public CellScriptCreator(string name)
        {
            this.name = name;
        }

        /// <summary>Sets the rows, the columns of a sheet, and a cell's text (col, row of the current sheet).</summary>
        public string SetRows(int rows, int sheet)
        {
            return name + ".SetRows(" + rows + "," + sheet + ");";
        }

        public string SetCols(int cols, int sheet)
        {
            return name + ".SetCols(" + cols + "," + sheet + ");";
        }

        public string S(int col, int row, string value)
        {
            return name + ".S(" + col + "," + row + "," + new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(value ?? "") + ");";
        }

        /// <summary>Signs in to the control (without a registration code).</summary>
        public string Login()
        {
            return name + ".Login(\"\",\"\",\"\",\"\");";
        }
    }
}
