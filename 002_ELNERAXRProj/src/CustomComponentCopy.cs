/*
 * Base for per-type copy and paste rules. Copy reads a list of member names from the component by
 * reflection into a PropertyMap tagged with TargetType's assembly-qualified name, and Paste writes
 * each listed member back from such a map. By default the list is TargetType's serializable
 * members minus the names from GetIgnoreMembers. Subclasses narrow the list, refuse copying
 * through CanCopy, or opt into Paste through UseCustomPaste.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ELNERA.BaseUnity;
using ELNERA.XRSerializer;
using Sirenix.Utilities;
using Type = System.Type;

namespace ELNERA.XRProj
{
	public abstract class CustomComponentCopy
	{
		public abstract System.Type TargetType { get; }

		public virtual bool CanCopy { get; } = true;
		
		public virtual bool UseCustomPaste => false;
		
		public virtual SerializedComponentData Copy(UnityEngine.Component target)
		{
			return new SerializedComponentData
			{
				ComponentType = TargetType.AssemblyQualifiedName,
				SerializedProperties = GetProperties(target)
			};
		}

		public virtual void Paste(UnityEngine.Component target, SerializedComponentData data)
		{
			var type = target.GetType();
			foreach (var member in GetMembers())
			{
				// Paste looks up data by the same names GetMembers yields, so copy and paste must
				// share one member list.
				GetMember(type, member).SetMemberValue(target, data.SerializedProperties[member]);
			}
		}

		private PropertyMap GetProperties(UnityEngine.Component component)
		{
			var type = component.GetType();
			var members = GetMembers();
			
			var properties = new PropertyMap();
			foreach (var member in members)
			{
				properties.Add(member, GetMember(type, member).GetMemberValue(component));
			}
			return properties;
		}

		protected virtual IEnumerable<string> GetMembers()
		{
			return GetDefaultMembers();
		}

		protected IEnumerable<string> GetDefaultMembers()
		{
			var ignore = GetIgnoreMembers().ToList();
			return SerializationUtils.GetSerializableMembers(TargetType)
									 .Select(m => m.Name)
									 .Where(member => ignore.Contains(member) == false);
		}
		
		public virtual IEnumerable<string> GetIgnoreMembers()
		{
			// The default yields a single null, which matches no member name, so nothing is
			// ignored.
			yield return null;
		}
		
		public MemberInfo GetMember(System.Type type, string name) => SerializationUtils.DeepGetMember(type, name);
	}
}
