// Stand-in for the platform's serializable dictionary (Ufida.T.BAP.Base.DataStructure.SerializableDictionary).
using System;
using System.Collections.Generic;

namespace Ufida.T.BAP.Base.DataStructure
{
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
