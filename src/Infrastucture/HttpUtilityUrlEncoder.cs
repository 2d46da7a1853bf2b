/*
 * Wraps HttpUtility URL encoding and decoding; Decode turns '+' into a space as well as resolving
 * percent escapes.
 */
using System.Web;

namespace NewsletterStudio.Infrastucture
{
	public class HttpUtilityUrlEncoder : IUrlEncoder
	{
		public string Encode(string str)
		{
			return HttpUtility.UrlEncode(str);
		}

		public string Decode(string str)
		{
			return HttpUtility.UrlDecode(str);
		}
	}
}
