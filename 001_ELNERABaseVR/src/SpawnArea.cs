using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.BaseVR
{
    /// <summary>
    /// A physical area in which players can spawn. These are used on levels and warehouse to spawn players in around
    /// a certain location.
    /// </summary>
    public class SpawnArea : MonoBehaviour
    {
        /// <summary>
        /// The radius around the player for which obstacle avoidance is performed.
        /// </summary>
        public float PlayerRadius = 0.1f;

        /// <summary>
        /// The max number of spawn attempts to avoid obstacles.
        /// </summary>
        public int MaxSpawnAttempts = 10;

        /// <summary>
        /// All of the different spawn locations in this spawn area.
        /// </summary>
        public RectArea[] Areas;

        /// <summary>
        /// The transform that will be looked at when spawned. This ensures they will be looking around the level
        /// when spawning at some locations.
        /// </summary>
        public Transform Focus;
        
        public string Id;

        /// <summary>
        /// Registry of live areas by Id; Ids must be unique among loaded areas.
        /// </summary>
        private static readonly Dictionary<string, SpawnArea> AllAreas = new Dictionary<string, SpawnArea>();

        private void Awake()
        {
            if (AllAreas.ContainsKey(Id))
            {
                // A duplicate Id fails in Awake, so the second area is never registered.
                throw new System.Exception("You have two areas with the same Id!");
            }
            AllAreas.Add(Id, this);
        }

        private void OnDestroy()
        {
            AllAreas.Remove(Id);
        }

        /// <summary>
        /// Gets a spawn point in this spawn area.
        /// </summary>
        /// <param name="forward">The forward direction of the spawn.</param>
        /// <returns></returns>
        public Vector3 GetSpawnPoint(out Vector3 forward)
        {
            // Tries up to MaxSpawnAttempts random points; if none is clear of other players, a
            // further random point is used anyway, so a point is always returned.
            Vector3 spawnPoint = Vector3.zero;
            bool foundPoint = false;
            
            for (int i = 0; i < MaxSpawnAttempts; i++)
            {
                var point = TryGetSpawnPoint();
                if (IsPointValid(point))
                {
                    spawnPoint = point;
                    foundPoint = true;
                    break;
                }
            }

            if (!foundPoint)
            {
                spawnPoint = TryGetSpawnPoint();
            }

            // The forward vector is unnormalised and points from the spawn point to Focus, so
            // Focus must be set.
            forward = Focus.position - spawnPoint;
            return spawnPoint;
        }

        private Vector3 TryGetSpawnPoint()
        {
            // Picks one sub-area uniformly, regardless of its size; Areas must not be empty.
            int index = Random.Range(0, Areas.Length);
            return Areas[index].RandomPosition();
        }

        private bool IsPointValid(Vector3 point)
        {
            bool valid = true;
            foreach (var player in PlayerController.All)
            {
                if (player is VRPlayer vrPlayer)
                {
                    var playerPoint = vrPlayer.EyeTransform.position;
                    // Only VR players' eye positions are checked, within PlayerRadius in full 3D
                    // distance.
                    if (Vector3.Distance(point, playerPoint) <= PlayerRadius)
                    {
                        valid = false;
                    }
                }
            }

            return valid;
        }

        private void OnDrawGizmosSelected()
        {
            if (Focus != null)
            {
                Gizmos.DrawWireSphere(Focus.position, PlayerRadius);
            }
        }

        public static SpawnArea FindById(string areaId)
        {
            // Throws if no loaded area has this Id.
            return AllAreas[areaId];
        }
    }
}
