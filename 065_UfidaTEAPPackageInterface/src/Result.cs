/*
 * Response model with a code, a message and a body holding iOS and Android URLs and a version
 * number, serialized whole to JSON through JavaScriptSerializer.
 */
using System.Web.Script.Serialization;
namespace Ufida.T.EAP.Package.Interface
{
	public class Result
	{
		public string Code
		{
			get
			{
				return code;
			}
			set
			{
				code = value;
			}
		}

		public Body Data
		{
			get
			{
				return data;
			}
			set
			{
				data = value;
			}
		}

		public string ToJson()
		{
			System.Web.Script.Serialization.JavaScriptSerializer jscript = new System.Web.Script.Serialization.JavaScriptSerializer();
			try
			{
				return jscript.Serialize(this);
			}
			catch (System.Exception)
			{
				// Any serialization exception is swallowed and yields an empty JSON object instead
				// of propagating.
				return "{}";
			}
		}

		public string Message
		{
			get
			{
				return message;
			}
			set
			{
				message = value;
			}
		}

		private string code = string.Empty;
		/// <summary>
		/// Data starts as an empty Body, so the JSON always holds a data object with empty URLs
		/// even when nothing was set.
		/// </summary>
		private Body data = new Body();
		private string message = string.Empty;
	}

	public class Body
	{
		public string IOSUrl
		{
			get
			{
				return iosurl;
			}
			set
			{
				iosurl = value;
			}
		}

		public string AndroidUrl
		{
			get
			{
				return androidUrl;
			}
			set
			{
				androidUrl = value;
			}
		}

		public int Versionno
		{
			get
			{
				return versionno;
			}
			set
			{
				versionno = value;
			}
		}

		private string iosurl = string.Empty;
		private string androidUrl = string.Empty;
		/// <summary>
		/// Starts at -1, so an unset version serializes as -1 rather than 0.
		/// </summary>
		private int versionno = -1;
	}
}
