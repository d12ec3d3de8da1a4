/*
 * Library object with no members, registered under the library id "Desk".
 */
using ELNERA.XRSerializer;
using BaseUnity = ELNERA.BaseUnity;

namespace ELNERA.XRProjBase {
	[LibraryId("Desk")]
	public class Desk : LibraryObject {
	}
}
