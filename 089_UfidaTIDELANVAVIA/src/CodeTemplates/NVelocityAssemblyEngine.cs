/*
 * Renders NVelocity templates stored as manifest resources of one named assembly. The constructor
 * points the resource loader at that assembly before Init. Each Process call reads the template
 * text and evaluates it against a context built from the caller's dictionary.
 */
using System.Collections;
using System.IO;
using System.Reflection;
using NVelocity.Exception;

namespace CodeTemplates
{
	/// <summary>
	/// the assembly engine: templates are resources embedded in the named assembly
	/// </summary>
    public sealed class NVelocityAssemblyEngine : NVelocityEngineBase, INVelocityEngine
    {
        private readonly string assemblyName;

        internal NVelocityAssemblyEngine(string assemblyName, bool cacheTemplate)
            : base(cacheTemplate)
        {
            this.assemblyName = assemblyName;
            SetProperty("resource.loader", "assembly");
            SetProperty("assembly.resource.loader.assembly", assemblyName);
            Init();
        }

		public string Process(IDictionary context, string templateName)
		{
			StringWriter writer	= new StringWriter();
			Process(context, writer, templateName);
			return writer.ToString();
		}

        public void Process(IDictionary context, TextWriter writer, string templateName)
        {
            try
            {
                // A missing resource or a parse error does not propagate. Its message is written
                // into the output instead, so the caller receives it as the rendered text.
                Evaluate(CreateContext(context), writer, templateName, ReadTemplate(templateName));
            }
            catch (ResourceNotFoundException rnfe)
            {
                writer.Write(rnfe.Message);
            }
            catch (ParseErrorException pee)
            {
                writer.Write(pee.Message);
            }
        }

        /// <summary>
        /// The assembly is loaded by name on every call, and the resource name must match the
        /// manifest name exactly. Disposing the reader also closes the stream.
        /// </summary>
        private string ReadTemplate(string templateName)
        {
            Assembly assembly = Assembly.Load(assemblyName);
            Stream stream = assembly.GetManifestResourceStream(templateName);
            if (stream == null)
                throw new ResourceNotFoundException("Unable to find resource '" + templateName + "'");
            using (StreamReader reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }
	}
}
