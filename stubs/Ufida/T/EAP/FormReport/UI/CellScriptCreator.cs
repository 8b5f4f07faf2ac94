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

        /// <summary>Signs in to the control (without a registration code).</summary>
        public string Login()
        {
            return name + ".Login(\"\",\"\",\"\",\"\");";
        }
    }
}
