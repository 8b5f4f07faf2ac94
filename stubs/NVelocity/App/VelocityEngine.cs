// Stand-in for NVelocity's engine (NVelocity.App.VelocityEngine; NVelocity is not served on NuGet): properties, templates loaded from the
// "file.resource.loader.path" folder, and Evaluate of a template text. It runs the common part of the Velocity language: references
// ($x, $!x, ${x}, $x.Prop, $x.Method(args)), ## comments, #set, #foreach ... #end, #if / #elseif / #else ... #end (true, not null, ==, !=).
using System.Collections;
using System.IO;
using NVelocity.Context;
using NVelocity.Exception;

namespace NVelocity.App
{
    public class VelocityEngine
    {
        private readonly Hashtable properties = new Hashtable();

        public void SetProperty(string key, object value)
        {
            properties[key] = value;
        }

        public void Init()
        {
        }

        public Template GetTemplate(string name)
        {
            string path = Path.Combine(System.Convert.ToString(properties["file.resource.loader.path"]) ?? "", name);
            if (!File.Exists(path))
                throw new ResourceNotFoundException("Unable to find resource '" + name + "'");
            return new Template(name, File.ReadAllText(path));
        }

        public bool Evaluate(IContext context, TextWriter writer, string logTag, string template)
        {
            new TemplateRunner(context).Run(template, writer);
            return true;
        }
    }
}
