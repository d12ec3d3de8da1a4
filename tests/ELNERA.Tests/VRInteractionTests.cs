/*
 * Exercises VR interaction, with every test entering an offline networked room first. The tests
 * cover grabbing, releasing, stealing and forced release, snap points, tool switching by priority,
 * carrying with the laser, and handing UI input to a pointer. CreateHand builds an inactive rig of
 * Rig, Controller (input source and VRController), a hand model and the interaction hand. It calls
 * Init on the hand and only then activates the controller. Input System hands are driven by
 * setting "Right/..." actions, which match the map that VRInputTests.Asset builds. Grab wraps a
 * grab request and waits until the object reports itself grabbed.
 */
using System;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Xunit;

namespace ELNERA.Tests
{
    /// <summary>VR interaction (BaseVR): a hand grabbing and releasing a networked object.</summary>
    public class VRInteractionTests : StandInTest
    {
        /// <summary>
        /// Passed to each hand's Init. Its StateEnum shows the hand pose chosen, for example
        /// GenericGrip after a grab.
        /// </summary>
        private readonly VRHandClipSource _clipSource = new VRHandClipSource();

        /// <summary>
        /// A right controller with its hand model, and the interaction hand on it; its input comes
        /// from SteamVR (no device) or from Input System actions that the test sets.
        /// </summary>
        private InteractionHand CreateHand(bool inputSystem = false)
        {
            var controllerGo = new GameObject("Controller");
            controllerGo.SetActive(false);
            // The controller sits under a Rig, so a test can turn the whole rig by rotating the
            // controller's parent.
            controllerGo.transform.SetParent(new GameObject("Rig").transform, false);
            if (inputSystem)
            {
                var source = controllerGo.AddComponent<InputSystemSource>();
                source.Hand = VRHand.Right;
                // The asset goes straight into the private field, not through the Asset setter.
                SetField(source, "_inputAsset", VRInputTests.Asset());
            }
            else
            {
                controllerGo.AddComponent<SteamVRInputSource>();
            }
            var controller = controllerGo.AddComponent<VRController>();

            var model = new GameObject("Model");
            model.transform.SetParent(controllerGo.transform, false);
            var mesh = new GameObject("HandMesh");
            mesh.transform.SetParent(model.transform, false);
            mesh.AddComponent<SkinnedMeshRenderer>().material = new Material((Shader)null);
            model.AddComponent<NetworkedAnimator>();
            var handModel = model.AddComponent<VRHandModel>();
            var controllerMesh = new GameObject("ControllerMesh").AddComponent<MeshRenderer>();
            controllerMesh.material = new Material((Shader)null);
            // The controller renderer is a separate object outside the model and is handed to the
            // hand model by field name.
            SetField(handModel, "_controllerRenderer", controllerMesh);

            var handGo = new GameObject("Hand");
            handGo.transform.SetParent(controllerGo.transform, false);
            var priority = new GameObject("Priority");
            // The priority collider is a trigger on its own object and is given to the hand
            // through its private field.
            priority.AddComponent<BoxCollider>().isTrigger = true;
            var hand = handGo.AddComponent<InteractionHand>();
            SetField(hand, "_priorityCollider", priority.AddComponent<BroadcastCollider>());
            // Init runs while the controller is still inactive. Activation follows, so the hand
            // wakes already linked to its controller and clip source.
            hand.Init(controller, _clipSource);
            controllerGo.SetActive(true);
            return hand;
        }

        private static InteractableObject CreateInteractable()
        {
            var go = new GameObject("Box");
            go.AddComponent<BoxCollider>();
            go.AddComponent<Rigidbody>();
            return go.AddComponent<InteractableObject>();
        }

        /// <summary>Runs frames until the grab coroutine has completed.</summary>
        private static void Grab(InteractableObject obj, IInteractionHand hand, Vector3 localPos)
        {
            // Grab returns true when the request is accepted, but IsGrabbed only turns true after
            // frames run.
            Assert.True(obj.Grab(hand, localPos, Quaternion.identity));
            Assert.True(StandInEngine.RunUntil(() => obj.IsGrabbed, 10));
        }

