/*
 * Contract for a count looked up by a list item's value.
 */
namespace NewsletterStudio.Bll.Providers
{
    public interface ICountable
    {
        int GetCount(string listItemValue);
    }
}
