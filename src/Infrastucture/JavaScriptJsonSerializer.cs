/*
 * Serializes objects to JSON and back with the framework's JavaScriptSerializer, creating a new
 * serializer on every call so that no settings or state carry over.
 */
using System.Web;
using NewsletterStudio.Core.Interfaces;

namespace NewsletterStudio.Infrastucture
{
    public class JavaScriptJsonSerializer : IJsonSerializer
    {
        public T Deserialize<T>(string obj)
        {
            var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            return serializer.Deserialize<T>(obj);
        }

        public string Serialize(object obj)
        {
            var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            return serializer.Serialize(obj);
        }
    }
}
