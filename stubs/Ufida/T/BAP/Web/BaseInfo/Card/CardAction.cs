// Stand-in for the platform's actions of an archive card (Ufida.T.BAP.Web.BaseInfo.Card.CardAction).
namespace Ufida.T.BAP.Web.BaseInfo.Card
{
    public enum CardAction
    {
        New,
        Load,
        Save,
        Delete
    }
}
