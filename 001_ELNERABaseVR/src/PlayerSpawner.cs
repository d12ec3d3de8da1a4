/*
 * Spawns the local player into the Photon room and places it at a home teleport point. SpawnPlayer
 * picks the home in order: the argument, the serialized field, then an object tagged Home. It asks
 * the resolver component for the player prefab and any extra prefabs, network-instantiates the
 * player, and creates the extras locally through Zenject. A coroutine then waits for the owned
 * PlayerController and teleports it to the home pose. With _spawnOnStart set, Start spawns once
 * the client is in a room and processing messages.
 */
using System.Collections;
using Cysharp.Threading.Tasks;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;

namespace ELNERA.BaseVR
{
  /// <summary>
  /// Instantiates selected avatar in random room
  /// </summary>
  public class PlayerSpawner : SingletonBehaviour<PlayerSpawner>
  {
    [FormerlySerializedAs("Home")]
    [SerializeField]
    private TeleportPoint _home;

    [SerializeField] private bool _spawnOnStart = false;
    
    private IXRPlayerResolver _resolver;
    /// <summary>
    /// Fetched lazily from this GameObject and cached once a lookup returns non-null.
    /// </summary>
    public IXRPlayerResolver Resolver
    {
      get
      {
        if (_resolver == null)
        {
          _resolver = GetComponent<IXRPlayerResolver>();
        }

        return _resolver;
      }
    }

    private bool _spanwned = false;

    [Inject]
    private DiContainer _container;

    async private void Start()
    {
      if (_spawnOnStart)
      {
        // Waits so PhotonNetwork.Instantiate runs inside a joined room with message processing
        // running.
        await UniTask.WaitUntil(() => PhotonNetwork.InRoom && PhotonNetwork.IsMessageQueueRunning);
        SpawnPlayer(null);
      }
    }

    public void SpawnPlayer(object data, TeleportPoint home = null)
    {
      if (home == null)
      {
        home = _home;
      }

      if (home == null)
      {
        // Last fallback: the first object found with the Home tag.
        var taggedHome = GameObject.FindGameObjectWithTag(Tags.Home);
        if (taggedHome != null)
        {
          home = taggedHome.GetComponent<TeleportPoint>();
        }
      }

      _spanwned = true;

      Resolver.Resolve(data, out GameObject playerPrefab, out GameObject[] extraPrefabs);
      InstantiatePlayer(playerPrefab);
      SpawnPrefabs(extraPrefabs);

      // Now set player position to Home because
      // camera takes some frames to set proper position for head
      StartCoroutine(SetSpawnPointRoutine(home.GetPosition(), home.GetRotation(), home.Mode, home.FocusDistance));
    }

    private void SpawnPrefabs(GameObject[] prefabs)
    {
      if (prefabs == null)
        return;

      // Extras are grouped under a new "[Objects]" child; instantiating through the container lets
      // Zenject inject their dependencies.
      Transform root = new GameObject("[Objects]").transform;
      root.parent = transform;
      root.Zero();

      foreach (var prefab in prefabs)
      {
        _container.InstantiatePrefab(prefab, root);
      }
    }

    private IEnumerator SetSpawnPointRoutine(Vector3 pos, Quaternion rot, BaseUnity.CameraPoseMode mode, float focusDistance)
    {
      PlayerController player;
      // Checks before yielding, so the teleport runs the frame after the owner is first found, and
      // it keeps polling every frame while none exists.
      do
      {
        player = PlayerController.Owner;
        yield return null;
      }
      while (player == null);

      player.DoTeleport(pos, rot, mode, focusDistance);
    }

    private void InstantiatePlayer(GameObject prefab)
    {
      // Photon looks the prefab up by its name and creates it at the origin; the coroutine moves
      // it to the home point afterwards.
      PhotonNetwork.Instantiate(prefab.name, Vector3.zero, Quaternion.identity);
    }
  }
}
