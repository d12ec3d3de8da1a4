/*
 * Scene object that holds a home hotspot, skybox data, a preview image asset and a layer manager
 * fetched when first needed. GetObjects walks its transform hierarchy depth-first and collects the
 * first component of the requested type on each transform. By default the walk does not descend
 * into nested XRScene objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELNERA.XRSerializer;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ELNERA.XRProjBase {
	[DefaultFolder("SubScenes", Order = 10)]
	public class XRScene : XRObject {
		[SerializeField]
		private Hotspot _home;

		[SerializeField]
		private SkyboxData _skybox = new SkyboxData();

		private XRLayerManager _layerManager;

		public Hotspot Home {
			get => _home;
			set => _home = value;
		}

		public SkyboxData Skybox {
			get => _skybox;
			set => _skybox = value;
		}

		public XRLayerManager LayerManager {
			get {
				if (_layerManager == null) {
					_layerManager = GetComponent<XRLayerManager>();
				}
				return _layerManager;
			}
		}

		[SerializeField]
		private BaseUnity.ImageAsset _previewAsset;

		public Texture2D PreviewImage {
			// Reads and writes both go through PreviewAsset, so an asset must be assigned first.
			get => PreviewAsset.Target as Texture2D;
			set => PreviewAsset.Target = value;
		}

		public BaseUnity.ImageAsset PreviewAsset {
			get => _previewAsset;
			set => _previewAsset = value;
		}

		#region Object Acesses

		public IEnumerable<Component> GetObjects(Type type, bool searchSubScene = false) {
			List<Component> result = new List<Component>();
			GetObjects(transform, result, type, searchSubScene);
			return result;
		}

		public IEnumerable<TComponent> GetObjects<TComponent>(bool searchSubScene = false)
			where TComponent : Component {
			// The cast holds because each collected component was found by the requested type.
			return GetObjects(typeof(TComponent), searchSubScene).Cast<TComponent>();
		}

		private void GetObjects(Transform current, List<Component> result, Type type, bool searchSubScene) {
			if (current.TryGetComponent(type, out var component)) {
				result.Add(component);
			}

			// A nested scene's own transform is still checked for the component before the walk
			// stops there, and this scene never stops its own walk.
			if (!searchSubScene && current.TryGetComponent(out XRScene subScene) && subScene != this) {
				return;
			}

			for (int i = 0; i < current.childCount; i++) {
				GetObjects(current.GetChild(i), result, type, searchSubScene);
			}
		}

		#endregion
	}
}
