/*
 * Handles an application event whose data is the toolbar item list. It makes sure the list holds
 * an item with Id "dev", matched ignoring letter case, and adds one labelled 开发 when none exists.
 * It also makes sure that item has a non-null Items list so entries can be appended. Event data
 * that is not such a list is ignored.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.Web.Base.ObjectInfo;

namespace Ufida.T.IDE.LANVAVIA
{
    /// <summary>
    /// 针对开发显示的插件
    /// </summary>
    public class DevToolBar:Ufida.T.EAP.AppBase.IAppHandler
    {
        #region IAppHandler 成员
        /// <summary>
        /// Protected so that an override can call this method and then use the list and the dev
        /// item it prepared. They hold the values from the most recent event.
        /// </summary>
        protected List<Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo> toolbar;
        protected ToolbarItemInfo dev;
        public virtual void AppEventHandler(object sender, Ufida.T.EAP.AppBase.AppEventArgs e)
        {
            toolbar = e.Data as List<ToolbarItemInfo>;
            if (toolbar != null)
            {
                dev = toolbar.Find(o => "dev".Equals(o.Id, StringComparison.CurrentCultureIgnoreCase));
                if (dev == null)
                {
                    dev = new ToolbarItemInfo()
                    {
                        Text = "开发",
                        Id = "dev",
                        HasEvent = false,
                        Items = new List<ToolbarItemInfo>(),
                    };
                    toolbar.Add(dev);
                }
                // An existing dev item found in the list may have no Items list, so one is created
                // here too.
                if (dev.Items == null)
                {
                    dev.Items = new List<ToolbarItemInfo>();
                }
            }
        }

        #endregion
    }
}
