// Stand-in for the platform's report page with no simple search (Ufida.T.BAP.Web.Report.ReportBasic): the report page
// steps (ReportWithSimpleSearch's) plus PreLoad, its script files and help link.
using System.Collections.Generic;

namespace Ufida.T.BAP.Web.Report
{
    public class ReportBasic : ReportWithSimpleSearch
    {
        public ReportBasic()
        {
            JsFiles = new List<string>();
        }

        public bool HasHelpLink { get; set; }
        public List<string> JsFiles { get; private set; }

        protected void AddJsFile(string path)
        {
            JsFiles.Add(path);
        }

        protected virtual void AddJsFile2View()
        {
        }

        public virtual void PreLoad()
        {
        }
    }
}
