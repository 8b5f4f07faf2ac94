// Stand-in for the platform's query command (Ufida.T.EAP.Domains.OqlCommand): the where text, the selected fields,
// the fields a uniqueness check compares (OPathStr, comma-separated) and whether a save first looks for the row.
namespace Ufida.T.EAP.Domains
{
    public class OqlCommand
    {
        public OqlCommand()
        {
            CheckExist = true;
        }

        public string WhereOql { get; set; }
        public string SelectOql { get; set; }
        public string OrderOql { get; set; }
        public string OPathStr { get; set; }
        public bool CheckExist { get; set; }
        public bool Distinct { get; set; }
        public int StandardLevel { get; set; }
        public bool IncludeAssociation { get; set; }
    }
}
