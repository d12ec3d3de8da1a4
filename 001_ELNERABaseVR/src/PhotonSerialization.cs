/*
 * Registers Photon serializers for uint and Color values when this component wakes.
 */
using ELNERA.BaseNetworking.Serializers;
using UnityEngine;

namespace ELNERA.BaseVR
{
	public class PhotonSerialization : MonoBehaviour
	{
		private void Awake()
		{
			UIntPhotonSerializer.Register();
			ColorPhotonSerializer.Register();
		}
	}
}
