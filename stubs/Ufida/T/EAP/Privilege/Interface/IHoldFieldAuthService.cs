// Stand-in for the platform's field-rights service (Ufida.T.EAP.Privilege.Interface.IHoldFieldAuthService).
namespace Ufida.T.EAP.Privilege.Interface
{
    public interface IHoldFieldAuthService
    {
        public bool IsHasFieldAuth(object userId, string businessCode, string fieldName);
        int GetFieldAuthType(object userId, string businessCode, string fieldCode);
    }
}
