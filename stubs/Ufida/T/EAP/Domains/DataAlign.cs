// Stand-in for the platform's column alignment (Ufida.T.EAP.Domains.DataAlign).
namespace Ufida.T.EAP.Domains
{
    public enum DataAlign
    {
        Left = 1,
        Center = 2,
        Right = 3
    }
}
