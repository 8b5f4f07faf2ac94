using Ufida.T.EAP.MetaInfo;

namespace Ufida.T.IDE.BP
{
    /// <summary>
    /// The other half of the copy process: a copied voucher gets its message associations as a new one does.
    /// </summary>
    partial class VchCopyProcess
    {
        private static void SaveVchAssociateInfo(ParamContext pc)
        {
            VchCreateProcess.SaveVchAssociateInfo(pc);
        }
    }
}
