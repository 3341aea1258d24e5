// Stand-in for the Mosframe.Linq helpers, handing each call on to System.Linq.
using System;
using System.Collections.Generic;

namespace Mosframe.Linq
{
    public static class Enumerable
    {
        public static IEnumerable<TResult> Select<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector)
        {
            return System.Linq.Enumerable.Select(source, selector);
        }

        public static TSource[] ToArray<TSource>(this IEnumerable<TSource> source)
        {
            return System.Linq.Enumerable.ToArray(source);
        }

        public static IEnumerable<TSource> OrderBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            return System.Linq.Enumerable.OrderBy(source, keySelector);
        }

        public static List<TSource> ToList<TSource>(this IEnumerable<TSource> source)
        {
            return System.Linq.Enumerable.ToList(source);
        }
    }
}
