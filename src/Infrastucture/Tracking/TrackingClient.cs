/*
 * Posts one object as JSON to a URL without blocking the caller and without reporting any outcome.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Threading;
using NewsletterStudio.Core.Interfaces;

namespace NewsletterStudio.Infrastucture.Tracking
{
	public class TrackingClient
	{
		public object ObjectToSend;
		public string Url;

		public TrackingClient(string url, object trackingObject)
		{
			ObjectToSend = trackingObject;
			Url = url;
		}

		public void Send()
		{
			try
			{
				// A background thread does not keep the process alive, so a post still in progress
				// can be cut off at shutdown.
				var t = new Thread(SendTrack) { IsBackground = true };
				t.Start();
			}
			catch (Exception)
			{
				// Ignore
			}
		}

		private void SendTrack()
		{
			try
			{
                // The serializer comes from GlobalFactory.Current, so an installed factory decides
                // the JSON format.
                IJsonSerializer serializer = GlobalFactory.Current.JsonSerializer;
                using (var myWebClient = new WebClient())
                {
                    NameValueCollection myNameValueCollection = new NameValueCollection
                    {
                        { "obj", serializer.Serialize(ObjectToSend) }
                    };
                    // UploadValues sends an HTTP POST with the JSON in the form field "obj"; any
                    // network or serialization error is swallowed below.
                    myWebClient.UploadValues(Url, myNameValueCollection);
                }
			}
			catch (Exception)
			{
				// Ignore exception
			}
		}
	}
}
