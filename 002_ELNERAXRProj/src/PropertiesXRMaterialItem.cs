/*
 * List row that edits one XRMaterial through drawers for color, transparency, tiling and offset.
 * The properties are created on first setup and bind to whatever Data the row holds, so a reused
 * row edits its new material without rebinding. Each setter writes the material and then raises
 * OnMaterialChanged so the owner can reapply it. The color, transparency and U tiling drawers are
 * hidden before setup and after Dispose.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using System;
using TMPro;
using UnityEngine;

namespace ELNERA.XRProj
{
	public class PropertiesXRMaterialItem : ListViewItem<int, XRMaterial>
	{
		[SerializeField] private TextMeshProUGUI _nameText = null;

		[SerializeField] private ColorPropertyDrawer _colorDrawer = null;
        [SerializeField] private EnumPropertyDrawer _transparencyDrawer = null;
		[SerializeField] private NumberPropertyDrawer _uTilingDrawer = null;
		[SerializeField] private NumberPropertyDrawer _vTilingDrawer = null;
		[SerializeField] private NumberPropertyDrawer _uOffsetDrawer = null;
		[SerializeField] private NumberPropertyDrawer _vOffsetDrawer = null;

		public Action<XRMaterial> OnMaterialChanged { get; set; }

		/// <summary>
		/// This guard makes Init load properties into the drawers only once per row.
		/// </summary>
		private bool _init;

		private void Awake()
		{
			EnableDrawers(false);
		}

		protected override void ItemSetup(XRMaterial data)
		{
			Init();

			// Each activated drawer receives the current Data as its one target.
			object[] target = new object[] { Data };

			_colorDrawer.OnActivate(target);
			_uTilingDrawer.OnActivate(target);
            _transparencyDrawer.OnActivate(target);

			// Unity appends (Clone) to the names of instantiated objects, so for example
			// Wood(Clone) is shown as Wood.
			_nameText.text = Data.MaterialName.Replace("(Clone)", "");
			EnableDrawers(true);
		}

		private void Init()
		{
			if (_init) return;

			_init = true;

			// The getters and setters ignore their instance argument and use Data, which lets one
			// set of properties follow the row's changing data.
			var colorProp = new ColorProperty("Color", GetColor, SetColor);
			_colorDrawer.LoadProperty(colorProp);

			// The enum type is set to SurfaceType for the transparency choice.
			var transparencyProp = new EnumProperty("Opacity", GetTransparency, SetTransparency)
			{
				PropertyType = typeof(SurfaceType)
			};
			_transparencyDrawer.LoadProperty(transparencyProp);

			var uTileProp = new NumberProperty("TilingU", GetTilingU, SetTilingU);
			_uTilingDrawer.LoadProperty(uTileProp);

			var vTileProp = new NumberProperty("TilingV", GetTilingV, SetTilingV);
			_vTilingDrawer.LoadProperty(vTileProp);


			var uOffsetProp = new NumberProperty("OffsetU", GetOffsetU, SetOffsetU);
			_uOffsetDrawer.LoadProperty(uOffsetProp);

			var vOffsetProp = new NumberProperty("OffsetV", GetOffsetV, SetOffsetV);
			_vOffsetDrawer.LoadProperty(vOffsetProp);
		}

		public override void Dispose()
		{
			base.Dispose();
			EnableDrawers(false);
		}

		#region Color
		private object GetColor(object instance)
		{
			return Data.Color;
		}

		private void SetColor(object instance, object value)
		{
			// Setters unbox the drawer value with a direct cast, so the value must already be a
			// Color here, and a float in the number setters below.
			Data.Color = (Color)value;
			UpdateMaterial();
		}
		#endregion

		#region Transparency
		private object GetTransparency(object instance)
		{
			return Data.AlphaMode;
		}

		private void SetTransparency(object instance, object value)
		{
			Data.AlphaMode = (SurfaceType)value;
			UpdateMaterial();
		}
		#endregion

		#region Tiling
		private object GetTilingU(object instance)
		{
			return Data.UTiling;
		}

		private void SetTilingU(object instance, object value)
		{
			Data.UTiling = (float)value;
			UpdateMaterial();
		}

		private object GetTilingV(object instance)
		{
			return Data.VTiling;
		}

		private void SetTilingV(object instance, object value)
		{
			Data.VTiling = (float)value;
			UpdateMaterial();
		}
		#endregion

		#region Offset
		private object GetOffsetU(object instance)
		{
			return Data.UOffset;
		}

		private void SetOffsetU(object instance, object value)
		{
			Data.UOffset = (float)value;
			UpdateMaterial();
		}

		private object GetOffsetV(object instance)
		{
			return Data.VOffset;
		}

		private void SetOffsetV(object instance, object value)
		{
			Data.VOffset = (float)value;
			UpdateMaterial();
		}
		#endregion

		/// <summary>
		/// Lets the owner apply the edited material, and does nothing when no handler is set.
		/// </summary>
		private void UpdateMaterial()
		{
			OnMaterialChanged?.Invoke(Data);
		}

		private void EnableDrawers(bool enable)
		{
			_colorDrawer.gameObject.SetActive(enable);
			_uTilingDrawer.gameObject.SetActive(enable);
            _transparencyDrawer.gameObject.SetActive(enable);
		}
	}
}
