// Stand-in for the platform's enumeration cache (Ufida.T.EAP.DataStruct.DataCache.EnumCache): an item of an enumeration by names,
// read through IEnumService.
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;

namespace Ufida.T.EAP.DataStruct.DataCache
{
    public static class EnumCache
    {
        public static EnumItem getEnumItemByName(string enumName, string itemName)
        {
            return ((IEnumService)ServiceFactory.getService(typeof(IEnumService))).getEnumItembyEnumNameItemName(enumName, itemName);
        }
    }
}
