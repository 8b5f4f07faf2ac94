// Stand-in for the platform's cache manager (Ufida.T.EAP.VCache.CacheManager): the memory caches of this process, by key.
using System.Collections;
using System.Collections.Generic;

namespace Ufida.T.EAP.VCache
{
    public static class CacheManager
    {
        private static readonly Dictionary<string, ICache> caches = new Dictionary<string, ICache>();

        /// <summary>The cache kept under the key, else a new one (kept once SetMemoryCache is called).</summary>
        public static ICache getMemoryCache(string key)
        {
            lock (caches)
            {
                ICache cache;
                return caches.TryGetValue(key, out cache) ? cache : new MemoryCache();
            }
        }

        public static bool HasCache(string key)
        {
            lock (caches)
                return caches.ContainsKey(key);
        }

        public static void SetMemoryCache(string key, ICache cache)
        {
            lock (caches)
                caches[key] = cache;
        }

        public static void ClearAll()
        {
            lock (caches)
                caches.Clear();
        }

        private class MemoryCache : ICache
        {
            private readonly Dictionary<string, Hashtable> items = new Dictionary<string, Hashtable>();

            public bool Contains(string key)
            {
                lock (items)
                    return items.ContainsKey(key);
            }

            public Hashtable this[string key]
            {
                get { lock (items) { Hashtable value; return items.TryGetValue(key, out value) ? value : null; } }
                set { lock (items) items[key] = value; }
            }

            public void Add(string key, Hashtable value)
            {
                lock (items)
                    items.Add(key, value);
            }
        }
    }
}
