// Stand-in for the platform namespace Ufida.T.BAP.BusinessApplication.Validation, which the IDE parts (059/068/088/090) import but none of whose types they call: it holds no public type.
namespace Ufida.T.BAP.BusinessApplication.Validation
{
    internal static class NamespaceNote
    {
    }
}
