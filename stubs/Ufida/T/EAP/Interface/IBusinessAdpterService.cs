// Stand-in for the platform's business adapter service interface (Ufida.T.EAP.Interface.IBusinessAdpterService): the toolbar buttons of a menu.
using System.Collections.Generic;
using Ufida.T.EAP.SystemObject;

namespace Ufida.T.EAP.Interface
{
    public interface IBusinessAdpterService
    {
        IList<ToolButtonInfo> getToolBarButtons(string menuCode, int position);
    }
}
