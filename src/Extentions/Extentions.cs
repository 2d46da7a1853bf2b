/*
 * Adds two helpers. Batch splits any sequence into consecutive chunks of a fixed size, the last
 * one possibly shorter. SelectedValuesAsCommaSeparated joins the values of selected ListItems with
 * commas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;

namespace NewsletterStudio.Extentions
{
    public static class MoreEnumerable
    {
        /// <summary>
        /// This overload returns each chunk as is by passing the identity selector.
        /// </summary>
        public static IEnumerable<IEnumerable<TSource>> Batch<TSource>(this IEnumerable<TSource> source, int size)
        {
            return Batch(source, size, x => x);
        }

        /// <summary>
        /// The argument checks run as soon as Batch is called, because this method is not an
        /// iterator. BatchImpl itself runs lazily, only while it is being enumerated.
        /// </summary>
        public static IEnumerable<TResult> Batch<TSource, TResult>(this IEnumerable<TSource> source, int size, Func<IEnumerable<TSource>, TResult> resultSelector)
        {
            if (source == null) throw new ArgumentNullException("source");
            if (size <=0) throw new ArgumentOutOfRangeException("size");
            if (resultSelector == null) throw new ArgumentNullException("resultSelector");

            return BatchImpl(source, size, resultSelector);
        }

        private static IEnumerable<TResult> BatchImpl<TSource, TResult>(this IEnumerable<TSource> source, int size, Func<IEnumerable<TSource>, TResult> resultSelector)
        {
        TSource[] bucket = null;
        var count = 0;

        foreach (var item in source)
        {
            // A new array is allocated for each chunk, so a chunk already yielded is not
            // overwritten by later items.
            if (bucket == null)
                bucket = new TSource[size];

            bucket[count++] = item;
            if (count != size)
                continue;

            // With 7 items and size 3, this yields {1,2,3} and then {4,5,6}. Item 7 is left for
            // the final partial chunk.
            yield return resultSelector(bucket.Select(x => x));

            bucket = null;
            count = 0;
        }

        // Return the last bucket with all remaining elements
        if (bucket != null && count > 0)
            yield return resultSelector(bucket.Take(count));
        }
    }

    public static class ListItemCollectionExtentions
    {
        public static string SelectedValuesAsCommaSeparated(this ListItemCollection collection)
        {
            var commaSeparatedString = "";

            foreach (ListItem item in collection)
            {
                if (item.Selected)
                    commaSeparatedString = commaSeparatedString + item.Value + ",";
            }

            // Selected values a and b give "a,b", and no selection gives an empty string. TrimEnd
            // strips every trailing comma, including commas that belong to the last value, and
            // commas inside values are not escaped.
            return commaSeparatedString.TrimEnd(',');

        }   
    }
}
