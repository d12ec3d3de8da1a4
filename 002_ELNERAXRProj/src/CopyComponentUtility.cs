/*
 * Copies one inspected component into a static clipboard and pastes it onto components, choosing
 * per runtime type between a registered CustomComponentCopy and the generic XRPropertiesSerializer
 * path. The static constructor creates one instance of each CustomComponentCopy type returned by
 * TypeUtils.GetAllTypes and keys it by TargetType. Lookups use the exact runtime type, so a
 * subclass of a registered type takes the generic path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELNERA.XRSerializer;
using Newtonsoft.Json;
using UnityEngine;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
	public static class CopyComponentUtility
	{
		private static Dictionary<System.Type, CustomComponentCopy> _customCopies;

		public static SerializedComponentData CopiedComponent { get; private set; }

		static CopyComponentUtility()
		{
			// Activator.CreateInstance needs a parameterless constructor on each rule, and
			// ToDictionary throws if two rules share a TargetType.
			_customCopies = TypeUtils.GetAllTypes(typeof(CustomComponentCopy))
				.Select(Activator.CreateInstance)
				.Cast<CustomComponentCopy>()
				.ToDictionary(copy => copy.TargetType);
		}
		
		public static bool CanCopyComponent(this InspectorItem item)
		{
			var data = (object[])item.Data.Component;
			var type = item.Id;
			
			// Only a single-target selection can be copied, and a type with a custom rule can also
			// refuse copying through CanCopy.
			return data.Length == 1 && (!_customCopies.TryGetValue(type, out var copy) || copy.CanCopy);
		}
		
		public static SerializedComponentData Serialize(Component target)
		{
			if (!_customCopies.TryGetValue(target.GetType(), out var copy))
			{
				return XRPropertiesSerializer.SerializeComponent(target);
			}

			return copy.Copy(target);
		}
		
		public static void CopyComponent(this InspectorItem item)
		{
			var data = Serialize((Component)InspectorViewUtility.GetTargets(item)[0]);
			CopiedComponent = data;
		}
		
		public static void Deserialize(Component target, SerializedComponentData data, XRScene scene)
		{
			if (_customCopies.TryGetValue(target.GetType(), out var copy) && copy.UseCustomPaste)
			{
				copy.Paste(target, data);
				return;
			}
			
			// The generic paste round-trips the stored data through JSON with the component and
			// asset converters, so the properties are deserialized from a newly built object.
			var settings = XRPropertiesSerializer.GetDefaultSettings();
			var refsResolver = new JsonRefsResolver();
			settings.Converters.Add(new ComponentsJsonConverter());

			var assetJsonConverter = new AssetJsonConverter();
			settings.Converters.Add(assetJsonConverter);

			data = JsonConvert.DeserializeObject<SerializedComponentData>(JsonConvert.SerializeObject(data, settings));

			XRPropertiesDeserializer.Deserialize(target, data.SerializedProperties, refsResolver);

			// References collected by refsResolver during the Deserialize call above are resolved
			// only afterwards, against the active scene's serialization map.
			var map = scene.gameObject.GetSerializationMap();
			refsResolver.ResolveReferences(map);
		}
		
		public static bool CanPasteComponent(this InspectorItem item)
		{
			if (CopiedComponent.ComponentType == null) return false;
			// Paste is allowed only when every target is an instance of the stored type, so a
			// target of a derived type is also accepted.
			return InspectorViewUtility.GetTargets(item).All(t => Type.GetType(CopiedComponent.ComponentType).IsInstanceOfType(t));
		}
	}
}
