/*
 * Gives a hand one trigger collider per finger bone plus one on the palm, cloned from two prefabs,
 * and funnels each collider's enter, stay and exit callbacks into three shared actions that also
 * name which collider fired. SetupBones does the cloning and the wiring, so listeners only need
 * the three actions on this component.
 */
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.BaseVR
{
	public class HandCollider : MonoBehaviour
	{
		public BroadcastCollider PalmColliderPrefab;
		public BroadcastCollider FingerColliderPrefab;

		public System.Action<Collider, BroadcastCollider> TriggerEnter;
		public System.Action<Collider, BroadcastCollider> TriggerStay;
		public System.Action<Collider, BroadcastCollider> TriggerExit;

		public void SetupBones(Transform palm, params Transform[] fingers)
		{
			foreach ( Transform finger in fingers )
			{
				// Every call adds new clones; nothing made by an earlier call is removed.
				BroadcastCollider col = Instantiate( FingerColliderPrefab, finger );
				SetupCollider( col );
			}
			BroadcastCollider palmCol = Instantiate( PalmColliderPrefab, palm );
			SetupCollider( palmCol );
		}

		private void SetupCollider(BroadcastCollider broadcast)
		{
			// The lambdas capture broadcast, so listeners learn which bone's collider saw the
			// contact.
			broadcast.TriggerEnter += ( coll ) => TriggerEnterEvent( coll, broadcast );
			broadcast.TriggerStay += ( coll ) => TriggerStayEvent( coll, broadcast );
			broadcast.TriggerExit += ( coll ) => TriggerExitEvent( coll, broadcast );
		}

		private BroadcastCollider Instantiate(BroadcastCollider prefab, Transform parent)
		{
			Transform instance = Instantiate( prefab.transform );
			// Passing false keeps the prefab's local offset, so the clone sits relative to the
			// bone rather than at the prefab's world spot.
			instance.SetParent( parent, false );
			return instance.GetComponent<BroadcastCollider>();
		}

		private void TriggerEnterEvent(Collider other, BroadcastCollider target)
		{
			TriggerEnter?.Invoke( other, target );
		}

		private void TriggerStayEvent(Collider other, BroadcastCollider target)
		{
			TriggerStay?.Invoke( other, target );
		}

		private void TriggerExitEvent(Collider other, BroadcastCollider target)
		{
			TriggerExit?.Invoke( other, target );
		}
	}
}
