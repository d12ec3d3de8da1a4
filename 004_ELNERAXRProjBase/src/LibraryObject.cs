/*
 * Abstract base for library objects, plus extension helpers that read a type's LibraryIdAttribute
 * id.
 */
using System;
using JetBrains.Annotations;
using Sirenix.Utilities;
using UnityEngine;

namespace ELNERA.XRProjBase {
	[RequireComponent(typeof(AxisTransform))]
	[DefaultFolder("Tools", Order = -1)]
	public abstract class LibraryObject : XRObject {
		public virtual bool IsHidden => false;
	}

	public static class LibraryObjectUtils {
		public static string GetLibraryId(this LibraryObject lib) {
			return GetLibraryId(lib.GetType());
		}

		public static string GetLibraryId<T>() where T : LibraryObject {
			return GetLibraryId(typeof(T));
		}

		public static string GetLibraryId(Type type) {
			// The attribute is read from the type passed in, so Desk yields "Desk".
			return type.GetCustomAttribute<LibraryIdAttribute>().Id;
		}
	}
}
