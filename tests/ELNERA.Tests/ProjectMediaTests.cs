/*
 * Checks that a project survives a save by the editor and a load by the presentation's loader.
 * SaveAndLoad writes a PhysicalXRFileProject under DataPath through an XRProjectEditor. It then
 * reopens the same path through an XRProjectLoaderService resolved from a fresh Zenject container.
 * The media, prefab and empty-scene tests build a scene, send it through SaveAndLoad with any
 * asset bytes it needs, and compare ids, names, texture widths and children of the loaded scene.
 * The SOP test skips the project path: it zips a layout and a meta.json in memory and reads the
 * field through SopTemplateFile.
 */
using System.IO;
using System.Linq;
using System.Text;
using Cysharp.Threading.Tasks;
using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using ELNERA.XRProj;
using ELNERA.XRProjBase;
using ELNERA.XRSerializer;
using Ionic.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Zenject;

namespace ELNERA.Tests
{
    /// <summary>
    /// A project saved by the editor's XRProjectEditor and loaded by the presentation's loader keeps
    /// its media, its prefab instances and its library objects; a project's SOP template refuses input
    /// with its own message.
    /// </summary>
    public class ProjectMediaTests : ProjectFileTest
    {
        /// <summary>The scene saved as the editor saves it, with the assets it was given, then loaded by the presentation's loader service.</summary>
        private XRScene SaveAndLoad(XRScene scene, params (IXRAsset Asset, byte[] Content)[] assets)
        {
            // The file sits in the fixture's DataPath, and the load later opens a new
            // PhysicalXRFileProject on this same Path, so what is loaded is only what reached the
            // disk.
            var project = new PhysicalXRFileProject { Path = Path.Combine(DataPath, "plant.xrf"), Name = "Plant" };
            var editor = new XRProjectEditor(project);
            // The scene is registered as an asset of the editor before its media; the later
            // UpdateAssetFile call finds it by the project's Id.
            XRSceneEditorUtils.CreateAndAddSceneAsset(scene, editor);
            foreach (var (asset, content) in assets)
            {
                // Each asset goes in with its raw file bytes: PNG bytes for images here, UTF-8
                // JSON for the prefab.
                editor.AddAsset(asset, content);
            }

            // The scene is serialized only after its assets are added, and its content and
            // dependency list replace the scene asset's file before the project is written.
            var save = scene.Save();
            editor.UpdateAssetFile(project.Id, save.Content, save.Dependencies);
            Await(editor.SaveProjectAsync().AsTask());

            // A new container with only the loader bound as a single instance, so the load shares
            // nothing with the editor objects above.
            var container = new DiContainer();
            container.Bind<IXRProjectLoaderService>().To<XRProjectLoaderService>().AsSingle();
            var loading = container.Resolve<IXRProjectLoaderService>().LoadAsync(new PhysicalXRFileProject(project.Path)).AsTask();
            Await(loading);
            return loading.Result;
        }

        /// <summary>
        /// A width×2 texture as an image asset plus its PNG bytes; the width tells images apart
        /// after the load (logo 4, photo 3).
        /// </summary>
        private static (IXRAsset, byte[]) Image(string id, string name, int width)
        {
            var texture = new Texture2D(width, 2);
            return (MediaAsset.Create<ImageAsset>(texture, id, name), texture.EncodeToPNG());
        }

        [Fact]
        public void ImportedMediaKeepTheIdsAndNamesOfTheirMetaSoEachReferenceFindsIt()
        {
            var logo = Image("logo-1", "logo.png", 4);
            var photo = Image("photo-1", "photo.png", 3);
            var scene = XRNode.New<XRScene>("Plant");
            // The two images are referenced in different ways: the logo as the scene's preview,
            // the photo through an image object placed in the scene.
            scene.PreviewAsset = (ImageAsset)logo.Item1;
            MediaObject.Create<ImageMediaObject>((ImageAsset)photo.Item1).transform.SetParent(scene.transform, false);

            var loaded = SaveAndLoad(scene, logo, photo);

            Assert.Equal(("logo-1", "logo.png", 4), (loaded.PreviewAsset.AssetId, loaded.PreviewAsset.Name, loaded.PreviewImage.width));
            // Single fails if the load yields no image object or more than one; inactive objects
            // are included.
            var plane = loaded.GetObjects<ImageMediaObject>(true).Single();
            Assert.Equal(("photo-1", "photo.png", 3), (plane.MediaId, plane.MediaName, plane.Media.width));
        }

