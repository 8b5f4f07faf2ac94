// Stand-in for the platform's service-contract marker (Ufida.T.EAP.AopBase.ServiceContractAopAttribute): marks a class the service runtime hands out; it changes nothing here.
using System;

namespace Ufida.T.EAP.AopBase
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = true)]
    public class ServiceContractAopAttribute : Attribute
    {
    }
}
