// Stand-in for the platform namespace Ufida.T.EAP.FormReport.BP.BizRule.Interface.FromulaManage, which 098 import(s) but none of whose types they call: it holds no public type.
namespace Ufida.T.EAP.FormReport.BP.BizRule.Interface.FromulaManage
{
    internal static class NamespaceNote
    {
    }
}
