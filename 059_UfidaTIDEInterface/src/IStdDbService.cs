/*
 * Inherits no other interface and works on a Hashtable: Load returns one, and Save and
 * GetDbNameList take one. A diff SQL builder and a bool connection check complete it.
 */
using System.Collections;
using System.Collections.Generic;

namespace Ufida.T.IDE.Interface
{
    public interface IStdDbService
    {
        Hashtable Load();
        bool Save(Hashtable hs);
        IList<string> GetDbNameList(Hashtable hs);
        string GetExportDiffMetaSql(string dtoName, string whereSQL);
        bool IsConnSuccess();
    }
}
