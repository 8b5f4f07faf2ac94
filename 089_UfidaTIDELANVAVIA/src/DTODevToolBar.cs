/*
 * Adds developer commands to a page toolbar. When the event data is a list of toolbar items, it
 * reuses or creates the entry with Id "dev" and appends three metadata-generation items to it. The
 * toolbar and dev fields stay set after the call, so an override can keep extending the same
 * entry.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.Web.Base.ObjectInfo;
using Ufida.T.EAP.AppBase;

namespace Ufida.T.IDE.LANVAVIA
{
    /// <summary>
    /// 开发工具条
    /// </summary>
    public class DTODevToolBar : IAppHandler
    {
        #region IAppHandler 实现

        /// <summary>
        /// Holds the event's list after each call; it is null when e.Data is not a
        /// List&lt;ToolbarItemInfo&gt;, and then nothing else happens.
        /// </summary>
        protected List<ToolbarItemInfo> toolbar;

        protected ToolbarItemInfo dev;



        public virtual void AppEventHandler(object sender, AppEventArgs e)
        {
            toolbar = e.Data as List<ToolbarItemInfo>;
            if (toolbar != null)
            {
                // The match ignores case, so an existing entry with Id "DEV" is reused rather than
                // duplicated.
                dev = toolbar.Find(o => "dev".Equals(o.Id, StringComparison.CurrentCultureIgnoreCase));
                if (dev == null)
                {
                    dev = new ToolbarItemInfo { Text = "开发", Id = "dev", HasEvent = false, Items = new List<ToolbarItemInfo>() };
                    toolbar.Add(dev);
                }
                // An entry that already exists may have a null Items list; this check guarantees
                // the Adds below have a list to append to.
                if (dev.Items == null)
                {
                    dev.Items = new List<ToolbarItemInfo>();
                }
                // There is no check for existing items, so raising the event twice on the same
                // list appends these three a second time.
                dev.Items.Add(new ToolbarItemInfo { Text = "生成单据元数据", Id = "devCreateVouInfo", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "生成栏目元数据", Id = "devCreateColumnInfo", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "生成参照元数据", Id = "devCreateRefSetInfo", HasEvent = true });
            }
        }

        #endregion
    }
}