        [Fact]
        public void AHandGrabsAnObjectAndThrowsItOnRelease()
        {
            NetworkingTests.EnterOfflineRoom();
            var hand = CreateHand();
            var obj = CreateInteractable();
            StandInEngine.Step();

            // The local offset of 0.1 forward is kept as the object's local position under the
            // hand.
            Grab(obj, hand, new Vector3(0, 0, 0.1f));

            Assert.Same(hand, obj.OwnerHand);
            Assert.Same(hand.transform, obj.transform.parent);
            Assert.Equal(new Vector3(0, 0, 0.1f), obj.transform.localPosition);
            Assert.True(obj.Body.isKinematic);
            Assert.Equal(HandState.GenericGrip, _clipSource.StateEnum);

            // The first argument becomes the body's velocity once the object is released and no
            // longer kinematic.
            obj.Release(Vector3.up, Vector3.zero);

            Assert.False(obj.IsGrabbed);
            Assert.Null(obj.transform.parent);
            Assert.False(obj.Body.isKinematic);
            Assert.Equal(Vector3.up, obj.GetComponent<Rigidbody>().velocity);
        }

        [Fact]
        public void ClosingTheGripOnATouchedObjectGrabsItAndOpeningItLetsGo()
        {
            NetworkingTests.EnterOfflineRoom();
            var hand = CreateHand(inputSystem: true);
            var obj = CreateInteractable();
            // The hand and the box both start at the origin, so these frames let the hand touch
            // the box before the grip changes.
            StandInEngine.Run(3);

            // A grip axis of 0.9 closes the hand on the touched box, and 0.1 below opens it again.
            StandInInput.SetAction("Right/GripAxis", 0.9f);
            Assert.True(StandInEngine.RunUntil(() => obj.IsGrabbed, 10));
            Assert.Same(hand, obj.OwnerHand);
            Assert.True(hand.IsGrabbingObject);

            StandInInput.SetAction("Right/GripAxis", 0.1f);
            Assert.True(StandInEngine.RunUntil(() => !obj.IsGrabbed, 10));
            Assert.Null(obj.transform.parent);
            Assert.False(hand.IsGrabbingObject);
        }

        [Fact]
        public void AHandClosedBeforeTouchingGrabsNothing()
        {
            NetworkingTests.EnterOfflineRoom();
            CreateHand(inputSystem: true);
            var obj = CreateInteractable();
            // The box starts 5 units away, so the hand closes on nothing.
            obj.transform.position = new Vector3(5, 0, 0);
            StandInInput.SetAction("Right/GripAxis", 1f);
            StandInEngine.Run(3);

            // Moving the box into a hand that is already closed does not grab it; the grip has to
            // close while touching.
            obj.transform.position = Vector3.zero;
            StandInEngine.Run(10);

            Assert.False(obj.IsGrabbed);
        }

        [Fact]
        public void AHeldObjectIsStolenOnlyWhenItAllowsIt()
        {
            NetworkingTests.EnterOfflineRoom();
            var first = CreateHand();
            var second = CreateHand();
            var obj = CreateInteractable();
            StandInEngine.Step();
            Grab(obj, first, Vector3.zero);

            // While CanSteal is off, a second hand's grab is refused outright.
            obj.CanSteal = false;
            Assert.False(obj.Grab(second, Vector3.zero, Quaternion.identity));

            obj.CanSteal = true;
            // Once stealing is allowed, the second hand takes the object and it is reparented
            // under that hand.
            Assert.True(obj.Grab(second, Vector3.zero, Quaternion.identity));
            StandInEngine.RunUntil(() => ReferenceEquals(obj.OwnerHand, second), 10);
            Assert.Same(second.transform, obj.transform.parent);
        }

        [Fact]
        public void OnlyTheOwnerReleasesAndAForcedReleaseGoesToTheOwner()
        {
            NetworkingTests.EnterOfflineRoom();
            var hand = CreateHand();
            var obj = CreateInteractable();
            StandInEngine.Step();
            Grab(obj, hand, Vector3.zero);

            // Giving ownership to another player makes the local client a non-owner.
            obj.NetView.TransferOwnership(new Player(2, false));

            // A non-owner calling Release gets InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => obj.Release());
            // ForceRelease does not let go locally; the object stays grabbed here.
            obj.ForceRelease();
            Assert.True(obj.IsGrabbed);
        }
    

