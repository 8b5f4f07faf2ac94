// Stand-in for the platform's check before a page opens (Ufida.T.BAP.Base.PagePreCondition.Interface.IPagePreConditionService).
namespace Ufida.T.BAP.Base.PagePreCondition.Interface
{
    public interface IPagePreConditionService
    {
        void Validate(string requestUrl, string menuCode, string[] functionCodes);
    }
}
