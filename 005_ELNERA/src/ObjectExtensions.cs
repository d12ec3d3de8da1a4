using System;

using UnityEngine;

/// <summary>
/// Deterministic extension methods for <see cref="UnityEngine.Object"/>.
/// This class is used to override implicit <see cref="UnityEngine.Object"/> checks to standard C# pointer checks.
/// </summary>
public static class ObjectExtensions
{
	/// <summary>
	/// Retrieves the instance if it is not null and the replacement if it is null.
	/// </summary>
	/// <typeparam name="T">The type of the components.</typeparam>
	/// <param name="instance">The <see cref="UnityEngine.Object"/> that is being null-checked and returned.</param>
	/// <param name="other">The value that will be returned if the instance is null.</param>
	/// <returns>Returns the instance if it is not null.<br />Otherwise returns the replacement that is explicitly defined.</returns>
	public static T Or<T>(this T instance, T other) where T : UnityEngine.Object => instance != null ? instance : other;

	/// <summary>
	/// Retrieves the instance if it is not null and the replacement if it is null.
	/// </summary>
	/// <typeparam name="T">The type of the components.</typeparam>
	/// <param name="instance">The <see cref="UnityEngine.Object"/> that is being null-checked and returned.</param>
	/// <param name="other">The value that will be returned if the instance is null.</param>
	/// <returns>Returns the instance if it is not null.<br />Otherwise returns the replacement that is explicitly defined.</returns>
	public static T Or<T>(this T instance, Func<T> other) where T : UnityEngine.Object => instance != null ? instance : other();
}
