/*
 * Checks the procedure document view against the procedures player in a presentation opened
 * offline. Field and Template build an SOP template package in memory: a layout for the procedure,
 * task and step sections, plus typed field definitions in meta.json. When a template is given,
 * WriteProject stores it in the project archive. OpenDocument loads that project through the
 * PresentationLoader, then takes the two players from the scene container and the view from the
 * scene. The tests open a procedure and read the document's child entries, whose enabled outlines
 * mark the current task and step, to show that the view follows the player, that clicks seek it,
 * and that field values pass the template's rules.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;
using ELNERA.XRSerializer;
using Ionic.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using XRProj.Project;
using Zenject;
using Object = UnityEngine.Object;

namespace ELNERA.Tests
{
    /// <summary>
    /// The procedure document of a loaded presentation: built from the procedure and the SOP
    /// template (the project's own, else the default one), following the procedures player.
    /// </summary>
    public class ProcedureDocumentTests : LicenseSceneTest
    {
        private ProceduresPlayer _procedures;
        private AnimationPlayer _animations;
        private ProcedureLayoutController _document;

        public override void Dispose()
        {
            // Json.NET's default settings are one static global, so clearing them keeps anything
            // set during a test from reaching the next test.
            JsonConvert.DefaultSettings = null;
            base.Dispose();
        }

        private static JObject Field<T>(ProcedureElementType type, string name, Action<JObject> more = null)
        {
            // "$type" carries the class's full name with its assembly, so Json.NET type-name
            // handling can build the right field template class; Type is the element kind as its
            // numeric value.
            var field = new JObject { ["$type"] = typeof(T).FullName + ", ELNERA", ["DisplayName"] = name, ["Type"] = (int)type };
            // Lets a caller add the class's own properties, such as Pattern, Message or Values.
            more?.Invoke(field);
            return field;
        }

        /// <summary>An SOP template package: layout.xml, meta.json with the fields, and an image.</summary>
        private static byte[] Template(string layout, params JObject[] fields)
        {
            var meta = new JObject { ["Id"] = "sop", ["Name"] = "SOP", ["Fields"] = new JArray(fields.Cast<object>().ToArray()) };
            var stream = new MemoryStream();
            using (var zip = new ZipFile())
            {
                zip.AddEntry("layout.xml", layout);
                zip.AddEntry("meta.json", meta.ToString());
                zip.AddEntry("logo.png", new Texture2D(2, 2).EncodeToPNG());
                // The archive is written to memory and returned as bytes, ready to be stored as a
                // single entry of the project.
                zip.Save(stream);
            }

            return stream.ToArray();
        }

        /// <summary>
        /// The application (its presentation loader as the License scene installs it), a project (with its own SOP template when
        /// given) loaded offline into the Presentation scene, and the scene's procedures player, its
        /// animation player and its document view (the default template is the one the scene ships).
        /// </summary>
        private void OpenDocument(byte[] projectTemplate)
        {
            StartScene();
            var container = ProjectContext.Instance.Container;
            var loader = container.Resolve<PresentationLoader>();
            XRScene loaded = null;
            loader.OnFinishLoad.AddListener((scene, data) => loaded = scene);
            loader.LoadProject(WriteProject(projectTemplate), JoinPresentationOptions.Offline);
            // If the wait times out, the failure message lists the errors logged so far.
            Assert.True(Pump(() => loaded != null, 30), string.Join("\n", Errors));

            // The players are bound in the scene's own container, not in the project one.
            var scene = Object.FindObjectOfType<SceneContext>().Container;
            _animations = scene.Resolve<AnimationPlayer>();
            _procedures = scene.Resolve<ProceduresPlayer>();
            _document = Object.FindObjectOfType<ProcedureLayoutController>();
        }

        private PhysicalXRFileProject WriteProject(byte[] sopTemplate)
        {
            var scene = XRNode.New<XRScene>("Plant");
            scene.gameObject.AddComponent<XRLayerManager>().CreateLayer("pipes", "Pipes");
            var json = new Serializer().Serialize(scene.gameObject, out _);
            Object.DestroyImmediate(scene.gameObject);
            var path = Path.Combine(DataPath, "plant.xrf");
            using (var zip = new ZipFile())
            {
                zip.AddEntry(XRFileProject.PROJ_META_ENTRY, JsonConvert.SerializeObject(new XRProjectMeta { Id = "plant", Name = "Plant", DateModified = DateTime.Now }));
                zip.AddEntry(XRFileProject.PROJ_PREVIEW_ENTRY, new Texture2D(2, 2).EncodeToPNG());
                var meta = new AssetMetadata("plant", "Plant.xrs") { SerializedVersion = AssetUtils.GetImporterVersion(typeof(XRSceneImporter)) };
                zip.AddEntry("Assets/plant_Plant.xrs", Encoding.UTF8.GetBytes(json));
                zip.AddEntry("Assets/plant_Plant.xrs.meta", JsonConvert.SerializeObject(meta));
                // Without a template, the archive has no SOP entry, and the default template
                // applies.
                if (sopTemplate != null) zip.AddEntry(XRFileProject.SOP_TEMPLATE_ENTRY, sopTemplate);
                zip.Save(path);
            }

            return new PhysicalXRFileProject(path);
        }

        /// <summary>Assembly: Prepare (Open, Check) and Fit (Insert), each step with an animation.</summary>
        private static XRProcedure Assembly()
        {
            var procedure = ProcedureUtil.GetBuilder("Assembly")
                .AddTask("Prepare").AddStep("Open").AddStep("Check")
                .AddTask("Fit").AddStep("Insert")
                .Done();
            // Every step gets an animation, so all three count as steps of the player.
            foreach (var step in procedure.Tasks.SelectMany(t => t.Steps))
            {
                var animation = XRAnimation.Create(step.name);
                animation.Add<ColorTrack>().AddClip(0f, 0.5f);
                step.SetTarget(animation);
            }

            // Gives the first task the value that the template's task field "Name" shows.
            procedure[0].SetTextField("task_name", "Prepare the pump");
            return procedure;
        }

        private GameObject Entry(string name) => _document.transform.Find(name).gameObject;

        /// <summary>
        /// The names of entries with an enabled outline, in child order, which are the current task
        /// and step.
        /// </summary>
        private string[] Current() => _document.GetComponentsInChildren<Outline>().Where(o => o.enabled).Select(o => o.name).ToArray();

        [Fact]
        public void TheDocumentFollowsThePlayerSeeksOnAClickAndRefusesAFieldValueWithTheTemplatesMessage()
        {
            OpenDocument(Template(
                "<layout><procedure><row><image src=\"logo.png\"/><text>Standard operating procedure</text></row></procedure>" +
                "<task><row><text>Task</text><field name=\"Name\"/></row></task>" +
                "<step><row><field name=\"Part Number\"/><field name=\"Tool\"/></row></step></layout>",
                Field<TextFieldTemplate>(ProcedureElementType.TASK, "Name"),
                Field<RegexTextFieldTemplate>(ProcedureElementType.TASKSTEP, "Part Number", f => { f["Pattern"] = "^[0-9]+$"; f["Message"] = "Digits only"; }),
                Field<ComboTextFieldTemplate>(ProcedureElementType.TASKSTEP, "Tool", f => f["Values"] = new JArray("Wrench", "Screwdriver"))));
            var procedure = Assembly();
            // The value is stored under the key the "Tool" field reads; "Screwdriver" is index 1
            // of its values, which is what the dropdown shows.
            procedure[0][0].SetTextField("step_tool", "Screwdriver");

            _procedures.Open(procedure);

            // The document is flat, with one entry per element in procedure, task, step order.
            Assert.Equal(new[] { "Assembly", "Prepare", "Open", "Check", "Fit", "Insert" },
                Enumerable.Range(0, _document.transform.childCount).Select(i => _document.transform.GetChild(i).name));
            Assert.NotNull(Entry("Assembly").GetComponentInChildren<RawImage>().texture);
            Assert.Equal("Standard operating procedure", Entry("Assembly").GetComponentInChildren<TextMeshProUGUI>().text);
            Assert.Equal("Prepare the pump", Entry("Prepare").GetComponentInChildren<TMP_InputField>().text);
            Assert.Equal(1, Entry("Open").GetComponentInChildren<TMP_Dropdown>().value);
            // Opening puts the player at its first step, which is outlined along with its task.
            Assert.Equal(new[] { "Prepare", "Open" }, Current());

            _procedures.Next();
            Assert.Equal(new[] { "Prepare", "Check" }, Current());
            _procedures.Next();
            // Moving past Prepare's last step moves the task outline as well.
            Assert.Equal(new[] { "Fit", "Insert" }, Current());

            // Clicking a task entry seeks to that task's first step.
            Entry("Prepare").GetComponent<Button>().onClick.Invoke();
            Assert.Equal("Open", _procedures.CurrentStep.name);
            Assert.Equal(new[] { "Prepare", "Open" }, Current());

            var partNumber = Entry("Insert").GetComponentInChildren<TMP_InputField>();
            var message = partNumber.transform.Find("Message").GetComponent<TextMeshProUGUI>();
            // Submitting runs the field's pattern check, and "A-12" fails ^[0-9]+$.
            partNumber.ActivateInputField();
            partNumber.text = "A-12";
            partNumber.OnSubmit(null);
            // A refused value shows the template's message, is cleared from the input, and is not
            // written to the step.
            Assert.Equal("Digits only", message.text);
            Assert.Equal("", partNumber.text);
            Assert.Equal("", procedure[1][0].GetTextField("step_part_number"));
            partNumber.ActivateInputField();
            // Digits pass, so the message clears and the value is stored under step_part_number.
            partNumber.text = "12";
            partNumber.OnSubmit(null);
            Assert.Equal("", message.text);
            Assert.Equal("12", procedure[1][0].GetTextField("step_part_number"));

            _animations.Stop(); // back to the first step, which is not shown as current
            // The outline change shows only after one engine step.
            StandInEngine.Step();
            Assert.Empty(Current());
        }

        [Fact]
        public void AProjectWithoutItsOwnTemplateGetsTheDefaultOneAndClosingEmptiesTheDocument()
        {
            OpenDocument(null);
            var procedure = Assembly();

            _procedures.Open(procedure);

            Assert.Equal("Prepare the pump", Entry("Prepare").GetComponentInChildren<TMP_InputField>().text);
            // The default template puts no field into a step's entry.
            Assert.Equal(0, Entry("Open").transform.childCount);
            Entry("Fit").GetComponent<Button>().onClick.Invoke();
            Assert.Equal("Insert", _procedures.CurrentStep.name);

            // Closing removes every entry.
            _procedures.Close();
            Assert.Equal(0, _document.transform.childCount);
        }

        [Fact]
        public void ClickingATaskWithoutStepsKeepsTheCurrentStep()
        {
            OpenDocument(null);
            var procedure = Assembly();
            // A task with no steps is added after the builder has finished.
            procedure.AddTask(ProcedureUtil.Create<XRProjBase.ProcedureTask>("Later"));
            _procedures.Open(procedure);
            // The error count is taken first, to show that the click logs no errors.
            var errors = Errors.Count;

            Entry("Later").GetComponent<Button>().onClick.Invoke();

            // The player stays on the step it was on.
            Assert.Equal("Open", _procedures.CurrentStep.name);
            Assert.Equal(errors, Errors.Count);
        }
    }
}
