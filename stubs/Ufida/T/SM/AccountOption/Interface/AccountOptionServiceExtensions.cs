// Stand-in for the platform's typed form of an account option (IAccountOptionService.GetAccValue<T>): the value GetAccValue(typeof(T), name) gives.
namespace Ufida.T.SM.AccountOption.Interface
{
    public static class AccountOptionServiceExtensions
    {
        public static T GetAccValue<T>(this IAccountOptionService service, string optionName)
        {
            return (T)service.GetAccValue(typeof(T), optionName);
        }
    }
}
