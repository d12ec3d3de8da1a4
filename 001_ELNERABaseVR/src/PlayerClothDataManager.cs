/*
 * Holds the scene's lookup tables that map string ids to player materials and accessory prefabs.
 * PlayerLimb reads them through the singleton Instance.
 */
using System;
using UnityEngine;
using ELNERA.BaseUnity;

namespace ELNERA.BaseVR
{
	[Serializable]
	public class AccessoryData
	{
		public string Id;
		public GameObject Prefab;
	}

	[Serializable]
	public class MaterialData
	{
		public string Id;
		public Material Material;
	}

	public class PlayerClothDataManager : SingletonBehaviour<PlayerClothDataManager>
	{
		public MaterialData[] Materials;
		public AccessoryData[] Accessories;

		/// <summary>
		/// Linear search where the first entry with a matching id wins and an unknown id returns
		/// null; GetAccessory works the same way.
		/// </summary>
		public Material GetMaterial(string id)
		{
			foreach (MaterialData m in Materials)
			{
				if (m.Id == id) return m.Material;
			}

			return null;
		}

		public GameObject GetAccessory(string id)
		{
			foreach (AccessoryData a in Accessories)
			{
				if (a.Id == id) return a.Prefab;
			}

			return null;
		}
	}
}
