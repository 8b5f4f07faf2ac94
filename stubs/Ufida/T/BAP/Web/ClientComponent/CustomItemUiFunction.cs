// Stand-in for the platform's custom menu builder (Ufida.T.BAP.Web.ClientComponent.CustomItemUiFunction): the items added become the
// script's array customItems (JSON of the item descriptions).
using System.Collections.Generic;
using System.Web.Script.Serialization;
using Ufida.T.BAP.Web.Base.ObjectInfo;

namespace Ufida.T.BAP.Web.ClientComponent
{
    public class CustomItemUiFunction
    {
        private readonly List<ToolbarItemInfo> items = new List<ToolbarItemInfo>();

        public void AddItem(ToolbarItemInfo item)
        {
            items.Add(item);
        }

        public string GetScript()
        {
            return "var customItems = " + new JavaScriptSerializer().Serialize(items) + ";";
        }
    }
}
