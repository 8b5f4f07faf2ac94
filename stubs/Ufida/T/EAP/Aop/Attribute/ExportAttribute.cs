// Stand-in for the platform's component registration attribute (Ufida.T.EAP.Aop.Attribute.ExportAttribute): the
// contract a class is registered under, its name, scope and description. The stand-in's ServiceFactory finds
// classes by reflection, so nothing reads it.
using System;

namespace Ufida.T.EAP.Aop.Attribute
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ExportAttribute : System.Attribute
    {
        public ExportAttribute(Type contractType, string name, FactoryScopeEnu scope, string description)
        {
            ContractType = contractType;
            Name = name;
            Scope = scope;
            Description = description;
        }

        public Type ContractType { get; private set; }
        public string Name { get; private set; }
        public FactoryScopeEnu Scope { get; private set; }
        public string Description { get; private set; }
    }
}
