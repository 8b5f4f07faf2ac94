// Stand-in for the platform's view page (Ufida.T.BAP.Web.Base.TongPage): a page that hosts a named view. Once its controls are loaded
// it hands them (ViewControls, by the names the view's controller looks them up by) to the view's controller, which its view set names
// (eap_viewset: the row of the page's path, else of the view's name; its parameters in eap_viewsetitem), and the controller runs its
// steps; the controller stays in the session for the page's ajax calls.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using Ufida.T.EAP.Dal;

namespace Ufida.T.BAP.Web.Base
{
    public class TongPage : ControllerView
    {
        /// <summary>The controls the page handed over, by the names the view's controller looks them up by.</summary>
        public Dictionary<string, Control> ViewControls { get; private set; }

        protected virtual string ViewName
        {
            get { return GetType().Name; }
        }

        /// <summary>The view's controls by their ids (a page of the view's own names them itself).</summary>
        protected virtual Dictionary<string, Control> CollectControls()
        {
            var controls = new Dictionary<string, Control>();
            var pending = new Stack<Control>(Controls.Cast<Control>());
            while (pending.Count > 0)
            {
                Control control = pending.Pop();
                if (!string.IsNullOrEmpty(control.ID))
                    controls[control.ID] = control;
                foreach (Control child in control.Controls)
                    pending.Push(child);
            }
            return controls;
        }

        /// <summary>The controller the view set of this view names, with the set's parameters in the context; null when none names one.</summary>
        protected virtual IController GetController(ControllerContext ctx)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("url", AppRelativeVirtualPath == null ? "" : AppRelativeVirtualPath.TrimStart('~', '/'));
            session.addParamenter("view", ViewName);
            DataTable sets = session.findDataTable("select id, viewcontroller from eap_viewset where (lower(viewurl) = lower(@url) or lower(name) = lower(@view))"
                + " and coalesce(viewcontroller, '') <> '' order by case when lower(viewurl) = lower(@url) then 0 else 1 end limit 1");
            if (sets.Rows.Count == 0)
                return null;
            session.addParamenter("id", sets.Rows[0]["id"].ToString());
            foreach (DataRow item in session.findDataTable("select parametercode, parametervalue from eap_viewsetitem where idviewset = @id").Rows)
                ctx.Parameters[item["parametercode"].ToString()] = item["parametervalue"].ToString();
            string name = sets.Rows[0]["viewcontroller"].ToString();
            Type type = Type.GetType(name) ?? Ufida.T.EAP.Aop.ServiceFactory.Classes().First(t => t.FullName == name.Split(',')[0].Trim());
            return (IController)Activator.CreateInstance(type);
        }

        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);
            ViewControls = CollectControls();
            var context = new ControllerContext { View = this, ViewControls = ViewControls };
            IController controller = GetController(context);
            if (controller == null)
                return;
            controller.Execute(context);
            Session[controller.GetType().FullName] = controller;
        }
    }
}
