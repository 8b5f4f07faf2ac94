// Stand-in for the platform's field-permission service (Ufida.T.EAP.Privilege.Interface.IFieldAuthService).
namespace Ufida.T.EAP.Privilege.Interface
{
    public interface IFieldAuthService
    {
        /// <summary>The fields of the business (menu code) the user is granted.</summary>
        FieldAuthList GetFieldAuth(string userId, string businessCode);
    }
}
