/*
 * Covers layer flags combining on their items, popups spawned from a pool and returned to it by
 * popup clips, a pool service refusing to spawn without a pool, polygon meshing from an outline,
 * and library objects serialized as prefab instances. Item and Hidden let the layer test read
 * hiding from a MeshRenderer's enabled state. Create and SetField come from the test base. Only
 * the library test touches XRAssetDatabase, and it clears the database itself in a finally block.
 */
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;
using Xunit;
using Zenject;

namespace ELNERA.Tests
{
    /// <summary>
    /// Scene objects: layers acting on their items, popups shown by popup clips from the pool,
    /// library objects placed as instances of their library asset,
    /// and polygons meshed from their outline.
    /// </summary>
    public class XRSceneTests : StandInTest
    {
        /// <summary>
        /// The MeshRenderer lets Hidden observe the Hide flag; the item is registered before any
        /// layer is assigned.
        /// </summary>
        private static XRLayerItem Item(XRLayerManager manager, string name)
        {
            var obj = XRNode.New<XRObject>(name);
            obj.gameObject.AddComponent<MeshRenderer>();
            var item = obj.gameObject.AddComponent<XRLayerItem>();
            manager.RegisterItem(item);
            return item;
        }

        private static bool Hidden(XRLayerItem item) => !item.GetComponent<MeshRenderer>().enabled;

        [Fact]
        public void AnItemTakesTheFlagsOfAllItsLayersAndTheDefaultLayerStays()
        {
            var manager = XRNode.New<XRScene>("Scene").gameObject.AddComponent<XRLayerManager>();
            var pipe = Item(manager, "Pipe");
            var valve = Item(manager, "Valve");
            // With only a name the layer gets its own id, read back through pipes.Id; "ghost" is
            // created with an explicit id.
            var pipes = manager.CreateLayer("Pipes");
            manager.AddItemToLayer(pipe, pipes.Id);
            manager.AddItemToLayer(valve, pipes.Id);
            manager.CreateLayer("ghost", "Ghost");
            manager.AddItemToLayer(pipe, "ghost");

            manager.SetFlags(pipes.Id, XRLayerFlag.Hide);
            manager.SetFlags("ghost", XRLayerFlag.XRay);
            // Pipe is on Pipes (Hide) and ghost (XRay), so its flags are the OR of both.
            Assert.Equal(XRLayerFlag.Hide | XRLayerFlag.XRay, pipe.Flags);
            Assert.True(Hidden(valve));

            // Valve is left on the default layer only, so its renderer is enabled again.
            manager.RemoveItemFromLayer(valve, pipes.Id);
            Assert.False(Hidden(valve));
            // Deleting a layer takes its flag off its members: pipe keeps only XRay and is shown
            // again.
            manager.DeleteLayer(pipes.Id);
            Assert.Equal(XRLayerFlag.XRay, pipe.Flags);
            Assert.False(Hidden(pipe));

            // Neither the default layer nor an item's membership in it can be removed, so pipe
            // stays on DEFAULT and ghost.
            manager.DeleteLayer(XRLayerManager.DEFAULT_LAYER_ID);
            manager.RemoveItemFromLayer(pipe, XRLayerManager.DEFAULT_LAYER_ID);
            Assert.Equal(new[] { "DEFAULT", "ghost" }, manager.GetItemLayers(pipe));

            // Unregistering drops every layer membership and clears the item's manager reference.
            manager.UnregisterItem(pipe);
            Assert.Empty(manager.GetItemLayers(pipe));
            Assert.Null(pipe.LayerManager);
        }

        /// <summary>
        /// A concrete subclass, since AddComponent needs a closed type.
        /// </summary>
        private class PopupPool : GenericPool<XRPopup>
        {
        }

        [Fact]
        public void APopupClipShowsAPooledPopupAndGivesItBackWhenLeft()
        {
            // The hierarchy stays inactive so Awake on the pool waits until _prefab is set and the
            // objects are activated.
            var root = new GameObject("Pools");
            root.SetActive(false);
            var service = root.AddComponent<XRPoolService>();
            var pool = new GameObject("PopupPool");
            pool.SetActive(false);
            pool.transform.SetParent(root.transform);
            var prefab = new GameObject("Popup").AddComponent<XRPopup>();
            prefab.gameObject.SetActive(false);
            SetField(pool.AddComponent<PopupPool>(), "_prefab", prefab);
            pool.SetActive(true);
            root.SetActive(true);
            var container = new DiContainer();
            container.Bind<IAnimationProcessorService>().To<AnimationProcessorService>().AsSingle();
            container.Bind<IXRPoolService>().FromInstance(service);
            var animations = container.Resolve<IAnimationProcessorService>();

            var sign = XRNode.New<XRObject>("Sign").gameObject.AddComponent<AxisTransform>();
            // Sign sits at y = 1 and the position is relative, so Vector3.up puts the popup at (0,
            // 2, 0).
            sign.transform.position = new Vector3(0, 1, 0);
            var track = TimelineTrack.Create<PopupTrack>();
            track.Target = sign;
            track.Settings.PositionIsRelative = true;
            track.Settings.Position = Vector3.up;
            // Time 0.5 falls inside this clip and time 2 falls outside it.
            var clip = track.AddClip(0f, 1f);
            clip.Text.Text = "Close the valve";

            animations.Evaluate(track, 0.5f, new PlayerState(true));
            var popup = track.Popup;
            Assert.True(popup.IsVisible);
            Assert.True(popup.gameObject.activeSelf);
            Assert.Equal(new Vector3(0, 2, 0), popup.transform.position);
            Assert.Same(clip.Text, popup.Media);

            // Leaving the clip releases the popup, but the pool deactivates it only after the next
            // engine step.
            animations.Evaluate(track, 2f, new PlayerState(true));
            Assert.Null(track.Popup);
            Assert.False(popup.IsVisible);
            StandInEngine.Step();
            Assert.False(popup.gameObject.activeSelf); // back in the pool
            // The next spawn returns the same instance, so it went back into this pool.
            Assert.Same(popup, service.Spawn<XRPopup>());
        }

