namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 单据数量生成器
    /// </summary>
    public interface IQuantityGenerator
    {
        /// <summary>
        /// 生成单据数量
        /// </summary>
        /// <returns>单据数量SQl片段</returns>
        string Generate();
    }
}
