// Stand-in for the platform's server-side user session (Ufida.T.EAP.Aop.Session.UserSession): values a service keeps for the user between calls,
// by names compared without case (the parts read the user as "UserInfo" and as "userInfo").
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Aop.Session
{
    [Serializable]
    public class UserSession
    {
        public void removeAttribute(string key)
        {
            if (key != null)
                values.Remove(key);
        }
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>A missing key reads as null.</summary>
        public object this[string key]
        {
            get { object value; return key != null && values.TryGetValue(key, out value) ? value : null; }
            set { values[key] = value; }
        }
    }
}
