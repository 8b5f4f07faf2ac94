// Stand-in for the purchasing module's row-rights service (Ufida.T.PU.Interface.IPurchaseAuth).
namespace Ufida.T.PU.Interface
{
    public interface IPurchaseAuth
    {
        /// <summary>The signed-in user's row rights on the DTO as a condition; empty when the user is not restricted.</summary>
        string GetRowAuth(string dtoName);
    }
}
