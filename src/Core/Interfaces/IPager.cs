/*
 * Describes one page of results by number, size, and start and end rows.
 */
namespace NewsletterStudio.Core.Interfaces
{
    public interface IPager
    {
        int Page { get; }
        int PageSize { get; }
        int StartRow { get; }
        int EndRow { get; }
    }
}
