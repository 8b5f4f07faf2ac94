// Stand-in for the app store's sort order (Ufida.T.EAP.AppStore.DTO.OrderbyType).
namespace Ufida.T.EAP.AppStore.DTO
{
    public enum OrderbyType
    {
        asc,
        desc
    }
}
