// Stand-in for the platform namespace Ufida.T.SM.LoginDialog.DTO, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.SM.LoginDialog.DTO
{
    public static class NamespaceOfSMLoginDialogDTO
    {
    }
}
