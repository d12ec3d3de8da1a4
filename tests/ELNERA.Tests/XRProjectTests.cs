/*
 * Tests that build XR scenes in memory, serialize them, pack them into zip project files and load
 * them back through a loader service taken from a Zenject container. Other tests skip the files
 * and hand a JSON token tree to a single version updater. BuildScene, Serialize and WriteProject
 * form the path for a full load: scene, then JSON, then a zip with meta, preview and scene asset
 * entries, then a loaded scene that the test inspects. Component, Flattened and Update build the
 * envelope an updater reads, run it through an in-memory reader and parse what comes back.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Cysharp.Threading.Tasks;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using ELNERA.XRSerializer;
using Ionic.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using XRProj.Project;
using Zenject;

namespace ELNERA.Tests
{
    /// <summary>
    /// XR project files (.xrf) and their scenes: loading through the loader service, and scenes
    /// of older versions updated on import.
    /// </summary>
    public class XRProjectTests : ProjectFileTest
    {
        /// <summary>
        /// The loader service as the presentation installer binds it.
        /// </summary>
        private static IXRProjectLoaderService LoaderService()
        {
            // A new container on every call, so each test resolves its own singleton instead of
            // sharing one.
            var container = new DiContainer();
            container.Bind<IXRProjectLoaderService>().To<XRProjectLoaderService>().AsSingle();
            return container.Resolve<IXRProjectLoaderService>();
        }

        /// <summary>
        /// Builds one model, "Pump", in centimetre units. Its layer item is registered with the
        /// scene's layer manager and put on a layer "hidden" flagged Hide, which the load test
        /// later expects to find again.
        /// </summary>
        private static XRScene BuildScene(string name)
        {
            var scene = XRNode.New<XRScene>(name);
            var manager = scene.gameObject.AddComponent<XRLayerManager>();
            var model = XRNode.New<XRModel>("Pump");
            // Passing false keeps the model's local transform values as they are under the new
            // parent.
            model.transform.SetParent(scene.transform, false);
            model.ScaleUnits = WorkingUnits.CM;
            var item = model.gameObject.AddComponent<XRLayerItem>();
            manager.RegisterItem(item);
            manager.CreateLayer("hidden", "Hidden").Flags = XRLayerFlag.Hide;
            manager.AddItemToLayer(item, "hidden");
            return scene;
        }

        /// <summary>
        /// A project file as the editor saves it: meta, preview and the scene asset with its meta.
        /// </summary>
        private string WriteProject(string id, string sceneJson, int sceneVersion)
        {
            var path = Path.Combine(DataPath, id + ".xrf");
            var preview = new Texture2D(2, 2);
            using (var zip = new ZipFile())
            {
                // The 500 milliseconds are there because the load test expects the time back as
                // 07:08:09 with no fraction.
                zip.AddEntry(XRFileProject.PROJ_META_ENTRY, JsonConvert.SerializeObject(new XRProjectMeta
                {
                    Id = id, Name = "Plant", DateModified = new DateTime(2024, 5, 6, 7, 8, 9, 500)
                }));
                zip.AddEntry(XRFileProject.PROJ_PREVIEW_ENTRY, preview.EncodeToPNG());
                // The tests pass either the importer's current version here or 0, which decides
                // whether the scene is updated when it is imported.
                var meta = new AssetMetadata(id, "Plant.xrs") { SerializedVersion = sceneVersion };
                // With id "proj-1" the entry is "Assets/proj-1_Plant.xrs", and its meta sits
                // beside it with ".meta" appended.
                zip.AddEntry("Assets/" + id + "_Plant.xrs", Encoding.UTF8.GetBytes(sceneJson));
                zip.AddEntry("Assets/" + id + "_Plant.xrs.meta", JsonConvert.SerializeObject(meta));
                zip.Save(path);
            }

            return path;
        }

        private static string Serialize(XRScene scene) => new Serializer().Serialize(scene.gameObject, out _);

        [Fact]
        public void AProjectFileLoadsItsMetaAndItsScene()
        {
            var json = Serialize(BuildScene("Plant"));
            // The current importer version, so the scene is loaded as it was written.
            var path = WriteProject("proj-1", json, AssetUtils.GetImporterVersion(typeof(XRSceneImporter)));

            var project = new PhysicalXRFileProject(path);
            var scene = Await(LoaderService().LoadAsync(project));

            Assert.Equal("proj-1", project.Id);
            Assert.Equal("Plant", project.Name);
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), project.DateModified);
            // The 2×2 texture written by WriteProject comes back as the preview.
            Assert.Equal(2, project.PreviewImage.width);
            Assert.Equal("Plant", scene.name);
            scene.gameObject.SetActive(true);
            var model = scene.GetObjects<XRModel>().Single();
            Assert.Equal(WorkingUnits.CM, model.ScaleUnits);
            // Centimetre units give a local scale of 0.01 on every axis.
            Assert.Equal(Vector3.one * 0.01f, model.transform.localScale);
            var item = model.GetComponent<XRLayerItem>();
            Assert.Same(scene.LayerManager, item.LayerManager);
            // The item reports the default layer as well as the one it was added to.
            Assert.Equal(new[] { "DEFAULT", "hidden" }, scene.LayerManager.GetItemLayers(item));
            // The item's own flags take Hide from the hidden layer.
            Assert.Equal(XRLayerFlag.Hide, item.Flags);
        }

        /// <summary>
        /// Every member is a constant or null; only the type matters, since no loader exists for
        /// it.
        /// </summary>
        private class UnknownProject : IXRProject
        {
            public string Id => "x";
            public string Name => "x";
            public DateTime DateModified => default;
            public string Extension => "x";
            public Texture2D PreviewImage => null;
            public SopTemplateFile CustomSopTemplate => null;
        }

        [Fact]
        public void AProjectTypeWithoutALoaderIsRefused()
        {
            // Assert.Throws matches the exact type, so the service must throw a plain Exception
            // and not a subclass.
            var e = Assert.Throws<Exception>(() => LoaderService().GetLoaderFor(new UnknownProject()));
            Assert.Contains("no manager", e.Message);
        }

        [Fact]
        public void AVersionZeroSceneIsUpdatedOnImport()
        {
            var scene = BuildScene("Old");
            var popupTarget = XRNode.New<XRObject>("Sign").gameObject.AddComponent<AxisTransform>();
            popupTarget.transform.SetParent(scene.transform, false);
            var animation = XRAnimation.Create("Show");
            animation.transform.SetParent(scene.transform, false);
            var track = animation.Add<PopupTrack>();
            track.Target = popupTarget;
            track.Settings.Position = new Vector3(1, 2, 3);
            var renderer = scene.GetObjects<XRModel>().Single().gameObject.AddComponent<XRRenderer>();
            // XrMaterials is indexed from 0 below, so the MeshRenderer gets a material first.
            renderer.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
            renderer.XrMaterials[0].AlphaMode = SurfaceType.Transparent;

            // As version 0 wrote them: the popup position under its old name, and the transparent
            // alpha mode under its old number (2).
            var root = JArray.Parse(Serialize(scene));
            // "$.." searches at any depth, so every popup track's settings are rewritten, wherever
            // they sit in the scene.
            foreach (var settings in root.SelectTokens("$..SerializedProperties._settings").OfType<JObject>())
            {
                // The value is copied before the new key is removed, so the old key carries it.
                settings["_relativePosition"] = settings["_position"];
                settings.Remove("_position");
            }

            foreach (var material in root.SelectTokens("$..SerializedProperties._xrMaterials[*]").OfType<JObject>())
            {
                material["_alphaMode"] = 2;
            }

            // Version 0 in the meta makes the import run the updates from 0 onward.
            var path = WriteProject("proj-0", root.ToString(), 0);
            var loaded = Await(LoaderService().LoadAsync(new PhysicalXRFileProject(path)));

            // true includes inactive objects, since this loaded scene is never activated.
            var loadedTrack = loaded.GetObjects<PopupTrack>(true).Single();
            Assert.Equal(new Vector3(1, 2, 3), loadedTrack.Settings.Position);
            // The track still points at the same AxisTransform, so references survive the update.
            Assert.Same(loaded.GetObjects<AxisTransform>().Single(), loadedTrack.Target);
            Assert.Equal(SurfaceType.Transparent, loaded.GetObjects<XRRenderer>().Single().XrMaterials[0].AlphaMode);
        }

        /// <summary>
        /// The assembly-qualified name lets the type token be resolved back to the component type.
        /// </summary>
        private static JObject Component(Type type, JObject properties) =>
            new JObject { ["ComponentType"] = type.AssemblyQualifiedName, ["SerializedProperties"] = properties };

        /// <summary>
        /// One SerializedObjectData record whose values array holds the given components.
        /// </summary>
        private static JArray Flattened(params JObject[] components) => new JArray(new JObject
        {
            [XRSceneAssetUpdater.TYPE_TOKEN] = typeof(SerializedObjectData).AssemblyQualifiedName,
            [XRSceneAssetUpdater.VALUES_TOKEN] = new JArray(components)
        });

        /// <summary>
        /// Runs only the one updater given, reading the scene from memory and parsing its output as
        /// a JSON array again.
        /// </summary>
        private static JArray Update(XRSceneAssetUpdater updater, JArray root)
        {
            var reader = updater.UpdateData(new MemoryFileReader("scene.xrs", Encoding.UTF8.GetBytes(root.ToString())));
            return JArray.Parse(Encoding.UTF8.GetString(reader.ReadBytes(true)));
        }

        [Fact]
        public void SpinArrowsTakeTheirModeFromFillAndCount()
        {
            JObject Clip(float fill, bool multiple) => Component(typeof(SpinClip),
                new JObject { ["_arrowData"] = new JObject { ["_fill"] = fill, ["_drawMultiple"] = multiple } });

            // Fill 100 with multiple arrows gives Three, 150 with multiple gives Two, 150 single
            // gives Half and 270 with multiple gives One.
            var root = Update(new XRSceneVersion6To7Updater(),
                Flattened(Clip(100, true), Clip(150, true), Clip(150, false), Clip(270, true)));

            // Modes are read as integers and cast to the enum, in the order the clips were given.
            var modes = root.SelectTokens("$..SerializedProperties._arrowData._arrowMode").Select(t => (SpinArrowMode)t.Value<int>());
            Assert.Equal(new[] { SpinArrowMode.Three, SpinArrowMode.Two, SpinArrowMode.Half, SpinArrowMode.One }, modes);
        }

        [Fact]
        public void APolygonsColourMovesToItsRendererWhichIsAddedIfMissing()
        {
            // A prefab instance record whose "target" change list holds the components.
            JArray Prefab(params JObject[] components) => new JArray(new JObject
            {
                [XRSceneAssetUpdater.TYPE_TOKEN] = typeof(PrefabInstanceData).AssemblyQualifiedName,
                ["AssetId"] = "Polygon",
                ["Changes"] = new JObject { ["target"] = new JArray(components) }
            });

            JObject Polygon() => Component(typeof(PolygonModel), new JObject { ["_color"] = "red" });

            // One prefab already has a renderer with one empty material, and the other has only
            // the polygon.
            var withRenderer = Update(new XRSceneVersion3To4Updater(), Prefab(Polygon(),
                Component(typeof(XRRenderer), new JObject { ["_xrMaterials"] = new JArray(new JObject()) })));
            var without = Update(new XRSceneVersion3To4Updater(), Prefab(Polygon()));

            foreach (var root in new[] { withRenderer, without })
            {
                var changes = (JArray)root[0]["Changes"]["target"];
                // In both cases there are two components after the update: the polygon, then the
                // renderer, either kept or added.
                Assert.Equal(2, changes.Count);
                Assert.Null(changes[0]["SerializedProperties"]["_color"]);
                // The colour is now on the renderer's first material and no longer on the polygon.
                Assert.Equal("red", (string)changes[1]["SerializedProperties"]["_xrMaterials"][0]["_color"]);
            }
        }
    }
}
