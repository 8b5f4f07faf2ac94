// Stand-in for the platform's client script object of a controller (Ufida.T.BAP.Web.Base.Attribute.ClientObjectAttribute): the
// name of the script class that drives the controller's view.
using System;

namespace Ufida.T.BAP.Web.Base.Attribute
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ClientObjectAttribute : System.Attribute
    {
        public ClientObjectAttribute(string clientObjectName)
        {
            ClientObjectName = clientObjectName;
        }

        public string ClientObjectName { get; private set; }
    }
}