        [Fact]
        public void SpawningAnObjectWithoutAPoolFails()
        {
            // A service with no pool objects under it throws InvalidOperationException on Spawn.
            var service = Create<XRPoolService>("Pools");
            Assert.Throws<System.InvalidOperationException>(() => service.Spawn<XRPopup>());
        }

        [Fact]
        public void APolygonIsMeshedFromItsOutline()
        {
            // The MeshFilter is added up front so SetPoints has a mesh filter to write to.
            var polygon = Create<PolygonModel>("Floor", p => p.gameObject.AddComponent<MeshFilter>());
            // An L shape: a concave outline of six corners.
            polygon.SetPoints(new[]
            {
                new Vector3(0, 0, 1), new Vector3(2, 0, 1), new Vector3(2, 1, 1),
                new Vector3(1, 1, 1), new Vector3(1, 2, 1), new Vector3(0, 2, 1)
            });

            var mesh = polygon.GetComponent<MeshFilter>().sharedMesh;
            var v = mesh.vertices;
            var t = mesh.triangles;
            var area = 0f;
            // Each triangle's signed area in x and y is half the cross product of two of its
            // edges; clockwise triangles add negative amounts.
            for (var i = 0; i < t.Length; i += 3)
            {
                var a = v[t[i]];
                var b = v[t[i + 1]];
                var c = v[t[i + 2]];
                area += ((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x)) / 2;
            }

            // Six corners give four triangles, that is 12 indices, and the L covers 2·2 − 1·1 = 3
            // units of area.
            Assert.Equal(12, t.Length);
            Assert.Equal(-3f, area, 3); // clockwise, as Unity's front faces
            // Every vertex keeps the z = 1 of the outline.
            Assert.All(v, p => Assert.Equal(1f, p.z));
        }
    
        [Fact]
        public void ALibraryObjectPlacedInASceneIsSavedAsAnInstanceOfItsLibraryAsset()
        {
            // Same global reset as XRProjectTests does, since this test serializes with the same
            // serializer.
            Newtonsoft.Json.JsonConvert.DefaultSettings = null;
            RuntimeInitializeOnLoadMethodAttribute.InvokeAll(RuntimeInitializeLoadType.BeforeSceneLoad);
            // An inactive template carrying TriggerObject and UnityPrefabSerialization, listed in
            // the library; the asset with id "Trigger" is then looked up in the database.
            var template = new GameObject("TriggerTemplate");
            template.SetActive(false);
            template.AddComponent<TriggerObject>();
            template.AddComponent<ELNERA.XRSerializer.UnityPrefabSerialization>();
            var library = Create<LibraryManager>("Library", l => l.Objects = new LibraryObject[] { template.GetComponent<TriggerObject>() });
            // The database is cleared even when an assertion fails.
            try
            {
                var asset = ELNERA.XRSerializer.XRAssetDatabase.FindAssetById<ELNERA.XRSerializer.XRPrefabAsset>("Trigger");
                var scene = XRNode.New<XRScene>("Scene");
                var trigger = asset.CreateInstance<TriggerObject>();
                trigger.transform.SetParent(scene.transform, false);
                // Size is changed after instancing, so the saved instance must carry this
                // override.
                trigger.Size = new Vector3(3, 2, 1);

                var json = new ELNERA.XRSerializer.Serializer().Serialize(scene.gameObject, out _);
                var copy = new ELNERA.XRSerializer.Deserializer().Deserialize(json).GetComponent<XRScene>();

                // The JSON holds a node with AssetId "Trigger" rather than a full copy of the
                // object, and the deserialized copy still has size (3, 2, 1).
                Assert.Contains(Newtonsoft.Json.Linq.JArray.Parse(json), t => (string)t["AssetId"] == "Trigger");
                Assert.Equal(new Vector3(3, 2, 1), copy.GetObjects<TriggerObject>().Single().Size);
            }
            finally
            {
                ELNERA.XRSerializer.XRAssetDatabase.Clear();
            }
        }
    }
}
