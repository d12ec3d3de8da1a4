/*
 * Exercises the procedures player in a loaded presentation. The constructor opens a project
 * offline and takes the procedures and animation players from the scene container; xUnit builds a
 * new instance, and so a new load, for each test. Cube gives an object a white material that
 * ColorOf reads back, and Paint builds a half-second colour animation on it, to be set as a step's
 * target. Opening a procedure, moving through it with Next or SeekTo, and running the engine then
 * shows in the cube colours which step animations have played and which steps count at all.
 * Further tests cover procedure durations and step lookup, a static step's duration after a
 * serializer round trip, and a step that waits for a trigger.
 */
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;
using ELNERA.XRSerializer;
using UnityEngine;
using Xunit;
using Zenject;

namespace ELNERA.Tests
{
    /// <summary>
    /// Procedures: tasks of steps, each step playing its animation in the procedures player.
    /// </summary>
    public class ProcedureTests : LicenseSceneTest
    {
        private readonly ProceduresPlayer _procedures;
        private readonly AnimationPlayer _animations;

        /// <summary>
        /// The Presentation scene's procedures player and its animation player, bound by their
        /// installers, in a presentation loaded offline (the scene's views list its procedures).
        /// </summary>
        public ProcedureTests()
        {
            StartScene();
            var loader = ProjectContext.Instance.Container.Resolve<PresentationLoader>();
            loader.LoadProject(new PhysicalXRFileProject(SceneTests.WriteProject(DataPath, "plant", "Plant")), JoinPresentationOptions.Offline, false);
            // A player owner appearing marks the presentation as loaded.
            Assert.True(Pump(() => ELNERA.BaseVR.PlayerController.Owner != null, 30));
            _animations = SceneContainer.Resolve<AnimationPlayer>();
            _procedures = SceneContainer.Resolve<ProceduresPlayer>();
        }

        /// <summary>
        /// A step animation that turns a cube from white to the given colour in half a second; before
        /// it starts the cube shows white.
        /// </summary>
        private static XRAnimation Paint(XRObject cube, Color color)
        {
            var animation = XRAnimation.Create("Paint");
            var track = animation.Add<ColorTrack>();
            track.Target = cube;
            // A single clip from time 0, lasting 0.5 s, so each painted step lasts half a second.
            var clip = track.AddClip(0f, 0.5f);
            clip.StartColor = Color.white;
            clip.EndColor = color;
            clip.Multiply = false;
            clip.SetPreExtrapolationEnabled(true); // as the editor does where no other clip overlaps
            return animation;
        }

        private static XRObject Cube(string name)
        {
            var cube = XRNode.New<XRObject>(name);
            var material = new Material((Shader)null);
            // The white base matches the clip's StartColor, so an unpainted cube reads white
            // either way.
            material.SetBaseColor(Color.white);
            cube.gameObject.AddComponent<MeshRenderer>().sharedMaterial = material;
            cube.gameObject.AddComponent<XRRenderer>();
            return cube;
        }

        private static Color ColorOf(XRObject obj) => obj.GetComponent<XRRenderer>().Materials[0].GetBaseColor();

        [Fact]
        public void TheProceduresPlayerWalksTheStepsAndPlaysEachStepsAnimation()
        {
            var first = Cube("First");
            var second = Cube("Second");
            var third = Cube("Third");
            var procedure = ProcedureUtil.GetBuilder("Assembly")
                .AddTask("Prepare").AddStep("Open").AddStep("Note").AddStep("Check")
                .AddTask("Fit").AddStep("Insert")
                .Done();
            procedure[0][0].SetTarget(Paint(first, Color.red));
            procedure[0][2].SetTarget(Paint(second, Color.green));
            procedure[1][0].SetTarget(Paint(third, Color.blue));
            var tasks = new List<ProcedureTask>();
            _procedures.OnChangeTask.AddListener(tasks.Add);

            _procedures.Open(procedure);

            Assert.Equal(3, _procedures.Steps.Count); // the step without animation is left out
            Assert.Equal("Open", _procedures.CurrentStep.name);
            Assert.Same(procedure[0][0].Target, _animations.Clip);
            // Opening selects the first step's animation without playing it.
            Assert.False(_animations.IsPlaying);

            // Next skips Note, which has no animation, and lands on Check.
            _procedures.Next();
            Assert.Equal("Check", _procedures.CurrentStep.name);
            Assert.True(_animations.IsPlaying);
            // Open's animation ran while moving to Check.
            Assert.Equal(Color.red, ColorOf(first)); // the step before is shown as done
            // The engine runs until Check's green animation ends.
            Assert.True(StandInEngine.RunUntil(() => !_animations.IsPlaying));
            Assert.Equal(Color.green, ColorOf(second));

            _procedures.Next();
            // Next from Prepare's last step enters Fit.
            Assert.Equal("Fit", _procedures.CurrentTask.name);
            // OnChangeTask fired once when Open entered Prepare, and once for Fit.
            Assert.Equal(new[] { "Prepare", "Fit" }, tasks.Select(t => t.name));

            // Seeking backwards shows the later cubes undone again.
            _procedures.SeekTo(procedure[0][0]);
            Assert.Equal("Open", _procedures.CurrentStep.name);
            Assert.Equal(Color.white, ColorOf(second)); // steps after the current one are shown as not done
            Assert.Equal(Color.white, ColorOf(third));
        }

