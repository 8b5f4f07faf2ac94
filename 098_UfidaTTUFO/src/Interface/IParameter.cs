/*
 * Declares a parameter: Verify checks it, and SqlWhere gives its where text.
 */
namespace Ufida.T.TUFO.Interface
{
    /// <summary>
    /// 公式参数接口：参数校验与其where条件
    /// </summary>
    public interface IParameter
    {
        bool Verify();

        string SqlWhere();
    }
}
