/*
 * Tracks the cosmetic props worn on one limb. A prop is either a single material id, whose
 * material replaces the shared material on every LOD renderer, or any number of accessory objects
 * created under the limb and keyed by id. Awake caches the owning player and the first LOD's
 * material, which is put back when the current material is removed. AddProp and RemoveProp route
 * by PropType and ignore other types.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using JetBrains.Annotations;

namespace ELNERA.BaseVR
{
	public class PlayerLimb : MonoBehaviour
	{
		public Renderer[] Lods = new Renderer[0];

		public LimbType Type;

		private readonly Dictionary<string, GameObject> _acessories = new Dictionary<string, GameObject>();

		[CanBeNull]
		private Material _defaultMaterial;

		private string _currentMaterial;

		private PlayerController _player;

		private void Awake()
		{
			_player = GetComponentInParent<PlayerController>();
			// With an empty Lods array this is null, but SetMaterial then has no renderers to
			// change.
			_defaultMaterial = Lods.FirstOrDefault()?.sharedMaterial;
		}

		public bool IsUsingProp(string propId, PropType type)
		{
			if (type == PropType.Material)
			{
				// Only one material is tracked; after RemoveMaterial this is null, so no id
				// matches.
				return _currentMaterial == propId;
			}

			return _acessories.ContainsKey(propId);
		}

		public void AddProp(string id, PropType type)
		{
			if (type == PropType.Material)
			{
				AddMaterial(id);
			}
			else if (type == PropType.Accessory)
			{
				AddAccessory(id);
			}
		}

		public void RemoveProp(string id, PropType type)
		{
			if (type == PropType.Material)
			{
				RemoveMaterial(id);
			}
			else if (type == PropType.Accessory)
			{
				RemoveAccessory(id);
			}
		}

		public void AddMaterial(string materialId)
		{
			_currentMaterial = materialId;

			Material mat = PlayerClothDataManager.Instance.GetMaterial(materialId);
			SetMaterial(mat);
		}

		public void RemoveMaterial(string materialId)
		{
			// Removing an id that is not the current one does nothing, so a late remove cannot
			// undo a newer material.
			if (materialId == _currentMaterial)
			{
				SetMaterial(_defaultMaterial);
				_currentMaterial = null;
			}
		}

		public void AddAccessory(string accessoryId)
		{
			// Duplicate adds are ignored, so each id maps to exactly one instance.
			if (_acessories.ContainsKey(accessoryId)) return;

			GameObject obj = Instantiate
			(
				PlayerClothDataManager.Instance.GetAccessory(accessoryId),
				transform,
				false
			);

			// The owning player's head accessories are created but inactive; they still count for
			// IsUsingProp and are destroyed on removal.
			if (Type == LimbType.Head && _player.IsOwner)
			{
				obj.SetActive(false);
			}

			_acessories[accessoryId] = obj;
		}

		public void RemoveAccessory(string accessoryId)
		{
			if (_acessories.TryGetValue(accessoryId, out GameObject obj))
			{
				_acessories.Remove(accessoryId);
				Destroy(obj);
			}
		}

		private void SetMaterial(Material material)
		{
			foreach (Renderer r in Lods)
			{
				r.sharedMaterial = material;
			}
		}
	}
}
