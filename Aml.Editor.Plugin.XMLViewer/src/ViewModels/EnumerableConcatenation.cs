/*
 * Adds LINQ-style helpers that join several sequences into one and wrap a single value as a
 * sequence. The public methods check their arguments at once and then hand off to private
 * iterators. Null errors therefore appear at the call, while items are read lazily, in argument
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Aml.Editor.Plugin.XMLViewer.ViewModels
{
	public static class EnumerableConcatenation
	{
		/// <summary>
		/// Concatenates multiple enumerables to a single one
		/// </summary>
		/// <typeparam name="TSource"></typeparam>
		/// <param name="first"></param>
		/// <param name="source"></param>
		/// <returns></returns>
		public static IEnumerable<TSource> ConcatMultiple<TSource>(this IEnumerable<TSource> first, params IEnumerable<TSource>[] source)
		{
			if (first == null) {
				throw new ArgumentNullException("first");
			}
			// Every extra sequence is checked up front, so a null one fails before any item is
			// produced.
			if (source.Any(x=>x==null)) {
				throw new ArgumentNullException("source");
			}
			return ConcatIterator<TSource>(first, source);
		}

		public static IEnumerable<TSource> ConcatMultiple<TSource>(params IEnumerable<TSource>[] source)
		{
			if (source.Any(x=>x==null)) {
				throw new ArgumentNullException("source");
			}
			return ConcatIterator<TSource>(source);
		}

		/// <summary>
		/// Produces a one-element sequence; a null item is yielded as is.
		/// </summary>
		public static IEnumerable<T> FromSingleItem<T>(this T item)
		{
			yield return item;
		}
		
		private static IEnumerable<TSource> ConcatIterator<TSource>(params IEnumerable<TSource>[] source)
		{
			return source.SelectMany(enumerable => enumerable);
		}

		private static IEnumerable<TSource> ConcatIterator<TSource>(IEnumerable<TSource> first, params IEnumerable<TSource>[] source)
		{
			foreach (TSource element in first) {
				yield return element;
			}
			foreach (IEnumerable<TSource> enumerable in source) {
				foreach (TSource element in enumerable) {
					yield return element;
				}
			}
		}
	}
}
