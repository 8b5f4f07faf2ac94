/*
 * Declares a formula: Result computes its table, and FormulaVerify checks it.
 */
using Ufida.T.EAP.Data;

namespace Ufida.T.TUFO.Interface
{
    /// <summary>
    /// 公式接口：一个报表函数（QC、QM、FS……）的计算与校验
    /// </summary>
    public interface IForumula
    {
        UFTable Result();

        bool FormulaVerify();
    }
}