        [Fact]
        public void ASnapPointTweensItsObjectInPlaceAndLetsGoWithoutContact()
        {
            NetworkingTests.EnterOfflineRoom();
            var obj = CreateInteractable();
            var go = new GameObject("SnapPoint");
            // The snap point stays inactive until its object, place and event are assigned.
            go.SetActive(false);
            var place = new GameObject("Place").transform;
            place.SetParent(go.transform, false);
            // The place sits at (1, 1, 1), turned 90 degrees about Y. This point has no trigger
            // collider, so nothing ever touches it.
            place.SetPositionAndRotation(new Vector3(1, 1, 1), Quaternion.Euler(0, 90, 0));
            var point = go.AddComponent<InteractableSnapPoint>();
            point.InteractableObjRef = obj;
            point.SnapTransform = place;
            var snapped = 0;
            // Gives the point a new event before a listener is added through OnSnapped.
            SetField(point, "_onSnapped", new UnityEngine.Events.UnityEvent());
            point.OnSnapped.AddListener(() => snapped++);
            go.SetActive(true);
            StandInEngine.Step();

            // Snap starts a tween. During it the point is both snapped and snapping, and the
            // object cannot be interacted with.
            point.Snap(true);

            Assert.True(point.IsSnapped && point.IsSnapping);
            Assert.False(obj.IsInteractable);
            // When the tween ends, OnSnapped fires once and the object can be interacted with
            // again. It is left parented to the place, on its position and kinematic.
            StandInEngine.RunUntil(() => !point.IsSnapping, 60);
            Assert.Equal(1, snapped);
            Assert.True(obj.IsInteractable);
            Assert.Same(place, obj.transform.parent);
            Assert.True(Vector3.Distance(place.position, obj.transform.position) < 1e-4f);
            Assert.True(obj.Body.isKinematic);

            // No trigger contact for over a second: the point lets the object go.
            StandInEngine.Run(30);
            // Thirty frames are not yet enough to release it.
            Assert.True(point.IsSnapped);
            Assert.True(StandInEngine.RunUntil(() => !point.IsSnapped, 60));
        }
    

        [Fact]
        public void AnObjectDroppedIntoASnapPointSnapsThereAndStaysWhileItTouches()
        {
            NetworkingTests.EnterOfflineRoom();
            var obj = CreateInteractable();
            // The object starts far from the point at x = 5.
            obj.transform.position = new Vector3(5, 0, 0);
            var go = new GameObject("SnapPoint");
            go.SetActive(false);
            go.transform.position = new Vector3(1, 1, 1);
            // This time the point has a trigger box around (1, 1, 1).
            go.AddComponent<BoxCollider>().isTrigger = true;
            var point = go.AddComponent<InteractableSnapPoint>();
            point.InteractableObjRef = obj;
            point.SnapTransform = go.transform;
            go.SetActive(true);
            StandInEngine.Run(2);
            Assert.False(point.IsSnapped);

            // Both unit boxes now overlap: the point's spans x 0.5 to 1.5 and the object's spans x
            // 0.7 to 1.7. The object snaps onto the point's position.
            obj.transform.position = new Vector3(1.2f, 1, 1);

            Assert.True(StandInEngine.RunUntil(() => point.IsSnapped && !point.IsSnapping, 60));
            Assert.True(Vector3.Distance(go.transform.position, obj.transform.position) < 1e-4f);
            // Because it keeps touching, 90 frames later it is still snapped, unlike the point
            // with no contact.
            StandInEngine.Run(90);
            Assert.True(point.IsSnapped);
        }

        [Fact]
        public void TheToolOfLowestPriorityIsActiveAndOneOfTheSamePriorityReplacesIt()
        {
            NetworkingTests.EnterOfflineRoom();
            var controller = new GameObject("Controller");
            controller.SetActive(false);
            var manager = controller.AddComponent<ToolManager>();
            // Each tool is parented to the controller before the controller is activated.
            UITool Tool(string id, uint priority)
            {
                var tool = new GameObject(id).AddComponent<UITool>();
                tool.transform.SetParent(controller.transform, false);
                tool.Id = id;
                tool.Priority = priority;
                return tool;
            }
            // Menu has priority 1, while pointer and laser share priority 0.
            var menu = Tool("menu", 1);
            var pointer = Tool("pointer", 0);
            var laser = Tool("laser", 0);
            controller.SetActive(true);
            StandInEngine.Step();
            Tool changedTo = null;
            manager.OnActiveToolChanged += t => changedTo = t;

            manager.EnableTool(menu);
            // With menu and pointer both enabled, pointer wins as the lower number and menu is not
            // active.
            manager.EnableTool(pointer);
            Assert.Same(pointer, manager.ActiveTool);
            Assert.True(pointer.IsActive && pointer.IsEnabled);
            Assert.False(menu.IsActive);

            // Laser has the same priority as pointer and replaces it. OnActiveToolChanged reports
            // the laser, and pointer ends both disabled and inactive.
            manager.EnableTool(laser);
            Assert.Same(laser, changedTo);
            Assert.False(pointer.IsEnabled || pointer.IsActive);

            // After the laser is disabled, menu becomes active, because pointer was disabled
            // rather than merely set inactive.
            manager.DisableTool(laser);
            Assert.Same(menu, manager.ActiveTool);
            Assert.True(menu.IsActive);
        }
    

