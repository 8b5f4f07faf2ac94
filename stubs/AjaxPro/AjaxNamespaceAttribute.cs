// Stand-in for AjaxPro's AjaxNamespaceAttribute: the name of the client-side proxy object of a type.
using System;

namespace AjaxPro
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Enum)]
    public class AjaxNamespaceAttribute : Attribute
    {
        public AjaxNamespaceAttribute(string clientNamespace)
        {
            ClientNamespace = clientNamespace;
        }

        public string ClientNamespace { get; private set; }
    }
}
