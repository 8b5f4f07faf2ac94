// Stand-in for the platform's id generator (Ufida.T.EAP.Domains.ObjectID): a new id for a row.
using System;

namespace Ufida.T.EAP.Domains
{
    public class ObjectID
    {
        public static Guid NewObjectID()
        {
            return Guid.NewGuid();
        }
    }
}
