namespace Ufida.T.SA.Report.Interface
{
    /// <summary>
    /// 经营全景服务 (no caller of its own methods in the parts)
    /// </summary>
    public interface IManageFullViewService
    {
    }
}
