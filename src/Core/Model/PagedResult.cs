/*
 * One page of Items, with a TotalCount that is held separately from them.
 */
using System.Collections.Generic;

namespace NewsletterStudio.Core.Model
{
    public class PagedResult<T>
    {
        public long TotalCount { get; set; }
        public IList<T> Items { get; set; }
    }
}
