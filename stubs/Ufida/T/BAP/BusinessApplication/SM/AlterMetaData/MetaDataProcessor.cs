// Stand-in for the platform's account metadata properties (Ufida.T.BAP.BusinessApplication.SM.AlterMetaData.MetaDataProcessor):
// a property of a module (edition and feature switches such as SM/StdIERP) is a row of sm_accinformation; unset reads as
// empty (its callers compare it or call Equals on it: a switch never set is off).
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.BAP.BusinessApplication.SM.AlterMetaData
{
    public static class MetaDataProcessor
    {
        public static string GetProperty(string module, string name)
        {
            return AccountOptionService.Read(module, name) ?? string.Empty;
        }
    }
}
