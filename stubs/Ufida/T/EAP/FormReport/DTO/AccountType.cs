// Stand-in for the form-report kind of account (Ufida.T.EAP.FormReport.DTO.AccountType): which menus and rights the report manager
// offers (ledger, standard edition, other).
namespace Ufida.T.EAP.FormReport.DTO
{
    public enum AccountType
    {
        Unknown,
        Other,
        Ledger,
        Standard
    }
}
