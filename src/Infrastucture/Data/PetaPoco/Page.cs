using System.Collections.Generic;

namespace NewsletterStudio.Infrastucture.Data.PetaPoco
{
    /// <summary>
    /// One page of rows; pages are 1-based and TotalItems counts all pages.
    /// </summary>
    public class Page<T>
    {
        public long TotalItems { get; set; }
        public List<T> Items { get; set; }
    }
}
