// Stand-in for the print module's script builder of the Cell control (Ufida.T.EAP.Print.Controller.Cell): each call adds the matching call
// of the browser's Cell ActiveX object (named by the constructor) to a script; ToString gives the script.
using System.Text;
using System.Web;

namespace Ufida.T.EAP.Print.Controller
{
    public class Cell
    {
        private readonly string name;
        private readonly StringBuilder script = new StringBuilder();

        public Cell(string name)
        {
            this.name = name;
        }

        public void addScript(string line) { script.Append(line).Append("\n"); }
        public void SetCols(int cols, int sheet) { Call("SetCols", cols, sheet); }
        public void SetRows(int rows, int sheet) { Call("SetRows", rows, sheet); }
        public void MergeCells(int col1, int row1, int col2, int row2) { Call("MergeCells", col1, row1, col2, row2); }
        public void SetCellString(int col, int row, int sheet, string text) { Call("SetCellString", col, row, sheet, "'" + HttpUtility.JavaScriptStringEncode(text) + "'"); }
        public void SetCellAlign(int col, int row, int sheet, int align) { Call("SetCellAlign", col, row, sheet, align); }
        public void SetRowHeight(int mode, int height, int row, int sheet) { Call("SetRowHeight", mode, height, row, sheet); }
        public void SetCellFontStyle(int col, int row, int sheet, int style) { Call("SetCellFontStyle", col, row, sheet, style); }
        public void SetCellFont(int col, int row, int sheet, int font) { Call("SetCellFont", col, row, sheet, font); }
        public void SetCellInput(int col, int row, int sheet, int input) { Call("SetCellInput", col, row, sheet, input); }
        public void DrawGridLine(int col1, int row1, int col2, int row2, int type, int style, int color) { Call("DrawGridLine", col1, row1, col2, row2, type, style, color); }
        public void InsertCleanRow(int row, int count, int sheet) { Call("InsertCleanRow", row, count, sheet); }
        public void SetRowHidden(int row1, int row2) { Call("SetRowHidden", row1, row2); }

        private void Call(string method, params object[] args)
        {
            script.Append(name).Append('.').Append(method).Append('(').Append(string.Join(",", args)).Append(");\n");
        }

        public override string ToString()
        {
            return script.ToString();
        }
    }
}
