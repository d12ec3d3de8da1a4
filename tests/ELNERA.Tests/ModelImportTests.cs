/*
 * Tests build a small glTF binary in memory with SharpGLTF and push it through model import two
 * ways: directly through the importer AssetUtils picks, and inside a zipped project loaded by
 * XRProjectLoaderService. The import must produce an XRModel prefab whose mesh nodes get
 * colliders, layer items and renderers, and an ExternalAnimator whose clips target the instance's
 * own transforms. WriteProject writes a meta entry, a preview, and each asset beside a ".meta"
 * holding its id, file name, importer version and dependencies. Each project test clears
 * XRAssetDatabase first, and a payload that is not glTF must make loading throw and log an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Cysharp.Threading.Tasks;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using ELNERA.XRSerializer;
using Ionic.Zip;
using Newtonsoft.Json;
using SharpGLTF.Schema2;
using UnityEngine;
using Xunit;
using XRProj.Project;
using Zenject;
using Num = System.Numerics;

namespace ELNERA.Tests
{
    /// <summary>
    /// .glb models imported by XRModelImporter: alone, as the model library and the editor import
    /// them, and inside a project file.
    /// </summary>
    public class ModelImportTests : ProjectFileTest
    {
        /// <summary>
        /// The struct array is read as raw bytes (three Vector3 values make 36 bytes) and added as
        /// one buffer view at offset 0, using its full length, with no stride and no target mode.
        /// </summary>
        private static BufferView View<T>(ModelRoot model, T[] values) where T : struct
        {
            return model.UseBufferView(MemoryMarshal.AsBytes(values.AsSpan()).ToArray(), 0, null, 0, null);
        }

        /// <summary>
        /// A "Pump" scene: a Body node with a red triangle, and a Door under it that the "Open"
        /// animation (unless left out) moves for two seconds.
        /// </summary>
        internal static byte[] BuildGlb(bool animated = true)
        {
            // Body sits under the scene root "Pump", and Door, offset one unit on X, sits under
            // Body.
            var model = ModelRoot.CreateModel();
            var body = model.UseScene("Pump").CreateNode("Body");
            var door = body.CreateNode("Door");
            door.LocalTransform = new SharpGLTF.Transforms.AffineTransform(null, null, new Num.Vector3(1, 0, 0));

            var red = model.CreateMaterial("Red");
            red.InitializePBRMetallicRoughness();
            // InitializePBRMetallicRoughness creates the BaseColor channel read here; red (1, 0,
            // 0, 1) comes back as Color.red after import.
            var baseColor = red.FindChannel("BaseColor").Value;
            baseColor.Color = new Num.Vector4(1, 0, 0, 1);

            var positions = model.CreateAccessor();
            // Vertices at the origin, unit X and unit Y; the indices 0, 1, 2 make one triangle.
            positions.SetData(View(model, new[] { Num.Vector3.Zero, Num.Vector3.UnitX, Num.Vector3.UnitY }), 0, 3, DimensionType.VEC3, EncodingType.FLOAT, false);
            var indices = model.CreateAccessor();
            indices.SetIndexData(View(model, new[] { 0, 1, 2 }), 0, 3, IndexEncodingType.UNSIGNED_INT);
            var primitive = model.CreateMesh("Triangle").CreatePrimitive();
            primitive.SetVertexAccessor("POSITION", positions);
            primitive.SetIndexAccessor(indices);
            primitive.Material = red;
            // The primitive's parent mesh is given to Body only, so Door has no mesh and later
            // gets no renderer or collider.
            body.Mesh = primitive.LogicalParent;

            // Door keys run from (1, 0, 0) at 0 s to (1, 0, 2) at 2 s, so the clip lasts 2 s and
            // animates only the position.
            if (animated) model.CreateAnimation("Open").CreateTranslationChannel(door, new Dictionary<float, Num.Vector3>
            {
                [0] = new Num.Vector3(1, 0, 0), [2] = new Num.Vector3(1, 0, 2)
            });

            using var stream = new MemoryStream();
            model.WriteGLB(stream);
            return stream.ToArray();
        }

        /// <summary>
        /// The fixed id "pump-id" must match the id the scene and the project metadata refer to.
        /// </summary>
        private static XRModelAsset Import(string fileName, byte[] bytes)
        {
            var reader = new MemoryFileReader(fileName, bytes);
            // The importer is chosen from the reader and the metadata, and its asynchronous import
            // is awaited here.
            return Await(AssetUtils.GetImporter(reader, new AssetMetadata("pump-id", fileName)).Import<XRModelAsset>());
        }

        /// <summary>A project file as the editor saves it: its scene asset, and the model asset the scene depends on.</summary>
        private string WriteProject(byte[] glb, string sceneJson)
        {
            var path = Path.Combine(DataPath, "plant.xrf");
            using (var zip = new ZipFile())
            {
                zip.AddEntry(XRFileProject.PROJ_META_ENTRY, JsonConvert.SerializeObject(new XRProjectMeta { Id = "plant", Name = "Plant", DateModified = DateTime.Now }));
                // The preview is a blank 2x2 texture that fills the entry.
                zip.AddEntry(XRFileProject.PROJ_PREVIEW_ENTRY, new Texture2D(2, 2).EncodeToPNG());
                // Dependencies names "pump-id", the id of the model entry written below.
                var sceneMeta = new AssetMetadata("plant", "Plant.xrs")
                {
                    SerializedVersion = AssetUtils.GetImporterVersion(typeof(XRSceneImporter)),
                    Dependencies = new HashSet<string> { "pump-id" }
                };
                // Entries are named "Assets/{id}_{file name}" with a ".meta" beside them, so
                // "pump-id" and "Pump.glb" become "Assets/pump-id_Pump.glb".
                zip.AddEntry("Assets/plant_Plant.xrs", Encoding.UTF8.GetBytes(sceneJson));
                zip.AddEntry("Assets/plant_Plant.xrs.meta", JsonConvert.SerializeObject(sceneMeta));
                var modelMeta = new AssetMetadata("pump-id", "Pump.glb") { SerializedVersion = AssetUtils.GetImporterVersion(typeof(XRModelImporter)) };
                zip.AddEntry("Assets/pump-id_Pump.glb", glb);
                zip.AddEntry("Assets/pump-id_Pump.glb.meta", JsonConvert.SerializeObject(modelMeta));
                zip.Save(path);
            }

            return path;
        }

        /// <summary>The scene JSON of a scene holding one instance of the model, as the editor saves it.</summary>
        private static string SceneWithModel(byte[] glb)
        {
            // The scene is built from a real import, so the serializer reports "pump-id" as its
            // one dependency; the scene object is destroyed afterwards and only the JSON is kept.
            var asset = Import("Pump.glb", glb);
            var scene = XRNode.New<XRScene>("Plant");
            scene.gameObject.AddComponent<XRLayerManager>();
            asset.CreateInstance<XRModel>().transform.SetParent(scene.transform, false);
            var json = new Serializer().Serialize(scene.gameObject, out var dependencies);
            Assert.Equal(new[] { "pump-id" }, dependencies);
            UnityEngine.Object.DestroyImmediate(scene.gameObject);
            return json;
        }

        private static IXRProjectLoaderService LoaderService()
        {
            // Each call makes a fresh container that binds the loader as a singleton and resolves
            // it.
            var container = new DiContainer();
            container.Bind<IXRProjectLoaderService>().To<XRProjectLoaderService>().AsSingle();
            return container.Resolve<IXRProjectLoaderService>();
        }

        [Fact]
        public void AGlbImportsAsAModelWhosePartsArePickableAndWhoseAnimatorListsItsClip()
        {
            var asset = Import("Pump.glb", BuildGlb());

            Assert.Equal("pump-id", asset.AssetId);
            Assert.Equal("Pump.glb", asset.Name);
            var model = asset.GetPrefab<XRModel>();
            Assert.NotNull(model);
            var parts = model.GetComponentsInChildren<XRModelPart>(true);
            // Parts follow the hierarchy: scene root, then Body, then Door.
            Assert.Equal(new[] { "Pump", "Body", "Door" }, parts.Select(p => p.name));

            var body = parts.Single(p => p.name == "Body");
            Assert.Equal(3, body.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
            Assert.NotNull(body.GetComponent<MeshCollider>());
            Assert.NotNull(body.GetComponent<XRLayerItem>());
            Assert.Equal(Color.red, body.GetComponent<XRRenderer>().XrMaterials.Single().Color);
            // Parts without a mesh are not made pickable.
            var door = parts.Single(p => p.name == "Door");
            Assert.Null(door.GetComponent<XRRenderer>());
            Assert.Null(door.GetComponent<Collider>());

            // The clip keeps its glTF name and its 2-second length; its one target is the Door
            // transform, animated only on localPosition.
            var clip = model.GetComponent<ExternalAnimator>().GetClips().Single();
            Assert.Equal("Open", clip.name);
            Assert.Equal(2f, clip.length);
            var target = model.GetComponent<ExternalAnimator>().GetInfo("Open").Targets.Single();
            Assert.Same(door.transform, target.Target);
            Assert.Equal(new[] { "localPosition" }, target.Properties);

            // A model prepared as PBR gives its renderers that flag once it wakes.
            var pbr = XRModelImporter.Prepare(Siccity.GLTFUtility.Importer.LoadFromBytes(BuildGlb(), out _), true);
            pbr.gameObject.SetActive(true);
            Assert.True(pbr.GetComponentInChildren<XRRenderer>().UsePBR);
        }

        [Fact]
        public void AProjectHoldingTheModelLoadsItWithItsClip()
        {
            var glb = BuildGlb();
            var path = WriteProject(glb, SceneWithModel(glb));
            // The database is cleared after SceneWithModel's import, so the loader has only the
            // project file's entries to work from.
            XRAssetDatabase.Clear();

            var scene = Await(LoaderService().LoadAsync(new PhysicalXRFileProject(path)));

            var model = scene.GetObjects<XRModel>().Single();
            var door = model.GetComponentsInChildren<XRModelPart>(true).Single(p => p.name == "Door");
            var animator = model.GetComponent<ExternalAnimator>();
            Assert.Equal("Open", animator.GetClips().Single().name);
            // The clip moves the door of this model, not the one of the model asset.
            Assert.Same(door.transform, animator.GetInfo("Open").Targets.Single().Target);
            Assert.NotNull(animator.GetState("Open"));
        }

        [Fact]
        public void AFileThatIsNotGltfIsRefusedAndTheLoaderLogsWhy()
        {
            var glb = BuildGlb();
            // The model entry holds text that is not glTF, while the scene JSON still depends on
            // "pump-id", so loading reaches the bad model.
            var path = WriteProject(Encoding.UTF8.GetBytes("solid pump\nendsolid pump\n"), SceneWithModel(glb));
            XRAssetDatabase.Clear();
            var logged = new List<LogType>();
            // The handler is held in a variable so the finally block can detach it even when the
            // assertion fails.
            Application.LogCallback onLog = (_, _, type) => logged.Add(type);
            Application.logMessageReceived += onLog;
            try
            {
                Assert.ThrowsAny<Exception>(() => Await(LoaderService().LoadAsync(new PhysicalXRFileProject(path))));
            }
            finally
            {
                Application.logMessageReceived -= onLog;
            }

            // At least one log of type Exception must have been raised during loading.
            Assert.Contains(LogType.Exception, logged);
        }
    }
}
