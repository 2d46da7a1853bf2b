/*
 * Converts objects to JSON text and back to a requested type.
 */
namespace NewsletterStudio.Core.Interfaces
{
    public interface IJsonSerializer
    {

        T Deserialize<T>(string obj);
  
        string Serialize(object obj);
    }
}
