// Stand-in for the platform's WebForms MVC host page: the page runs the controller of its name (IDE/StdDB.aspx -> the ITController
// StdDBController) with its request; the view the controller makes finds its controls on the page.
using System;
using System.Linq;
using System.Web.UI;

namespace Ufida.T.BAP.Web.MVC
{
    public class ControllerPage : Page
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            string name = System.IO.Path.GetFileNameWithoutExtension(Request.FilePath) + "Controller";
            Type controller = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(Types)
                .FirstOrDefault(t => typeof(ITController).IsAssignableFrom(t) && !t.IsAbstract && string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
            if (controller == null)
                throw new System.Web.HttpException(404, "No controller " + name);
            ((ITController)Activator.CreateInstance(controller)).Execute(new RequestContext(this));
        }

        private static Type[] Types(System.Reflection.Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }
    }
}
