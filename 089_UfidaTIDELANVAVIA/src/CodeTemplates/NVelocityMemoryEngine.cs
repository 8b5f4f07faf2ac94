using System.Collections;
using System.IO;
using NVelocity;
using NVelocity.Context;
using NVelocity.Exception;

namespace CodeTemplates
{
    /// <summary>
    /// 基于字符串的模板引擎
    /// </summary>
    public sealed class NVelocityMemoryEngine : NVelocityEngineBase, INVelocityEngine
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="NVelocityMemoryEngine" /> class.
		/// </summary>
		/// <param name="cacheTamplate">if cache tamplate, Set TRUE</param>
        internal NVelocityMemoryEngine(bool cacheTamplate)
            : base(cacheTamplate)
        {
            // No resource loader is configured, because every template arrives as a string passed
            // to Evaluate.
            Init();
        }

		/// <summary>
		/// Processes the specified context.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="template">The template.</param>
		/// <returns></returns>
		public string Process(IDictionary context, string template)
		{
			StringWriter writer	= new StringWriter();
			try
			{
				// "mystring" is only the log tag Evaluate uses in its messages. It does not name a
				// resource.
				Evaluate(CreateContext(context), writer, "mystring", template);
			}
			catch(ParseErrorException pee)
			{
				// Unlike the file engine, method-call failures are caught here too. Parse and
				// method errors become the returned text.
				return pee.Message;
			}
			catch(MethodInvocationException pee)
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
		/// <param name="template">The template.</param>
		public void Process(IDictionary context, TextWriter writer, string template)
		{
			try
			{
				Evaluate(CreateContext(context), writer, "mystring", template);
			}
			catch(ParseErrorException pee)
			{
				writer.Write(pee.Message);
			}
			catch(MethodInvocationException pee)
			{
				writer.Write(pee.Message);
			}
		}
	}
}
