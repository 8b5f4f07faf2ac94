// Stand-in for the platform's free item description (Ufida.T.EAP.SystemObject.FreeItemInfo).
namespace Ufida.T.EAP.SystemObject
{
    public class FreeItemInfo
    {
        public string Name { get; set; }
        public int MaxLength { get; set; }
    }
}
