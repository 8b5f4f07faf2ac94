// Stand-in for the platform's cache region (Ufida.T.EAP.VCache.ICache): tables kept by key.
using System.Collections;

namespace Ufida.T.EAP.VCache
{
    public interface ICache
    {
        bool Contains(string key);
        Hashtable this[string key] { get; set; }
        void Add(string key, Hashtable value);
    }
}
