/*
 * Renders a template against a dictionary of context values, either returning the text or writing
 * it to a supplied writer.
 */
namespace CodeTemplates
{
    using System.Collections;
    using System.IO;
    using NVelocity;
    using NVelocity.App;
    using NVelocity.Runtime;

    public interface INVelocityEngine
    {
        string Process(IDictionary context, string template);
        void Process(IDictionary context, TextWriter writer, string template);
    }
}
