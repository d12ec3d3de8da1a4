/*
 * Runs the asset import, media playback, navigation camera, clip areas, list views and pools
 * through the tests below. Each test builds its objects in code and advances frames with
 * StandInEngine. The helpers at the top build PNG, WAV and PDF bytes in memory. Import passes
 * those bytes through AssetUtils.GetImporter and blocks on the returned UniTask with Wait. The
 * types after the test class close the generic list and pool types over test types. They also add
 * a note asset whose version-2 importer and two updaters let the update chain run.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Cysharp.Threading.Tasks;
using ELNERA.BaseUnity;
using ELNERA.Utilities;
using ELNERA.XRPlatform;
using ELNERA.XRProj;
using ELNERA.XRProjBase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ELNERA.Tests
{
    /// <summary>Tests of the base library (005): import, playback, camera, clipping, lists and pools.</summary>
    public class BaseLibraryTests : StandInTest
    {
        #region Test data

        /// <summary>A PNG of the given size whose top-left pixel is red and the rest blue.</summary>
        private static byte[] MakePng(int width, int height)
        {
            // Four bytes per pixel in RGBA order, so a 3x2 image needs 24 bytes.
            var rgba = new byte[width * height * 4];
            for (int i = 0; i < width * height; i++)
            {
                // Pixel 0 gets its red byte (offset 0) and every other pixel its blue byte (offset
                // 2); green stays 0.
                rgba[i * 4 + (i == 0 ? 0 : 2)] = 255;
                // Alpha is full on every pixel, so the tests can compare against opaque Color32
                // values.
                rgba[i * 4 + 3] = 255;
            }
            using var stream = new MemoryStream();
            // The encoder takes the rows top down, so pixel 0 is the top-left corner of the PNG.
            new StbImageWriteSharp.ImageWriter().WritePng(rgba, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        /// <summary>A 16-bit mono PCM WAV.</summary>
        private static byte[] MakeWav(short[] samples, int rate)
        {
            using var stream = new MemoryStream();
            using var w = new BinaryWriter(stream);
            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            // The RIFF size counts the 36 header bytes after this field plus the data; four
            // samples give 36 + 8 = 44.
            w.Write(36 + samples.Length * 2);
            w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            // The fmt chunk is 16 bytes long and holds PCM format 1, one channel, the sample rate,
            // a byte rate of rate * 2, a block align of 2 and 16 bits per sample. At 8000 Hz the
            // byte rate is 16000.
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data"));
            // The data chunk size is in bytes, two per 16-bit sample.
            w.Write(samples.Length * 2);
            // BinaryWriter writes little-endian, which is the byte order WAV expects.
            foreach (var s in samples) w.Write(s);
            return stream.ToArray();
        }

        private static byte[] MakePdf(params (double w, double h)[] pages)
        {
            // Adds one blank page per (width, height) pair, in order; the tests expect the asset's
            // Size and first thumbnail to follow the first page.
            var builder = new UglyToad.PdfPig.Writer.PdfDocumentBuilder();
            foreach (var (w, h) in pages) builder.AddPage(w, h);
            return builder.Build();
        }

        /// <summary>
        /// The file name picks the importer by its extension. Passing meta hands the importer a
        /// chosen SerializedVersion, which the update test relies on.
        /// </summary>
        private static TAsset Import<TAsset>(string fileName, byte[] bytes, AssetMetadata meta = null) where TAsset : IXRAsset
        {
            var reader = new MemoryFileReader(fileName, bytes);
            var importer = meta == null ? AssetUtils.GetImporter(reader) : AssetUtils.GetImporter(reader, meta);
            // Wait blocks until the UniTask import finishes, so each test stays synchronous.
            return importer.Import<TAsset>().Wait();
        }

        /// <summary>
        /// Gives the child a RectTransform and parents it with worldPositionStays false, so its
        /// local layout is kept under the UI parent.
        /// </summary>
        private static T Child<T>(Component parent, string name) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        #endregion

        #region Import

        [Fact]
        public void ImportsAPngByItsExtension()
        {
            // The upper-case extension checks that the importer is still found when the case
            // differs.
            var path = Path.Combine(DataPath, "Photo.PNG");
            File.WriteAllBytes(path, MakePng(3, 2));

            var asset = AssetUtils.GetImporter(new PhysicalFileReader(path)).Import<ImageAsset>().Wait();

            Assert.Equal((3, 2), (asset.Width, asset.Height));
            Assert.Equal("Photo.PNG", asset.Target.name);
            var texture = (Texture2D)asset.Target;
            Assert.Equal(new Color32(255, 0, 0, 255), (Color32)texture.GetPixel(0, 1)); // rows run from the bottom
            // The only thumbnail is the imported texture itself, not a copy.
            Assert.Same(texture, asset.Thumbnails.Single());
        }

        [Fact]
        public void ImportsAWavIntoAClip()
        {
            // Four samples at 8000 Hz; 16384 and -32768 are used for their exact float results.
            var asset = Import<AudioAsset>("beep.wav", MakeWav(new short[] { 0, 16384, -32768, 0 }, 8000));

            var clip = asset.Target;
            Assert.Equal((4, 1, 8000), (clip.samples, clip.channels, clip.frequency));
            var data = new float[4];
            clip.GetData(data, 0);
            // The 16-bit values come back divided by 32768: 16384 gives 0.5 and -32768 gives -1.
            Assert.Equal(new[] { 0f, 0.5f, -1f, 0f }, data);
            Assert.NotNull(asset.Thumbnails.Single()); // the shipped default audio picture
        }

        [Fact]
        public void ImportsAPdfAndReadsItsPages()
        {
            var asset = Import<PDFMediaAsset>("manual.pdf", MakePdf((200, 300), (400, 100)));

            Assert.Equal(2, asset.PageCount);
            Assert.Equal(new Vector2(200, 300), asset.Size);
            // The first thumbnail has the size of the first page, 200x300.
            Assert.Equal((200, 300), (asset.Thumbnails[0].width, asset.Thumbnails[0].height));
        }

        [Fact]
        public void RefusesAnExtensionWithNoImporter()
        {
            Assert.False(AssetUtils.CanImport(".xyz"));
            // Assert.Throws requires exactly Exception here, not a subclass of it.
            var e = Assert.Throws<Exception>(() => AssetUtils.GetImporter(new MemoryFileReader("a.xyz", new byte[1])));
            Assert.Equal("Could not import .xyz", e.Message);
            // PDFs are listed among the Image extensions.
            Assert.Contains(".pdf", AssetUtils.GetSupportedExtensionsByCategory(Category.Image));
            // Assert.Equal compares the sequences in order, so .wav must come before .ogg.
            Assert.Equal(new[] { ".wav", ".ogg" }, AssetUtils.GetSupportedExtensionsByCategory(Category.Audio));
            // A name that contains '/' is refused when the metadata is built.
            Assert.Throws<Exception>(() => new AssetMetadata("bad/name.png"));
        }

        [Fact]
        public void FailsOnAudioThatIsNotAWav()
        {
            // The bytes have no RIFF header; exactly InvalidOperationException is expected.
            Assert.Throws<InvalidOperationException>(() => Import<AudioAsset>("noise.wav", Encoding.ASCII.GetBytes("not a wave")));
        }

        [Fact]
        public void UpdatesAnOldAssetThroughTheChainOfUpdaters()
        {
            // Version 0 is below the importer's version 2, so the updaters for version 0 and
            // version 1 both run before the import.
            var meta = new AssetMetadata("id", "note.note") { SerializedVersion = 0 };

            var note = Import<NoteAsset>("note.note", Encoding.UTF8.GetBytes("hello"), meta);

            // The version-0 updater appended " v1" to the bytes before they were read.
            Assert.Equal("hello v1", note.Text);
            // The metadata is raised to the importer's version, and the version-1 updater's
            // property is set.
            Assert.Equal(2, meta.SerializedVersion);
            Assert.True(meta.GetProperty("Updated", false));

            // At version 2 no updater runs, so the text stays exactly as stored.
            var current = Import<NoteAsset>("note.note", Encoding.UTF8.GetBytes("hello"), new AssetMetadata("id", "note.note") { SerializedVersion = 2 });
            Assert.Equal("hello", current.Text);
        }

        #endregion

        #region Playback

        [Fact]
        public void PlaysPdfPagesWithPageAndZoomControlsAndSwitchesToImages()
        {
            var player = Create<MediaPlayer>("Player");
            var pdfObject = new GameObject("Pdf", typeof(RectTransform));
            pdfObject.SetActive(false); // hidden until the player opens a PDF on it
            pdfObject.transform.SetParent(player.transform, false);
            Child<RawImage>(pdfObject.transform, "Page");
            var pdf = pdfObject.AddComponent<PDFMediaPlayback>();
            var image = Child<RawImage>(player, "Image").gameObject.AddComponent<ImagePlayback>();
            var controls = Create<PlaybackControlsManager>("Controls");
            // The callback sets the private button and text fields by name; the control is created
            // under controls.transform.
            var pageControl = Create<PageablePlaybackControl>("Pages", c =>
            {
                SetField(c, "_previous", Child<Button>(c, "Previous"));
                SetField(c, "_next", Child<Button>(c, "Next"));
                SetField(c, "_pagesText", Child<TextMeshProUGUI>(c, "Text"));
            }, controls.transform);
            Create<UnityEngine.EventSystems.EventSystem>("EventSystem");
            var zoomControl = Create<ZoomablePlaybackControl>("Zoom", c =>
            {
                SetField(c, "_zoomSlider", Child<Slider>(c, "Slider"));
                SetField(c, "_verticalScrollBar", Child<Scrollbar>(c, "Vertical"));
                SetField(c, "_horizontalScrollBar", Child<Scrollbar>(c, "Horizontal"));
            }, controls.transform);
            // Called after both controls exist under controls.transform.
            controls.Init(player);
            var pages = pageControl.GetComponentInChildren<TextMeshProUGUI>(true);
            var next = pageControl.transform.Find("Next").GetComponent<Button>();

            Assert.True(player.Open(Import<PDFMediaAsset>("manual.pdf", MakePdf((200, 300), (400, 100)))));
            // The page text is one-based ("1 / 2") while pdf.Page is zero-based, as the asserts
            // after the click show.
            Assert.Equal("1 / 2", pages.text);
            next.onClick.Invoke();

            Assert.Equal(1, pdf.Page);
            Assert.Equal("2 / 2", pages.text);
            // Next is disabled on the last page.
            Assert.False(next.interactable);
            var texture = (Texture2D)pdf.ImageDisplay.texture;
            // The page texture takes the second page's size, 400x100.
            Assert.Equal((400, 100), (texture.width, texture.height));

            zoomControl.GetComponentInChildren<Slider>().value = 2; // the 100x100 viewport shows 200x50 of the page
            // RunUntil steps up to 60 frames and returns true once the texture is 800 wide, twice
            // the page width at zoom 2.
            Assert.True(StandInEngine.RunUntil(() => texture.width == 800, 60)); // re-rendered after the throttle
            Assert.Equal(200, texture.height);
            Assert.Equal(new Vector2(200, 50), pdf.GetContentSize());
            // The horizontal bar's size of 0.5 is the 100-pixel viewport width over the 200-pixel
            // content width.
            Assert.Equal(0.5f, zoomControl.transform.Find("Horizontal").GetComponent<Scrollbar>().size);
            // The 50-pixel content height fits the viewport, so the vertical bar is hidden.
            Assert.False(zoomControl.transform.Find("Vertical").gameObject.activeSelf);

            // Opening an image switches CurrentPlayback to ImagePlayback and hides the PDF
            // playback and both controls.
            Assert.True(player.Open(Import<ImageAsset>("a.png", MakePng(2, 2))));
            Assert.Same(image, player.CurrentPlayback);
            Assert.False(pdf.gameObject.activeSelf);
            Assert.False(pageControl.gameObject.activeSelf);
            Assert.False(zoomControl.gameObject.activeSelf);
        }

        [Fact]
        public void PlaysAnAudioClipToItsEnd()
        {
            var player = Create<MediaPlayer>("Player");
            var audio = Child<AudioPlayback>(player, "Audio");
            var states = new System.Collections.Generic.List<PlayState>();
            audio.OnChangePlayState += states.Add;

            // 800 samples at 8000 Hz last 0.1 s.
            player.Open(Import<AudioAsset>("tone.wav", MakeWav(new short[800], 8000))); // 0.1 s
            audio.Play();
            // One step is needed before IsPlaying reports true.
            StandInEngine.Step();
            Assert.True(audio.IsPlaying);

            Assert.True(StandInEngine.RunUntil(() => !audio.IsPlaying, 30));
            // Exactly two state changes are expected, in this order.
            Assert.Equal(new[] { PlayState.Playing, PlayState.Stopped }, states);
            // After stopping, Time stays at the clip length, checked to 3 decimals.
            Assert.Equal(0.1f, audio.Time, 3);
        }

        #endregion

        #region Camera

        [Fact]
        public void NavigatesTheCameraAroundItsCentreOfInterest()
        {
            var nav = Create<NavigationCamera>("Camera");
            nav.transform.position = new Vector3(0, 0, -5);

            // The camera starts 5 units in front of the centre at the origin, and a 90-degree
            // orbit swings it to (-5, 0, 0), facing +x.
            nav.Orbit(new Vector2(90, 0));
            Assert.True(Vector3.Distance(new Vector3(-5, 0, 0), nav.transform.position) < 1e-4f);
            Assert.True(Vector3.Distance(Vector3.right, nav.transform.forward) < 1e-4f);

            // Zooming by 2 shortens the distance from 5 to 3, so the camera moves to (-3, 0, 0).
            nav.DoZoom(2);
            Assert.Equal(3, nav.ZoomDistance);
            Assert.True(Vector3.Distance(new Vector3(-3, 0, 0), nav.transform.position) < 1e-4f);

            nav.DoZoom(4); // past the centre: the centre moves one unit ahead instead
            Assert.Equal(1, nav.ZoomDistance);
            // 3 - 4 would be -1. Instead the camera moves 4 units to (1, 0, 0), the distance
            // becomes 1, and the centre sits 1 unit ahead at (2, 0, 0).
            Assert.True(Vector3.Distance(new Vector3(2, 0, 0), nav.CenterOrInterest.position) < 1e-4f);
        }

        [Fact]
        public void DoubleClickWithAltRefocusesOnTheObjectUnderThePointer()
        {
            var camera = Create<Camera>("Camera");
            camera.transform.position = new Vector3(0, 0, -10);
            // The NavigationCamera read on the next line is expected to be present after
            // MonitorCameraInput is added.
            camera.gameObject.AddComponent<MonitorCameraInput>();
            var nav = camera.GetComponent<NavigationCamera>();
            // With size 2 the box at z = 5 has its front face at z = 4, where the ray from the
            // screen centre hits.
            Create<BoxCollider>("Box", b => b.size = new Vector3(2, 2, 2)).transform.position = new Vector3(0, 0, 5);
            StandInInput.MoveMouse(new Vector2(Screen.width / 2f, Screen.height / 2f));
            StandInEngine.Step();
            StandInInput.SetKey(KeyCode.LeftAlt, true);

            // Press, release and press over three frames, with Alt held, make the double click.
            foreach (var pressed in new[] { true, false, true })
            {
                StandInInput.SetKey(KeyCode.Mouse0, pressed);
                StandInEngine.Step();
            }

            Assert.True(Vector3.Distance(new Vector3(0, 0, 4), nav.CenterOrInterest.position) < 1e-3f);
            // The zoom distance is 14, from the camera at z = -10 to the hit point at z = 4.
            Assert.Equal(14, nav.ZoomDistance, 3);
        }

        [Fact]
        public void SuperLerpWithAZeroStepFollowsOnlyTheTargetsMove()
        {
            // With a step of 0, the expected result is the second argument unchanged.
            Assert.Equal(new Vector3(2, 0, 0), MathUtils.SuperLerp(new Vector3(1, 0, 0), new Vector3(2, 0, 0), new Vector3(3, 0, 0), 0f));
        }

        #endregion

        #region Clipping

        [Fact]
        public void ClipAreasSetTheirKeywordAndValuesOnClippedMaterials()
        {
            var material = new Material(Shader.Find("Lit"));
            // The sphere keyword set here is expected to be replaced, not kept, once the cube area
            // applies.
            material.EnableKeyword("CLIP_SPHERE");
            var cube = Create<CubeClipArea>("Box", a => a.Size = new Vector3(1, 2, 1));
            cube.transform.localScale = new Vector3(1, 3, 1);
            var clipped = Create<ClippableObject>("Clipped", c =>
            {
                c.gameObject.AddComponent<MeshRenderer>().sharedMaterial = material;
                c.Area = cube;
            });

            StandInEngine.Step();

            // One step applies the cube area: only the six-plane keyword remains.
            Assert.Equal(new[] { "CLIP_PLANE6" }, material.shaderKeywords);
            // The box size y of 2 times the scale y of 3 gives a half-height of 3, so the first
            // plane sits at y = 3 with a downward normal.
            Assert.Equal(new Vector4(0, 3, 0, 0), material.GetVector("_planePos1"));
            Assert.Equal(new Vector4(0, -1, 0, 0), material.GetVector("_planeNorm1"));

            var cut = new GameObject("Cut").transform;
            cut.position = new Vector3(0, 1, 0);
            // Only the first of two planes is given a transform; the second slot is left empty.
            clipped.Area = Create<PlanesClipArea>("Planes", a => { a.PlaneCount = 2; a.Planes[0] = cut; });
            StandInEngine.Step();
            Assert.Equal(new[] { "CLIP_PLANE2" }, material.shaderKeywords);
            Assert.Equal(new Vector4(0, 1, 0, 0), material.GetVector("_planePos1"));
            Assert.Equal(new Vector4(0, -3, 0, 0), material.GetVector("_planePos2")); // an empty slot keeps the box's bottom

            var sphere = Create<SphereClipArea>("Sphere", a => a.Radius = 2);
            sphere.transform.localScale = new Vector3(1, 3, 2);
            clipped.Area = sphere;
            StandInEngine.Step();
            Assert.Equal(new[] { "CLIP_SPHERE" }, material.shaderKeywords);
            // 6 is the radius 2 times 3, taken from the scale (1, 3, 2).
            Assert.Equal(6f, material.GetFloat(SphereClipArea.SPHERE_RADIUS));

            clipped.Area = null;
            StandInEngine.Step();
            // Clearing the area removes every keyword, including the sphere keyword it had set.
            Assert.Empty(material.shaderKeywords);
        }

        #endregion

        #region Lists

        [Fact]
        public void AListAddsFindsRemovesAndReusesItems()
        {
            var prefab = new GameObject("ItemPrefab", typeof(RectTransform));
            prefab.SetActive(false);
            prefab.AddComponent<Toggle>();
            var prefabItem = prefab.AddComponent<AccordionItem>();
            SetField(prefabItem, "_nameText", Child<TextMeshProUGUI>(prefabItem, "Name"));
            SetField(prefabItem, "_toggleImage", Child<Image>(prefabItem, "Icon"));
            var list = Create<AccordionList>("List", l =>
            {
                l.ItemPrefab = prefabItem;
                l.ItemContainer = l.transform;
            });
            var lights = new GameObject("LightsPanel", typeof(RectTransform)).GetComponent<RectTransform>();

            // The item shows its id as its label, and the panel is reparented under the item.
            var item = list.AddItem("Lights", lights);

            Assert.True(list.HasItem("Lights"));
            Assert.Same(item, list.GetItem("Lights"));
            Assert.Equal("Lights", item.GetComponentInChildren<TextMeshProUGUI>().text);
            Assert.Same(item.transform, lights.parent);
            // A second item with an existing id throws ArgumentException.
            Assert.Throws<ArgumentException>(() => list.AddItem("Lights", lights));

            list.RemoveItem("Lights");
            Assert.False(list.HasItem("Lights"));
            // A removed item is deactivated, not destroyed.
            Assert.False(item.gameObject.activeSelf);

            var sound = list.AddItem("Sound", new GameObject("SoundPanel", typeof(RectTransform)).GetComponent<RectTransform>());
            // The next AddItem reuses the deactivated item and gives it the new id.
            Assert.Same(item, sound);
            Assert.Equal("Sound", sound.Info.Id);
        }

        [Fact]
        public void AZenjectListInjectsItsItems()
        {
            var container = new Zenject.DiContainer();
            var player = Create<MediaPlayer>("Player");
            container.BindInstance(player);
            var prefab = new GameObject("Item");
            prefab.SetActive(false);
            var list = Create<InjectedList>("List", l =>
            {
                l.ItemPrefab = prefab.AddComponent<InjectedItem>();
                l.ItemContainer = l.transform;
            });
            // Injecting the list gives it the container, which it then uses to inject each item it
            // creates.
            container.Inject(list);

            var item = list.AddItem(1, "one");

            // The item's [Inject] field is filled with the player bound above.
            Assert.Same(player, item.Player);
            Assert.Same(list.transform, item.transform.parent);
        }

        [Fact]
        public void ARadioListKeepsOneItemSelected()
        {
            var prefab = new GameObject("Radio", typeof(RectTransform));
            prefab.SetActive(false);
            prefab.AddComponent<RadioItem>().SelectToggle = prefab.AddComponent<RadioButton>();
            var list = Create<RadioList>("List", l =>
            {
                l.ItemPrefab = prefab.GetComponent<RadioItem>();
                l.ItemContainer = l.transform;
                l.Group = l.gameObject.AddComponent<RadioGroup>();
                // Multiple = false allows a single selection and makes SelectAll throw.
                l.Multiple = false;
            });
            var events = new System.Collections.Generic.List<(int, bool)>();
            list.OnItemSelected += (id, on) => events.Add((id, on));
            foreach (var id in new[] { 1, 2, 3 }) list.AddItem(id, "scene " + id);

            list.SetSelected(1, true);
            list.GetItem(2).SelectToggle.Select(true); // a click

            Assert.Equal(new[] { 2 }, list.GetSelectionList());
            // Selecting item 1 fires (1, true). The click on item 2 fires (1, false) before (2,
            // true), so the old selection clears first.
            Assert.Equal(new[] { (1, true), (1, false), (2, true) }, events);
            Assert.Throws<InvalidOperationException>(() => list.SelectAll());
        }

        #endregion

        #region Conditions

        [Fact]
        public void ABoolEventChecksMethodsFoundByNameThenItsListeners()
        {
            var camera = Create<Camera>("Camera", c => c.fieldOfView = 60);
            // Each entry finds a method on Camera by its name; get_fieldOfView is the getter of
            // fieldOfView.
            BoolEventEntry Entry(string function, TypesForComparison type) => new BoolEventEntry
            {
                Target = camera.gameObject, ComponentTypeName = "UnityEngine.Camera", FunctionName = function,
                TypeForComparison = type, ComparisonMethod = NumberComparisonMethod.Above, ValueForComparison = 50,
                BoolOption = BoolOptions.False,
            };
            // The first entry passes while fieldOfView is above 50. The second compares
            // orthographic, which is false, against BoolOptions.False.
            var condition = new BoolEvent { Entries = new[] { Entry("get_fieldOfView", TypesForComparison.Float), Entry("get_orthographic", TypesForComparison.Bool) } };
            var listener = false;
            condition.AddListener(() => listener);

            // Both entries pass but the listener returns false, so All fails.
            Assert.False(condition.All());
            listener = true;
            Assert.True(condition.All());

            camera.fieldOfView = 40;
            // At 40 the fieldOfView entry fails. The orthographic entry and the listener still
            // pass, so Any is true and None is false.
            Assert.False(condition.All());
            Assert.True(condition.Any());
            Assert.False(condition.None());
        }

        #endregion

        #region Pools

        [Fact]
        public void APoolReusesDisposedObjects()
        {
            // The pool is asked by component type; the name only renames the object.
            var first = SimplePool.Spawn<BoxCollider>("Bullet");
            SimplePool.Dispose(first);
            Assert.False(first.gameObject.activeSelf);

            var second = SimplePool.Spawn<BoxCollider>("Shell");

            // The Shell request reuses the disposed Bullet object, reactivated and renamed, with
            // no parent.
            Assert.Same(first, second);
            Assert.True(second.gameObject.activeSelf);
            Assert.Equal("Shell", second.name);
            Assert.Null(second.transform.parent);
        }

        [Fact]
        public void AnObjectPoolPrewarmsParksAndGrows()
        {
            var prefab = new GameObject("Prefab").AddComponent<PoolableObject>();
            var pool = Create<PoolablePool>("Pool", p =>
            {
                SetField(p, "_prefab", prefab);
                // The fields are set in the callback, and the single prewarmed child exists right
                // after Create.
                SetField(p, "_initialSize", 1);
            });
            Assert.Equal(1, pool.transform.childCount);

            var a = pool.Spawn(Vector3.up, Quaternion.identity);
            var b = pool.Spawn();
            // The first spawn takes the prewarmed object, the second grows the pool, and spawned
            // objects leave the pool's transform.
            Assert.Equal(0, pool.transform.childCount);
            Assert.Same(pool, a.Pool);
            Assert.Equal(Vector3.up, a.transform.position);

            a.Dispose();
            // Dispose parks the object back under the pool, inactive.
            Assert.Same(pool.transform, a.transform.parent);
            Assert.False(a.gameObject.activeSelf);
            // The parked object is the next one spawned.
            Assert.Same(a, pool.Spawn());
            Assert.NotSame(a, b);
        }

        #endregion
    }

    public class RadioItem : RadioButtonListItem<int, string>
    {
        /// <summary>
        /// Names the item's GameObject after its data.
        /// </summary>
        protected override void ItemSetup(string data) => name = data;
    }

    public class RadioList : RadioButtonListView<int, string, RadioItem>
    {
    }

    public class InjectedItem : ListViewItem<int, string>
    {
        [Zenject.Inject] public MediaPlayer Player;
        protected override void ItemSetup(string data) { }
    }

    public class InjectedList : DiListView<int, string, InjectedItem>
    {
    }

    public class PoolablePool : GenericPool<PoolableObject>
    {
    }

    public class NoteAsset : IXRAsset
    {
        public string AssetId { get; set; }
        public string Name { get; set; }
        public bool IsPersistent { get; set; }
        /// <summary>
        /// Holds the note's text as read, after any updaters ran.
        /// </summary>
        public string Text;
        public void Dispose() { }
    }

    /// <summary>An importer at version 2, so version-0 notes pass through both updaters below.</summary>
    [ImportAsset(2, ".note")]
    public class NoteImporter : AssetImporter<NoteAsset>
    {
        public NoteImporter(IFileReader reader, AssetMetadata meta) : base(reader, meta) { }

        protected override async UniTask<NoteAsset> Internal_Import(IFileReader reader)
        {
            // Reads the whole file as UTF-8 text.
            return new NoteAsset { Text = Encoding.UTF8.GetString(await reader.ReadBytesAsync()) };
        }
    }

    /// <summary>
    /// Runs on notes stored at version 0.
    /// </summary>
    [UpdaterAsset(typeof(NoteImporter), 0)]
    public class NoteUpdaterFrom0 : AssetUpdater
    {
        public override IFileReader UpdateData(IFileReader reader)
        {
            // Returns a new reader with the same file name, so the updaters after it and the
            // import read the changed bytes.
            return new MemoryFileReader(reader.FileName, Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(reader.ReadBytes()) + " v1"));
        }
    }

    /// <summary>
    /// Runs on notes stored at version 1, including those just raised from version 0.
    /// </summary>
    [UpdaterAsset(typeof(NoteImporter), 1)]
    public class NoteUpdaterFrom1 : AssetUpdater
    {
        public override void UpdateMeta(AssetMetadata meta)
        {
            base.UpdateMeta(meta);
            // Adds the Updated property that UpdatesAnOldAssetThroughTheChainOfUpdaters checks
            // after the import.
            meta.AddProp("Updated", true);
        }
    }
}
