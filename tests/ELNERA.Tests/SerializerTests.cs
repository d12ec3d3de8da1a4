/*
 * Tests the scene serializer and its asset registry on GameObject trees built in memory. A tree is
 * written to JSON with Serializer, read back with Deserializer, and the copy is compared field by
 * field. Separate tests cover prefab-instance diffs, unknown component types, references that
 * leave the tree, property diffs, member selection rules and the JSON form of Unity math types.
 * All tests share the static XRAssetDatabase: Register adds a one-asset container so an asset id
 * can be resolved on load, and ProjectFileTest.Dispose clears the registry and resets
 * JsonConvert.DefaultSettings after each test.
 */
using System;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using ELNERA.XRSerializer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace ELNERA.Tests
{
    /// <summary>
    /// xUnit creates a new instance for every test, so the ProjectFileTest constructor runs the
    /// BeforeSceneLoad initializers again each time. Dispose clears the registry, so no asset or
    /// setting carries over from one test to the next.
    /// </summary>
    public class SerializerTests : ProjectFileTest
    {
        [Fact]
        public void TreeRoundTripsWithAReferenceBetweenObjectsAndAnAssetId()
        {
            // The asset is registered before serializing, so the Deserializer can turn the stored
            // id "asset-1" back into this same object. The Assert.Same on the copy's leaf depends
            // on that.
            var asset = Register(new XRPrefabAsset(new GameObject("Template")) { AssetId = "asset-1" });
            var root = new GameObject("Root");
            var rootPart = root.AddComponent<TestPart>();
            var child = new GameObject("Child");
            child.transform.SetParent(root.transform, false);
            child.transform.localPosition = new Vector3(1, 2, 3);
            var leaf = new GameObject("Leaf");
            leaf.transform.SetParent(child.transform, false);
            leaf.transform.localPosition = Vector3.up;
            var leafPart = leaf.AddComponent<TestPart>();
            // SerializationIgnore keeps this child and its subtree out of the output. That is why
            // the copy has one child where the original has two.
            var ignored = new GameObject("Ignored");
            ignored.transform.SetParent(root.transform, false);
            ignored.AddComponent<SerializationIgnore>();
            rootPart.Count = 7;
            // Link points to a part inside the tree. It is stored as a reference within the
            // document and resolved to the copy's leaf, not to the original leaf.
            rootPart.Link = leafPart;
            leafPart.Asset = asset;

            // dependencies lists the asset ids the tree refers to. Only the leaf's Asset field
            // holds one here, so the expected list is exactly "asset-1".
            var json = new Serializer().Serialize(root, out var dependencies);
            var copy = new Deserializer().Deserialize(json);

            Assert.Equal(new[] { "asset-1" }, dependencies);
            Assert.Equal("Root", copy.name);
            // The deserialized root is expected to come back inactive. The spline test activates
            // its copy with SetActive(true) before using it.
            Assert.False(copy.activeSelf);
            Assert.Equal(1, copy.transform.childCount);
            var copyLeaf = copy.transform.Find("Child/Leaf");
            Assert.Equal(new Vector3(1, 2, 3), copy.transform.Find("Child").localPosition);
            Assert.Equal(Vector3.up, copyLeaf.localPosition);
            Assert.Equal(7, copy.GetComponent<TestPart>().Count);
            Assert.Same(copyLeaf.GetComponent<TestPart>(), copy.GetComponent<TestPart>().Link);
            Assert.Same(asset, copyLeaf.GetComponent<TestPart>().Asset);
            // The object GUIDs survive the round trip, so anything keyed by GUID, such as the
            // prefab change maps below, still matches after a reload.
            Assert.Equal(leaf.GetComponent<SerializationObject>().Guid, copyLeaf.GetComponent<SerializationObject>().Guid);
            // Serializing the copy again must give the same string. This shows that nothing is
            // lost or reordered across a full write, read and write cycle.
            Assert.Equal(json, new Serializer().Serialize(copy, out _));
        }

        [Fact]
        public void PrefabInstanceStoresOnlyTheChangedFieldsAndAppliesThemOnLoad()
        {
            var template = new GameObject("Lamp");
            template.AddComponent<TestPart>().Count = 1;
            var bulb = new GameObject("Bulb");
            bulb.transform.SetParent(template.transform, false);
            bulb.AddComponent<TestPart>().Count = 2;
            bulb.GetComponent<TestPart>().Link = template.GetComponent<TestPart>();
            var asset = Register(new XRPrefabAsset(template) { AssetId = "lamp", Name = "Lamp" });
            var scene = new GameObject("Scene");
            // CreateInstance builds a copy of the registered template. Each object in the copy
            // stays linked to its template object, as IsInstance shows after the load.
            var instance = asset.CreateInstance();
            instance.transform.SetParent(scene.transform, false);
            // The instance's bulb now differs from the template in two fields: Count goes from 2
            // to 5, and Link goes from the template's part to null. Only these two should be
            // stored.
            instance.transform.Find("Bulb").GetComponent<TestPart>().Count = 5;
            instance.transform.Find("Bulb").GetComponent<TestPart>().Link = null;
            // A part on the scene root points into the instance. This checks that a reference to
            // an object inside a prefab instance is resolved after the load.
            scene.AddComponent<TestPart>().Link = instance.transform.Find("Bulb").GetComponent<TestPart>();

            var json = new Serializer().Serialize(scene, out _);

            // The test expects the instance's entry at index 1 of the collection, after the scene
            // root's entry, and stored as PrefabInstanceData rather than as a plain object.
            var stored = Assert.IsType<PrefabInstanceData>(JsonConvert.DeserializeObject<SerializedObjectCollection>(json)[1]);
            Assert.Equal("lamp", stored.AssetId);
            // Changes are keyed by the GUID of the template's bulb, not the instance's, so the
            // loader can find the matching object when it rebuilds from the prefab.
            var bulbChanges = stored.Changes[bulb.GetComponent<SerializationObject>().Guid];
            var partDiff = Assert.Single(bulbChanges, c => c.ComponentType == typeof(TestPart).AssemblyQualifiedName);
            // Only the two changed fields are kept, in declaration order. The unchanged _asset
            // field is left out of the diff.
            Assert.Equal(new[] { "_count", "_link" }, partDiff.SerializedProperties.Keys);
            // The template root's TestPart still has Count 1 and no other change, so no TestPart
            // entry should exist for it at all.
            Assert.DoesNotContain(stored.Changes[template.GetComponent<SerializationObject>().Guid],
                c => c.ComponentType == typeof(TestPart).AssemblyQualifiedName);

            var loaded = new Deserializer().Deserialize(json);
            var loadedBulb = loaded.transform.Find("Lamp/Bulb");
            Assert.Equal(5, loadedBulb.GetComponent<TestPart>().Count);
            Assert.Null(loadedBulb.GetComponent<TestPart>().Link); // cleared on the instance
            Assert.Equal(1, loaded.transform.Find("Lamp").GetComponent<TestPart>().Count);
            // IsInstance reports that the loaded bulb came from the prefab, and data.Reference
            // leads back to the template's own SerializationObject.
            Assert.True(loadedBulb.GetComponent<SerializationObject>().IsInstance(out var data));
            Assert.Same(bulb.GetComponent<SerializationObject>(), data.Reference);
            Assert.Same(loadedBulb.GetComponent<TestPart>(), loaded.GetComponent<TestPart>().Link);
        }

        [Fact]
        public void AssetRegistryFindsByIdAndDisposesOnRemoval()
        {
            var lamp = new XRPrefabAsset(new GameObject("Lamp")) { AssetId = "lamp" };
            var container = new XRAssetContainer { lamp };
            XRAssetDatabase.AddAssetContainer(container);
            // A second container may reuse the id "lamp". A lookup still returns the XRPrefabAsset
            // from the first container while that container is registered.
            XRAssetDatabase.AddAssetContainer(new XRAssetContainer { new NoteAsset { AssetId = "lamp" }, new NoteAsset { AssetId = "note" } });

            Assert.Same(lamp, XRAssetDatabase.FindAssetById<XRPrefabAsset>("lamp"));
            Assert.Null(XRAssetDatabase.FindAssetById("missing"));
            // Asking for the wrong type throws InvalidCastException rather than returning null. A
            // missing id, by contrast, gives null.
            Assert.Throws<InvalidCastException>(() => XRAssetDatabase.FindAssetById<XRPrefabAsset>("note"));
            // Ids must be unique within one container, so adding a second "lamp" to the same
            // container throws ArgumentException.
            Assert.Throws<ArgumentException>(() => container.Add(new NoteAsset { AssetId = "lamp" }));

            // Removing the container disposes its assets. After that, the other container's "lamp"
            // answers the lookup.
            XRAssetDatabase.RemoveAssetContainer(container);

            Assert.IsType<NoteAsset>(XRAssetDatabase.FindAssetById("lamp"));
            // Unity's overloaded == treats a destroyed object as null. This checks that disposing
            // the prefab asset destroyed its GameObject.
            Assert.True(lamp.GameObject == null);
        }

        [Fact]
        public void MathValuesUseTheirJsonForm()
        {
            // Entries are written under names of the form m{row}{column}, so the JSON key m12 must
            // hold matrix[1, 2].
            var matrix = Matrix4x4.TRS(new Vector3(1, 2, 3), Quaternion.Euler(0, 90, 0), Vector3.one);

            var json = JObject.Parse(JsonConvert.SerializeObject(matrix));

            Assert.Equal(matrix[1, 2], (float)json["m12"]);
            Assert.Equal(matrix, JsonConvert.DeserializeObject<Matrix4x4>(json.ToString()));
            // The quaternion (1, 2, 3, 4) is not normalized. The round trip is expected to keep
            // its raw components unchanged.
            Assert.Equal(new Quaternion(1, 2, 3, 4), JsonConvert.DeserializeObject<Quaternion>(JsonConvert.SerializeObject(new Quaternion(1, 2, 3, 4))));
            Assert.Equal(new Vector3(1, 2, 3), JsonConvert.DeserializeObject<Vector3>("{\"x\":1,\"y\":2,\"z\":3}"));
            Assert.Equal(new Vector2(1, 2), JsonConvert.DeserializeObject<Vector2>("{\"x\":1,\"y\":2}"));
            // A vector without its z member must fail instead of defaulting z to zero.
            Assert.ThrowsAny<Exception>(() => JsonConvert.DeserializeObject<Vector3>("{\"x\":1,\"y\":2}"));
        }

        [Fact]
        public void ColorUsesItsJsonFormAndNeedsEveryChannel()
        {
            var color = new Color(0.25f, 0.5f, 0.75f, 1f);

            var json = JsonConvert.SerializeObject(color);

            Assert.Equal(color, JsonConvert.DeserializeObject<Color>(json));
            Assert.Equal(0.5f, (float)JObject.Parse(json)["g"]);
            // Each channel is required: a colour missing "a" throws rather than taking an alpha of
            // 1.
            Assert.ThrowsAny<Exception>(() => JsonConvert.DeserializeObject<Color>("{\"r\":1,\"g\":1,\"b\":1}"));
        }

        [Fact]
        public void UnknownComponentTypeIsSkippedAndTheObjectStillLoads()
        {
            var root = new GameObject("Root");
            root.AddComponent<TestPart>().Count = 3;
            // Swapping the assembly-qualified name makes the stored component type one that no
            // loaded type matches.
            var json = new Serializer().Serialize(root, out _)
                .Replace(typeof(TestPart).AssemblyQualifiedName!, "Gone.Part, Gone");

            var loaded = new Deserializer().Deserialize(json);

            Assert.Equal("Root", loaded.name);
            Assert.Null(loaded.GetComponent<TestPart>());
            // A Transform entry also deserializes to null. It is passed the loaded object and a
            // new JsonRefsResolver, as DeserializeComponent requires.
            Assert.Null(XRPropertiesDeserializer.DeserializeComponent(
                new SerializedComponentData { ComponentType = typeof(Transform).AssemblyQualifiedName, SerializedProperties = new PropertyMap() },
                loaded, new JsonRefsResolver()));
        }

        [Fact]
        public void ReferenceToAnObjectOutsideTheTreeLoadsAsNull()
        {
            var root = new GameObject("Root");
            var part = root.AddComponent<TestPart>();
            // "Elsewhere" is not under Root, so it has no entry in the document. Link loads as
            // null while Count still loads as 4.
            part.Link = new GameObject("Elsewhere").AddComponent<TestPart>();
            part.Count = 4;

            var loaded = new Deserializer().Deserialize(new Serializer().Serialize(root, out _));

            Assert.Null(loaded.GetComponent<TestPart>().Link);
            Assert.Equal(4, loaded.GetComponent<TestPart>().Count);
        }

        [Fact]
        public void DiffIgnoresVectorDriftAndSeesValueAndListChanges()
        {
            var a = new PropertyMap { ["pos"] = new Vector3(1, 2, 3), ["size"] = 1f, ["items"] = new System.Collections.Generic.List<int> { 1, 2 } };
            // Compared with map a: pos differs only by 1e-6 in z, which the diff treats as equal,
            // while size (1 to 2) and items ([1,2] to [1,3]) really differ.
            var b = new PropertyMap { ["pos"] = new Vector3(1, 2, 3.000001f), ["size"] = 2f, ["items"] = new System.Collections.Generic.List<int> { 1, 3 } };

            Assert.True(XRPropertiesSerializer.TryGetDiff(
                new SerializedComponentData { ComponentType = "T", SerializedProperties = a },
                new SerializedComponentData { ComponentType = "T", SerializedProperties = b }, out var diff));
            // Only the changed keys are reported, in map order. The nearly equal Vector3 "pos"
            // does not appear.
            Assert.Equal(new[] { "size", "items" }, diff.SerializedProperties.Keys);
        }

        [Fact]
        public void SavedMembersFollowUnitysRulesAfterTheObjectSyncsThem()
        {
            // Sample has one member for each rule. The kept members are a public field, a private
            // [SerializeField] field and a [SerializeProperty] property. NonSerialized,
            // IgnoreField, the Transform reference, an unmarked private field and a plain property
            // are all left out.
            var props = XRPropertiesSerializer.CollectProperties(new Sample());

            Assert.Equal(new[] { "Shown", "_kept", "Label" }, props.Keys);
            // BeforeSerialize runs before the members are read and sets _kept to 9, so the
            // collected value is the synced one, not the default 0.
            Assert.Equal(9, props["_kept"]);
        }

        /// <summary>
        /// Wraps the asset in its own container and adds it to the static registry.
        /// ProjectFileTest.Dispose clears the registry when the test ends.
        /// </summary>
        private static T Register<T>(T asset) where T : IXRAsset
        {
            XRAssetDatabase.AddAssetContainer(new XRAssetContainer { asset });
            return asset;
        }

        /// <summary>
        /// Holds one value of each kind the serializer handles: a number, a reference to another
        /// object in the tree, and an asset reference resolved by id. Each is a private
        /// [SerializeField] field behind a property.
        /// </summary>
        public class TestPart : XRComponent
        {
            [SerializeField] private int _count;
            [SerializeField] private TestPart _link;
            [SerializeField] private XRPrefabAsset _asset;

            public int Count { get => _count; set => _count = value; }
            public TestPart Link { get => _link; set => _link = value; }
            public XRPrefabAsset Asset { get => _asset; set => _asset = value; }
        }

#pragma warning disable CS0169, CS0414, CS0649 // the fields are only there to be picked or left out
        private class Sample : IPropertiesSerializationCallbacks
        {
            public int Shown;
            [SerializeField] private int _kept;
            [NonSerialized] public int Skipped;
            /// <summary>
            /// IgnoreField outweighs SerializeField: this field is left out even though it is
            /// marked for Unity.
            /// </summary>
            [SerializeField, IgnoreField] private int _unityOnly;
            [SerializeField] private Transform _anchor;
            private int _hidden;

            [SerializeProperty] public string Label { get; set; }
            public string Plain { get; set; }

            public void BeforeSerialize() => _kept = 9;

            public void AfterDeserialize()
            {
            }
        }
#pragma warning restore CS0169, CS0414, CS0649

        /// <summary>
        /// A minimal asset whose Dispose does nothing. It lets one id exist under a second asset
        /// type, to test id clashes and wrong-type lookups.
        /// </summary>
        private class NoteAsset : IXRAsset
        {
            public string AssetId { get; set; }
            public string Name { get; set; }
            public bool IsPersistent { get; set; } = true;

            public void Dispose()
            {
            }
        }
    }
}
