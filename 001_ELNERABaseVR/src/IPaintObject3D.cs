using UnityEngine;

namespace ELNERA.BaseVR
{
	/// <summary>
	/// Interface for 3D paint objects
	/// </summary>
	public interface IPaintObject3D
	{
		string Id { get; set; }
		bool InUse { get; set; }
		/// <summary>
		/// Returns whether the collider touches this object.
		/// </summary>
		bool Hit(Collider target);
		void Delete();
	}
}
