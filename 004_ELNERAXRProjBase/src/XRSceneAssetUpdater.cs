/*
 * Reads a scene file as UTF-8 JSON that must be a top-level array, gathers every component object
 * in it, hands them to a subclass to edit, and writes the array back compactly into a new
 * in-memory reader. Entries whose $type is assignable to SerializedObjectData supply components
 * from their $values array. Every other entry is treated as a prefab whose Changes object maps
 * targets to component arrays, and OnFindPrefab sees it first. The gathered JObjects are the same
 * instances held in root, so edits made through Internal_UpdateScene or RenameProperty appear in
 * the output.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using ELNERA.BaseUnity;
using ELNERA.XRSerializer;
using Newtonsoft.Json.Linq;
using Sirenix.Utilities;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Made to allow for legacy use and to give the ability to expand upon it later.
    /// He typically does not know the type of objects being updated, when
    /// the type is necessary, use the component overload utilities.
    /// </summary>
    public abstract class XRSceneAssetUpdater : AssetUpdater
    {
        public const string TYPE_TOKEN = "$type";
        public const string VALUES_TOKEN = "$values";
        
        public override IFileReader UpdateData(IFileReader reader)
        {
            var contents = Encoding.UTF8.GetString(reader.ReadBytes(true));            
            // JArray.Parse throws on invalid JSON or a top-level object, and that exception
            // reaches the caller.
            JArray root = JArray.Parse(contents);

            UpdateScene(ref root);
            
            // No indentation is written, so the output is compact whatever the input layout was.
            contents = root.ToString(Newtonsoft.Json.Formatting.None);
            return new MemoryFileReader(reader.FileName, Encoding.UTF8.GetBytes(contents));
        }

        protected virtual void UpdateScene(ref JArray root)
        {
            List<JObject> components = GetAllComponents(root);
            Internal_UpdateScene(components);
        }

        protected abstract void Internal_UpdateScene(List<JObject> components);

        protected List<JObject> GetObjectsByType(List<JObject> components, Type type)
        {
            List<JObject> objects = new List<JObject>();
            
            foreach (var c in components)
            {
                try
                {
                    // A component whose type lookup or cast throws is skipped and adds nothing to
                    // the result.
                    var componentType = c["ComponentType"].ToObject<Type>();
                    var properties = (JObject)c["SerializedProperties"];
                    Internal_AddObjectsByType(type, properties, componentType, objects);
                }
                catch
                {
                    // This is a very weird API, SOMETIMES this throws?
                }
            }

            return objects;
        }

        /// <summary>
        /// Matches only an exact ComponentType equal to T, so subclasses are not found, unlike
        /// FilterComponents. The first match wins, and properties is null when nothing matches.
        /// </summary>
        protected bool Find<T>(JArray components, out JObject properties)
        {
            foreach (var c in components)
            {
                var type = c["ComponentType"].ToObject<Type>();
                if (type == typeof(T))
                {
                    properties = (JObject)c["SerializedProperties"];
                    return true;
                }
            }

            properties = null;
            return false;
        }
        
        public IEnumerable<JObject> FilterComponents(List<JObject> components, Type targetType)
        {
            // Where is deferred, so each ComponentType is resolved when the result is enumerated,
            // and again on every later enumeration.
            return components.Where(obj =>
            {
                var type = obj["ComponentType"].ToObject<Type>();
                return targetType.IsAssignableFrom(type);
            });
        }

        private void Internal_AddObjectsByType(Type targetType, JObject obj, Type objType, ICollection<JObject> list)
        {
            void TryAddElement(Type elementType, JToken elementToken)
            {
                if (!elementType.IsReference() && elementToken is JObject child)
                {
                    Internal_AddObjectsByType(targetType, child, elementType, list);
                }
            }

            // A matching object is added without descending into it, so matches nested inside it
            // are not collected.
            if (targetType.IsAssignableFrom(objType))
            {
                list.Add(obj);
                return;
            }

            foreach (var member in objType.GetSerializableMembers())
            {
                var type = member.GetReturnType();
                var token = obj[member.Name];

                // A string member is IEnumerable, but its token is not a JArray, so it reaches
                // TryAddElement, which ignores anything that is not a JObject.
                if (typeof(IEnumerable).IsAssignableFrom(type) && token is JArray collection)
                {
                    Type elementType = GetElementType(type);
                    foreach (var elementToken in collection)
                    {
                        TryAddElement(elementType, elementToken);
                    }
                    continue;
                }
                
                TryAddElement(type, token);
            }
        }

        /// <summary>
        /// For example, int[] gives int, IEnumerable&lt;Foo&gt; gives Foo, and List&lt;Foo&gt;
        /// gives Foo through its interface. A non-generic ArrayList has no IEnumerable&lt;&gt;
        /// interface, so the type itself comes back.
        /// </summary>
        private static Type GetElementType(Type type)
        {
            if (type.IsArray) return type.GetElementType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                return type.GetGenericArguments()[0];

            return type.GetInterfaces().Where(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                .Select(t => t.GenericTypeArguments[0]).FirstOrDefault() ?? type;
        }

        protected void RenameProperty(List<JObject> components, Type targetType, string fromName, string toName)
        {
            var objects = GetObjectsByType(components, targetType);

            foreach (var obj in objects)
            {
                RenamePropertyIfExists(obj, fromName, toName);
            }
        }

        private void RenamePropertyIfExists(JObject obj, string fromName, string toName)
        {
            if (obj.TryGetValue(fromName, out JToken property))
            {
                // The property is appended at the end under its new name, so its position changes.
                // JObject.Add throws if toName already exists.
                obj.Remove(fromName);
                obj.Add(toName, property);
            }
        }

        private List<JObject> GetAllComponents(JArray root)
        {
            List<JObject> components = new List<JObject>();

            void AddArray(JArray array)
            {
                foreach (var c in array)
                {
                    // The cast throws InvalidCastException if an element is not a JSON object.
                    components.Add((JObject)c);
                }
            }

            foreach (var token in root)
            {
                if (CheckTokenType(token, typeof(SerializedObjectData)))
                {
                    // Is flattened, no more extra nesting.
                    AddArray((JArray)token[VALUES_TOKEN]);
                    continue;
                }
                
                // Each value of Changes must be an array of components, or the cast in the loop
                // below throws.
                var changes = (JObject)token["Changes"];
                
                OnFindPrefab(token[AssetJsonConverter.ASSET_ID].ToString(), changes);
                
                foreach (var changesByTarget in changes.Values())
                {
                    AddArray((JArray)changesByTarget);
                }
            }

            return components;
        }

        /// <summary>
        /// Called once per prefab entry with its asset id, before that prefab's components are
        /// collected. The default does nothing.
        /// </summary>
        protected virtual void OnFindPrefab(string prefabId, JObject prefabChanges)
        {
            
        }

        private bool CheckTokenType(JToken token, Type type)
        {
            // $type is resolved to a CLR Type, so the check also accepts subclasses of the given
            // type.
            var tokenType = token[TYPE_TOKEN].ToObject<Type>();
            return type.IsAssignableFrom(tokenType);
        }
    }
}
