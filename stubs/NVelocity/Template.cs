// Stand-in for NVelocity's loaded template (NVelocity.Template; NVelocity is not served on NuGet): its text, merged with a context by the engine.
using System.IO;
using NVelocity.Context;

namespace NVelocity
{
    public class Template
    {
        internal Template(string name, string text)
        {
            Name = name;
            Text = text;
        }

        public string Name { get; private set; }
        internal string Text { get; private set; }

        public void Merge(IContext context, TextWriter writer)
        {
            new NVelocity.App.TemplateRunner(context).Run(Text, writer);
        }
    }
}
