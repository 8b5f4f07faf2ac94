// Stand-in for the platform's insertion-ordered dictionary (Ufida.T.BAP.Util.DictionaryWithInsert).
using System;
using System.Collections.Generic;

namespace Ufida.T.BAP.Util
{
    [Serializable]
    public class DictionaryWithInsert<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
