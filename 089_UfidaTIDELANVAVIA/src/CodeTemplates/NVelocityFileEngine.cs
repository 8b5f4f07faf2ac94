using System.Collections;
using System.IO;
using NVelocity;
using NVelocity.Context;
using NVelocity.Exception;

namespace CodeTemplates
{
	/// <summary>
	/// the file engine
	/// </summary>
    public sealed class NVelocityFileEngine : NVelocityEngineBase, INVelocityEngine
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="NVelocityFileEngine" /> class.
		/// </summary>
		/// <param name="templateDirectory">The template directory.</param>
		/// <param name="cacheTemplate">if cache template, Set TRUE</param>
        internal NVelocityFileEngine( string templateDirectory, bool cacheTemplate)
            : base(cacheTemplate)
        {
            // Both properties must be set before Init(), because Init builds the file loader from
            // them; template names are then resolved under templateDirectory.
            SetProperty("resource.loader", "file");
            SetProperty("file.resource.loader.path", templateDirectory);
            Init();
        }
		

		/// <summary>
		/// Processes the template.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="templateName">Name of the template.</param>
		/// <returns></returns>
		public string Process(IDictionary context, string templateName)
		{
			// A missing template or a parse error is returned as the result text instead of being
			// thrown, so callers get a string either way. Other exceptions still propagate.
			StringWriter writer	= new StringWriter();
			try
			{	
				Template template	= GetTemplate(templateName);
				template.Merge(CreateContext(context), writer);
			}
			catch(ResourceNotFoundException rnfe)
			{
				return rnfe.Message;
			}
			catch(ParseErrorException pee)
			{
				return pee.Message;
			}
			return writer.ToString();
		}

        /// <summary>
        /// Processes the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="writer">The writer.</param>
        /// <param name="templateName">Name of the template.</param>
        public void Process(IDictionary context, TextWriter writer, string templateName)
        {
            // Same error handling as above, except the message is written to the caller's writer.
            try
            {
                Template template = GetTemplate(templateName);                
                template.Merge(CreateContext(context), writer);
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
	}
}