        /// <summary>The laser pointer tool on the hand's controller, its beam along the controller's forward.</summary>
        private static LaserTool CreateLaserTool(VRController controller)
        {
            var go = new GameObject("Laser");
            go.SetActive(false);
            go.transform.SetParent(controller.transform, false);
            var laser = go.AddComponent<Laser>();
            laser.Cursor = new GameObject("Cursor").AddComponent<SpriteRenderer>();
            laser.Mesh = new GameObject("Beam").AddComponent<SkinnedMeshRenderer>();
            laser.Mesh.material = new Material((Shader)null);
            laser.BaseJoint = new GameObject("Base").transform;
            laser.TipJoint = new GameObject("Tip").transform;
            var tool = go.AddComponent<LaserTool>();
            tool.Laser = laser;
            tool.Mover = go.AddComponent<PhysicsMover>();
            // ~0 sets every bit, so the raycast considers all layers.
            tool.RaycastMask = ~0;
            // A linear curve from (0, 0) to (1, 1) returns its input unchanged.
            tool.DistanceCurve = AnimationCurve.Linear(0, 0, 1, 1);
            // The adapter field is set by its name as spelled, with an empty object.
            SetField(tool, "_controllerAdpater", new GameObject("Adapter"));
            go.SetActive(true);
            return tool;
        }

        [Fact]
        public void TheLaserPointsAtAnObjectAndCarriesItWhileTheGripIsHeld()
        {
            NetworkingTests.EnterOfflineRoom();
            var hand = CreateHand(inputSystem: true);
            var manager = hand.Controller.gameObject.AddComponent<ToolManager>();
            var tool = CreateLaserTool(hand.Controller);
            var crate = new GameObject("Crate");
            // The crate stands 3 units straight ahead along +z.
            crate.transform.position = new Vector3(0, 0, 3);
            crate.AddComponent<BoxCollider>();
            var movable = crate.AddComponent<MovableObject>();
            // The controller is held level, straight ahead.
            StandInInput.SetAction("Right/RotationPose", Quaternion.identity);
            StandInEngine.Run(2);
            manager.EnableTool(tool);

            // Holding the action button shows the beam, and holding the grip button as well grabs
            // the object the beam hits.
            StandInInput.SetAction("Right/ActionButton", 1f);
            StandInEngine.Run(2);
            Assert.True(tool.Laser.IsVisible);
            StandInInput.SetAction("Right/GripButton", 1f);
            Assert.True(StandInEngine.RunUntil(() => movable.IsGrabbed, 10));

            // The player turns a quarter to the right: the object swings round with the beam.
            hand.Controller.transform.parent.rotation = Quaternion.Euler(0, 90, 0);
            StandInEngine.Run(5);
            Assert.True(Vector3.Distance(new Vector3(3, 0, 0), crate.transform.position) < 0.01f);

            // Letting go of the grip releases the crate, and letting go of the action button hides
            // the beam.
            StandInInput.SetAction("Right/GripButton", 0f);
            StandInEngine.Run(2);
            Assert.False(movable.IsGrabbed);
            StandInInput.SetAction("Right/ActionButton", 0f);
            StandInEngine.Run(2);
            Assert.False(tool.Laser.IsVisible);
        }
    

        [Fact]
        public void PointingWithTheTriggerTakesTheUiInputAndLettingGoGivesItBack()
        {
            NetworkingTests.EnterOfflineRoom();
            // The input module holds no pointer until a pointer claims it.
            var module = new GameObject("EventSystem").AddComponent<VRInputModule>();
            var hand = CreateHand(inputSystem: true);
            var go = new GameObject("UIPointer");
            go.SetActive(false);
            go.transform.SetParent(hand.Controller.transform, false);
            var pointer = go.AddComponent<UIPointer>();
            // The pointer reads from the hand's controller, set through its private field.
            SetField(pointer, "_controller", hand.Controller);
            go.SetActive(true);
            StandInEngine.Run(2);
            Assert.Null(module.Pointer);

            // A full trigger makes the pointer take the module's input.
            StandInInput.SetAction("Right/TriggerAxis", 1f);
            StandInEngine.Run(2);
            Assert.Same(pointer, module.Pointer);

            // At half trigger the pointer gives the input back and the module has no pointer
            // again.
            StandInInput.SetAction("Right/TriggerAxis", 0.5f);
            StandInEngine.Run(2);
            Assert.Null(module.Pointer);
        }
    }
}
