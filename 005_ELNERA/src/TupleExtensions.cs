using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Deterministic extension methods for <see cref="Tuple"/>s.
/// </summary>
public static class TupleExtensions
{
	/// <summary>
	/// Converts a sequence of key/value tuples to a <see cref="Dictionary{TKey,TValue}"/>.
	/// </summary>
	/// <typeparam name="T0">The type of the elements of source.</typeparam>
	/// <typeparam name="T1">The type of the entries within tuples.</typeparam>
	/// <param name="tuple">The sequence of tuples to convert to a <see cref="Dictionary{TKey,TValue}"/>.</param>
	/// <returns>Returns the Dictionary{TKey, TValue} that contains the values from the input sequence.</returns>
	public static Dictionary<T0, T1> ToDictionary<T0, T1>(this IEnumerable<(T0, T1)> tuple) =>
		tuple.ToDictionary(t => t.Item1, t => t.Item2);
}
