// Stand-in for the platform's operation (toolbar button rights) service interface (Ufida.T.EAP.Privilege.Interface.IOperationService).
namespace Ufida.T.EAP.Privilege.Interface
{
    public interface IOperationService
    {
        /// <summary>The buttons (a List of SystemObject.ToolButtonInfo) of the menu at a position (MenuPosition).</summary>
        System.Collections.IList GetButtons(string menuCode, int position);

        /// <summary>The operations of the menu at a position: rows ID, ParentId, OperationName, Title, Visibility.</summary>
        Ufida.T.EAP.Data.UFTable GetOperation(string menuCode, int position);
    }
}
