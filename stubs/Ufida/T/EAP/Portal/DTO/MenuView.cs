// Stand-in for the platform's portal menu item (Ufida.T.EAP.Portal.DTO.MenuView): a node of the menu tree sent to the portal.
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Portal.DTO
{
    [Serializable]
    public class MenuView
    {
        public MenuView()
        {
            Items = new List<MenuView>();
        }

        public string Text { get; set; }
        public string Url { get; set; }
        public string Code { get; set; }
        public string AccessKey { get; set; }
        public bool IsSeparator { get; set; }
        public List<MenuView> Items { get; set; }
    }
}
