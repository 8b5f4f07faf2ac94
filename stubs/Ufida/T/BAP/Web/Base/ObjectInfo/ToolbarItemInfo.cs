// Stand-in for the platform's menu/toolbar item description (Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo): id, text, state and sub-items.
using System.Collections.Generic;

namespace Ufida.T.BAP.Web.Base.ObjectInfo
{
    public class ToolbarItemInfo
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public bool Enable { get; set; }
        public bool Visible { get; set; }
        public bool HasEvent { get; set; }
        public List<ToolbarItemInfo> Items { get; set; }
    }
}