        [Fact]
        public void APrefabInstanceIsSavedWithItsAssetAndLoadedFromIt()
        {
            var pumpScene = XRNode.New<XRScene>("Pump");
            XRNode.New<XRModel>("Impeller").transform.SetParent(pumpScene.transform, false);
            // The pump scene's JSON becomes the prefab asset's file content when the project is
            // saved.
            var pumpJson = new Serializer().Serialize(pumpScene.gameObject, out _);
            var pump = new XRPrefabAsset(pumpScene, "Pump.xrs", "pump-1");
            var scene = XRNode.New<XRScene>("Plant");
            // Only the instance is placed in the plant scene, so its Impeller child must come back
            // from the asset's saved JSON.
            pump.CreateInstance<XRScene>().transform.SetParent(scene.transform, false);

            var loaded = SaveAndLoad(scene, (pump, Encoding.UTF8.GetBytes(pumpJson)));

            // The SerializationPrefabInstance component carries the asset id that ties the loaded
            // instance to its asset.
            var instance = loaded.GetComponentsInChildren<SerializationPrefabInstance>(true).Single();
            Assert.Equal("pump-1", instance.AssetId);
            Assert.Equal("Impeller", instance.GetComponentsInChildren<XRModel>(true).Single().name);
        }

        /// <summary>
        /// A library template: an inactive GameObject with UnityPrefabSerialization and the
        /// requested LibraryObject. Being inactive, its components do not wake while it is only a
        /// template.
        /// </summary>
        private static T Template<T>(string name) where T : LibraryObject
        {
            var template = new GameObject(name);
            template.SetActive(false);
            template.AddComponent<UnityPrefabSerialization>();
            return template.AddComponent<T>();
        }

        [Fact]
        public void ANewEmptySceneIsSavedWithItsHomeHotspotAndLoaded()
        {
            // The library as the editor's scene holds it: a cut plane, and a hotspot whose camera pose is a child.
            var hotspot = Template<Hotspot>("Hotspot");
            var pose = new GameObject("Pose").AddComponent<TeleportPoint>();
            pose.transform.SetParent(hotspot.transform, false);
            // The teleport point's private arrow and marker fields are filled by reflection with
            // bare renderers.
            SetField(pose, "_arrowPointer", new GameObject("Arrow", typeof(MeshRenderer)));
            SetField(pose, "_groundMarker", new GameObject("Marker", typeof(MeshRenderer)));
            Create<LibraryManager>("Library", l => l.Objects = new LibraryObject[] { Template<CutPlane>("CutPlane"), hotspot });
            var scene = XRSceneEditorUtils.CreateEmptyScene("Plant");
            // A non-default focus distance, so the assertion shows that the value was saved rather
            // than reset.
            scene.Home.FocusDistance = 3;

            var loaded = SaveAndLoad(scene);

            Assert.Equal(("Home", Vector3.one, 3f), (loaded.Home.name, loaded.Home.transform.position, loaded.Home.FocusDistance));
            // The loaded scene's layer manager holds a cut plane, which the library's CutPlane
            // template makes available.
            Assert.NotNull(loaded.LayerManager.CutPlane);
        }

        [Fact]
        public void ARefusedSopFieldShowsItsTemplatesMessage()
        {
            // One field whose $type names RegexTextFieldTemplate in the ELNERA assembly, typed by
            // the integer value of TASKSTEP, with a digits-only pattern and its message.
            var meta = new JObject
            {
                ["Id"] = "sop-1", ["Name"] = "Plant SOP",
                ["Fields"] = new JArray(new JObject
                {
                    ["$type"] = typeof(RegexTextFieldTemplate).FullName + ", ELNERA",
                    ["DisplayName"] = "Part Number", ["Type"] = (int)ProcedureElementType.TASKSTEP,
                    ["Pattern"] = "^[0-9]+$", ["Message"] = "Digits only"
                })
            };
            var stream = new MemoryStream();
            using (var zip = new ZipFile())
            {
                zip.AddEntry("layout.xml", "<layout/>");
                zip.AddEntry("meta.json", meta.ToString());
                // The zip is written to the stream inside the using block, so the stream already
                // holds every entry when its bytes are read.
                zip.Save(stream);
            }

            // GetFields is filtered by TASKSTEP; Single fails unless exactly the one field comes
            // back.
            var field = (TextFieldTemplate)new SopTemplateFile(stream.ToArray()).GetFields(ProcedureElementType.TASKSTEP).Single();

            // "A-12" has a letter and a hyphen, so it fails ^[0-9]+$ and the message is the
            // template's own text; "12" matches.
            Assert.False(field.Validate("A-12", out var message));
            Assert.Equal("Digits only", message);
            Assert.True(field.Validate("12", out _));
        }
    }
}
