// Stand-in for the platform namespace Ufida.T.SM.AccountOption.ServiceAgent, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.SM.AccountOption.ServiceAgent
{
    public static class NamespaceOfSMAccountOptionServiceAgent
    {
    }
}
