// Stand-in for the platform's kind of account a menu is asked for (Ufida.T.SM.Login.Interface.AccountCharacterEnum).
namespace Ufida.T.SM.Login.Interface
{
    public enum AccountCharacterEnum
    {
        PERSONNAMECHAR,
        // 001's name of the same kind
        BusinessUser = PERSONNAMECHAR
    }
}
