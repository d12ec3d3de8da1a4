/*
 * Holds the state of a loaded presentation. When PresentationLoader finishes loading, it records
 * the scene, its sub-scenes and its renderers, selects index 0, spawns the player at the home
 * hotspot and raises OnInit. It also resets scene state over the network, switches scene drawing
 * on and off, and exits through the loader.
 */
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Events;
using ELNERA.XRProjBase;
using Zenject;

namespace ELNERA.XRPlatform
{
	public class PresentationScene : NetworkedBehaviour
	{
		public UnityEvent OnInit { get; } = new();
		public UnityEvent<int, XRScene> OnChangeSelection { get; } = new GenericEvent<int, XRScene>();

		#region Deps
		PresentationLoader _loader;
		CanvasScreen _screen;
		IStateReset[] _toReset = new IStateReset[0];
		IAnimationPlayer _animPlayer;
		IProceduresPlayer _proceduresPlayer;
		#endregion

		public XRScene ActiveScene { get; private set; }
		public XRScene[] AllScenes { get; private set; }

		public int SelectedIndex { get; private set; }
		public XRScene SelectedScene { get; private set; }
		public bool Initialized { get; private set; }
		Renderer[] _sceneRenderers;

		[Inject]
		public void Constructor(
			PresentationLoader loader,
			CanvasScreen screen,
			IAnimationPlayer player,
			IProceduresPlayer proceduresPlayer
		)
		{
			_loader = loader;
			_loader.OnFinishLoad.AddListener(Init);

			_screen = screen;
			_animPlayer = player;
			_proceduresPlayer = proceduresPlayer;
		}

		public void SetSelection(int index)
		{
			SelectedIndex = index;
			// The index must lie within AllScenes. Index 0 is the active scene itself, because
			// GetComponentsInChildren includes the root's own component.
			SelectedScene = AllScenes[index];
			OnChangeSelection.Invoke(index, SelectedScene);
		}

		void Init(XRScene scene, object extraData)
		{
			// Filled first, so a reset triggered while Init runs finds the scene's resettable state.
			_toReset = scene.GetComponentsInChildren<IStateReset>();
			OnLoaded(scene);
			Initialized = true;
			SpawnPlayer(scene, extraData);
			OnInit?.Invoke();
		}

		void OnLoaded(XRScene scene)
		{
			ActiveScene = scene;
			_sceneRenderers = ActiveScene.GetComponentsInChildren<Renderer>(true);
			// This call has no includeInactive flag, so inactive sub-scenes are left out, while
			// the renderer search above includes inactive ones.
			AllScenes = ActiveScene.GetComponentsInChildren<XRScene>();
			SetSelection(0);
			_screen.ScreenshotsFolder = ActiveScene.name;
		}

		public Coroutine Exit()
		{
			return _loader.LeavePresentation();
		}

		void SpawnPlayer(XRScene scene, object extraData)
		{
			PlayerSpawner spawner = PlayerSpawner.Instance;

			Hotspot home = scene.Home;
			// With no home hotspot, a null point is passed to the spawner.
			TeleportPoint point = home ? home.GetComponentInChildren<TeleportPoint>() : null;
			spawner.SpawnPlayer(extraData, point);
		}

		public void ResetPresentation()
		{
			// Only the state reset goes through the RPC; the players and the screen are closed on
			// this client alone.
			RPC(nameof(RPC_Reset));
			if (_animPlayer.Clip != null) { _animPlayer.Close(); }
			if (_proceduresPlayer.Clip != null) { _proceduresPlayer.Close(); }
			_screen.Hide();
		}

		[PunRPC]
		void RPC_Reset()
		{
			foreach (IStateReset state in _toReset)
			{
				state.ResetToDefaults();
			}
			// Before Init, _toReset is an empty array, so only the paint canvas is cleared.
			PaintCanvas3D.Instance.Clear();
		}

		public void ShowScene()
		{
			SetSceneRendered(true);
		}

		public void HideScene()
		{
			SetSceneRendered(false);
		}

		void SetSceneRendered(bool render)
		{
			bool ignore = !render;
			foreach (Renderer r in _sceneRenderers)
			{
				// forceRenderingOff stops drawing while the objects stay active. Only renderers
				// found at load time are affected.
				r.forceRenderingOff = ignore;
			}
		}
	}
}
