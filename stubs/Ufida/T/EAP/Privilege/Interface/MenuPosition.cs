// Stand-in for the platform's positions of a menu's buttons (Ufida.T.EAP.Privilege.Interface.MenuPosition): the numbers IOperationService takes.
namespace Ufida.T.EAP.Privilege.Interface
{
    public static class MenuPosition
    {
        public const int MenuBar = 0;
        public const int Toolbar = 1;
    }
}
