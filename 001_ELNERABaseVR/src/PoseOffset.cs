/*
 * Read-only position and rotation pair; VRUtils stores its per-platform controller offsets in it.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.XR;
using UnityEngine.XR.Management;

namespace ELNERA.BaseVR
{
	public struct PoseOffset
	{
		public Vector3 Position { get; }
		public Quaternion Rotation { get; }

		public PoseOffset(Vector3 position, Quaternion rotation)
		{
			Position = position;
			Rotation = rotation;
		}
	}
}
