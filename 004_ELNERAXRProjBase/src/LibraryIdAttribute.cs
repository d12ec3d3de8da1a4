/*
 * Attribute that carries the string id under which a library object type is registered.
 */
using System;

namespace ELNERA.XRProjBase {
	public class LibraryIdAttribute : Attribute {
		public string Id { get; }

		public LibraryIdAttribute(string id) {
			Id = id;
		}
	}
}