        [Fact]
        public void WithAutoPlayEachStepsEndStartsTheNextStep()
        {
            var cubes = new[] { Cube("A"), Cube("B") };
            var procedure = ProcedureUtil.GetBuilder().AddTask("Paint").AddStep("A").AddStep("B").Done();
            procedure[0][0].SetTarget(Paint(cubes[0], Color.red));
            procedure[0][1].SetTarget(Paint(cubes[1], Color.blue));
            _procedures.AutoPlay = true;
            _procedures.Open(procedure);

            // Only the first step is played by hand; AutoPlay starts each next one.
            _animations.Play();

            Assert.True(StandInEngine.RunUntil(() => _procedures.CurrentStep.name == "B"));
            Assert.True(_animations.IsPlaying);
            // After the last step the player returns to the first and stops there.
            Assert.True(StandInEngine.RunUntil(() => _procedures.CurrentStep.name == "A"));
            Assert.False(_animations.IsPlaying); // back at the first step, waiting
        }

        [Fact]
        public void AProcedureIsAsLongAsItsStepsAndFindsAStepByIndex()
        {
            // A numeric AddTask adds that many steps, two here and then one; GetStep counts steps
            // from 0 across all tasks.
            var procedure = ProcedureUtil.GetBuilder().AddTask(2).AddTask(1).Done();
            // Only steps 1 and 2 get animations, and step 0 stays empty.
            procedure.GetStep(1).SetTarget(Paint(Cube("A"), Color.red));
            procedure.GetStep(2).SetTarget(Paint(Cube("B"), Color.red));

            Assert.Equal(2, procedure.Tasks.Count);
            // Two half-second steps make 1 s in total; the first task holds only one of them, so
            // its duration is 0.5.
            Assert.Equal(1f, procedure.Duration);
            Assert.Equal(0.5f, procedure[0].Duration);
            // Index 2 is past the first task's two steps, so it lands on the second task's first
            // step.
            Assert.Same(procedure[1][0], procedure.GetStep(2));
            // Index 3 is past the last step.
            Assert.Null(procedure.GetStep(3));
        }
    
        [Fact]
        public void AStaticStepLoadedWithTheSceneTakesANewDuration()
        {
            var scene = XRNode.New<XRScene>("Yard");
            var procedure = ProcedureUtil.GetBuilder("Inspection").AddTask("Look").Done();
            procedure[0].AddStep(ProcedureUtil.Create<StaticTaskStep>("Wait"));
            // The procedure goes under the scene, so serializing the scene includes it.
            procedure.transform.SetParent(scene.transform, true);

            // After a round trip through the serializer, the copy is activated so its components
            // run as in a loaded scene.
            var copy = new Deserializer().Deserialize(new Serializer().Serialize(scene.gameObject, out _));
            copy.SetActive(true);
            var loaded = copy.GetComponentInChildren<XRProcedure>();
            ((StaticTaskStep)loaded[0][0]).StaticDuration = 5f;

            // The duration reflects the value set after loading.
            Assert.Equal(5f, loaded.Duration);
        }

        [Fact]
        public void AStepWithATriggerActivationWaitsForThePlayerToEnterTheTrigger()
        {
            var procedure = ProcedureUtil.GetBuilder().AddTask("Walk").AddStep("Start").AddStep("At the door").Done();
            procedure.GetStep(0).SetTarget(Paint(Cube("A"), Color.red));
            var atDoor = procedure.GetStep(1);
            atDoor.SetTarget(Paint(Cube("B"), Color.blue));
            var door = Create<TriggerObject>("Door", t => t.Size = Vector3.one * 2);
            var action = atDoor.gameObject.AddComponent<TriggerActivationAction>();
            action.Trigger = door;
            // The trigger reacts to an object tagged PlayerHead entering it; the head below
            // carries that tag.
            action.Condition.Mode = TriggerMode.PlayerHead;
            atDoor.ActivationAction = action;
            var head = new GameObject("Head") { tag = "PlayerHead" };
            head.AddComponent<BoxCollider>();
            // Unity sends trigger events only when one of the two colliders has a Rigidbody.
            head.AddComponent<Rigidbody>();
            // The head starts well away from the door.
            head.transform.position = new Vector3(10, 0, 0);

            _procedures.Open(procedure);
            _procedures.Next();
            // Thirty engine runs without entering the trigger leave the step current and its
            // animation stopped.
            StandInEngine.Run(30);
            Assert.Same(atDoor, _procedures.CurrentStep);
            Assert.False(_animations.IsPlaying);

            // Moving the head inside the door lets the step start.
            head.transform.position = Vector3.zero;
            Assert.True(StandInEngine.RunUntil(() => _animations.IsPlaying, 60));
            Assert.Same(atDoor.Target, _animations.Clip);
        }
    }
}
