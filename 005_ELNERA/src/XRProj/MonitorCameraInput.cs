/*
 * Turns mouse and keyboard input into camera navigation for a desktop monitor view. Each Update
 * builds a Command snapshot of buttons, cursor movement and scroll, then tries Alt-based
 * navigation: scroll zoom, double-click to focus, right-drag zoom, left-drag orbit and middle-drag
 * pan. If that reports no activity, a right-button fly mode rotates the camera with the mouse and
 * moves it along input axes. Each frame's result is compared with the previous frame's to raise
 * OnUsageBegin and OnUsageEnd. Camera changes go through the inherited Navigation object, and
 * input is skipped while the cursor is inside an ignored area.
 */
using System.Runtime.InteropServices;
using ELNERA.BaseUnity;
using ELNERA.Utilities;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using Mouse = UnityEngine.InputSystem.Mouse;

namespace ELNERA.XRProj
{
    [RequireComponent(typeof(NavigationCamera))]
    public class MonitorCameraInput : NavigationCameraInput
    {
        [SerializeField]
        private float _zoomMultiplier = 0.06f;
        [SerializeField]
        private float _maxSensitivityDistance = 8;
        [SerializeField]
        private float _scrollWheelSensitivity = 16f;
        [Header("WASD")]
        public float _moveSpeed = 2.0f;
        [SerializeField]
        private float _shiftMultiplier = 4f;

        /// <summary>
        /// Double-click state kept across frames: the number of Alt+left presses in the current
        /// burst, and the time of the latest press.
        /// </summary>
        private int _leftClicks;
        private float _lastLeftClick;

        /// <summary>
        /// The previous frame's result, which RegisterUsage compares against to detect when
        /// navigation starts and ends.
        /// </summary>
        private bool _wasUnderUseLastFrame;

        private const string HORIZONTAL = "Horizontal";
        private const string VERTICAL = "Vertical";
        private const string HEIGHT_AXIS = "HeightAxis";
        
        public Camera CameraComponent
        {
            get
            {
                return Navigation.CameraComponent;
            }
        }

        /// <summary>
        /// GetDoubleClickTime reports milliseconds, so a 500 ms system setting becomes 0.5 s. The
        /// user32 import resolves only on Windows; elsewhere Windows' default of 500 ms is used.
        /// </summary>
        private float DoubleClickTime
        {
            get
            {
                return (System.OperatingSystem.IsWindows() ? GetDoubleClickTime() : 500) / 1000f;
            }
        }
        private float ScreenDpi
        {
            get
            {
                if (Screen.dpi > 0)
                {
                    // Returns 96 divided by the DPI, so a 192 DPI screen gives 0.5 and dividing
                    // mouse deltas by it doubles them. When Screen.dpi is unknown (0), no scaling
                    // is applied.
                    return 1f / (Screen.dpi / 96f);
                }
                return 1f;
            }
        }
        private float DistanceSensitivity
        {
            get
            {
                // Scales zoom steps with the current distance, with a floor of 0.05. A distance of
                // 4 with the default maximum of 8 gives 0.5, so zooming near the target moves in
                // smaller steps.
                return Mathf.Max(Navigation.ZoomDistance, 0.05f) / _maxSensitivityDistance;
            }
        }
        
        private Mouse Mouse
        {
            get
            {
                return Mouse.current;
            }
        }
        private Vector3 MouseLastPos
        {
            get
            {
                // The cursor position from the previous frame, which GenerateCommand pairs with
                // the current one to derive a delta.
                return Mouse.position.ReadValueFromPreviousFrame();
            }
        }
        private Vector3 MouseCurrentPos
        {
            get
            {
                return Mouse.position.ReadValue();
            }
        }

        protected virtual bool CanProcess()
        {
            bool result;
            // Reads the legacy Input.mousePosition, unlike the Input System reads used elsewhere.
            result = !IsInsideIgnoreArea(Input.mousePosition);
            return result;
        }

        protected virtual void Start()
        {
        }

        protected virtual void Update()
        {
            ProcessInputs();
        }

        /// <summary>
        /// Public so other code can drive a frame by hand. Returns whether navigation was active
        /// this frame.
        /// </summary>
        public bool ProcessInputs()
        {
            bool isBeingUsed = InternalProcess();

            RegisterUsage(isBeingUsed);

            _wasUnderUseLastFrame = isBeingUsed;

            return isBeingUsed;
        }

        private bool InternalProcess()
        {
            if (CanProcess())
            {
                Command cmd = GenerateCommand();

                // Because of the ||, fly mode is tried only when Alt navigation reported nothing,
                // so Alt with a held button takes priority.
                if (ProcessAltInput(cmd) || ProcessWasdInput(cmd))
                {
                    return true;
                }
            }
            return false;
        }

        protected bool ProcessAltInput(Command cmd)
        {
            //navigation system
            if (!Mathf.Approximately(cmd.MouseScrollWheel, 0))
            {
                // Scroll zoom runs whether or not Alt is held, and it does not mark the frame as
                // navigating.
                DoZoom(cmd.MouseScrollWheel * _scrollWheelSensitivity * DistanceSensitivity);
            }

            bool isNavigating = false;
            if (cmd.KeyLeftAlt.Held)
            {
                if (cmd.MouseLeftButton.Down)
                {
                    _leftClicks ++;
                    _lastLeftClick = Time.time;
                }
                // This check runs after the press is recorded, so a press never resets its own
                // count; only a gap longer than the system double-click time does. For example,
                // presses at 1.0 s and 1.3 s with a 0.5 s limit bring the count to 2.
                if (Time.time - _lastLeftClick > DoubleClickTime)
                {
                    _leftClicks = 0;
                }

                // On the second quick press, the camera is dragged to the point under the cursor
                // instead of orbiting, and the frame does not count as navigation.
                if (cmd.MouseLeftButton.Down && _leftClicks == 2)
                {
                    Ray ray = GetWorldRay(cmd.MousePosition);
                    if (Physics.Raycast(ray, out RaycastHit hit))
                    {
                        Navigation.DragTo(hit.point);
                    }
                    else
                    {
                        // If no collider is hit, this falls back to the horizontal plane through
                        // the origin. A ray that never meets that plane leaves the camera
                        // unchanged.
                        if (new Plane(Vector3.up, Vector3.zero).Raycast(ray, out float d))
                        {
                            Navigation.DragTo(ray.GetPoint(d));
                        }
                    }
                }
                else if (cmd.MouseRightButton.Held)
                {
                    Zoom(cmd);
                    isNavigating = true;
                }
                else if (cmd.MouseLeftButton.Held)
                {
                    Orbit(cmd);
                    isNavigating = true;
                }
                else if (cmd.MouseMiddleButton.Held || cmd.MouseMiddleButton.Down)
                {
                    Pan(cmd);
                    isNavigating = true;
                }
            }

            return isNavigating;
        }

        /// <summary>
        /// Alt+right-drag zooms by whichever mouse axis moved more, scaled by distance. Holding
        /// left Shift multiplies the step by 4.
        /// </summary>
        protected virtual void Zoom(Command cmd)
        {
            var mouseX = cmd.MouseX;
            var mouseY = cmd.MouseY;

            var orientedValue = mouseX;
            if (Mathf.Abs(mouseX) < Mathf.Abs(mouseY))
            {
                orientedValue = mouseY;
            }

            var shiftMultiplier = cmd.KeyLeftShift.Held ? 4 : 1;

            DoZoom(orientedValue * _zoomMultiplier * DistanceSensitivity * shiftMultiplier);
        }

        protected virtual void Orbit(Command cmd)
        {
            Navigation.Orbit(new Vector2(cmd.MouseX, -cmd.MouseY));
        }

        protected virtual void Pan(Command cmd)
        {
            // The press frame stores the anchor point. While the button is held, the offset is
            // measured from that anchor rather than from the previous frame.
            if (cmd.MouseMiddleButton.Down)
            {
                _panStartPos = GetPanPosition();
            }

            if (cmd.MouseMiddleButton.Held)
            {
                Vector3 panDelta = GetPanPosition() - _panStartPos;
                // The world offset is converted into the camera's local space before it is passed
                // to Panning.
                Navigation.Panning(transform.InverseTransformVector(panDelta));
            }

            Vector3 GetPanPosition()
            {
                Vector3 screenPosition = cmd.MousePosition;
                screenPosition.z = Navigation.ZoomDistance;
                // Projects the cursor out to the zoom distance in front of the camera. The
                // negation makes the delta equal start minus current, which is opposite to the
                // cursor's motion in the world.
                return -CameraComponent.ScreenToWorldPoint(screenPosition);
            }
        }

        private void DoZoom(float zoomValue)
        {
            Navigation.DoZoom(zoomValue);
        }

        /// <summary>
        /// Fires OnUsageBegin on a false-to-true transition and OnUsageEnd on a true-to-false
        /// transition, so each fires once per stretch of use.
        /// </summary>
        private void RegisterUsage(bool isSubModuleBeingUsed)
        {
            if (isSubModuleBeingUsed && !_wasUnderUseLastFrame)
            {
                OnUsageBegin();
            }

            if (!isSubModuleBeingUsed && _wasUnderUseLastFrame)
            {
                OnUsageEnd();
            }
        }

        protected virtual void OnUsageBegin()
        {
        }
        protected virtual void OnUsageEnd()
        {
        }

        private Vector3 _panStartPos;

        [DllImport("user32.dll", EntryPoint = "GetDoubleClickTime", ExactSpelling = true, CharSet = CharSet.Auto)]
        private static extern int GetDoubleClickTime();
        

        //WASD Routine
        private bool ProcessWasdInput(Command cmd)
        {
            // Runs only while the right button is held, skipping the frame on which it was
            // pressed. It returns false in every case, so fly mode never counts as usage in
            // RegisterUsage.
            if (!cmd.MouseRightButton.Held || cmd.MouseRightButton.Down)
            {
                return false;
            }

            DoRotation(cmd);
            DoTranslation(cmd);
            return false;
        }

        private void DoRotation(Command cmd)
        {
            if (MathUtils.AlmostZero(cmd.MouseX) && MathUtils.AlmostZero(cmd.MouseY))
            {
                return;
            }

            var oldEulerAngles = transform.eulerAngles;
            var newAngularOffsetFromWasd = new Vector3(-cmd.MouseY, cmd.MouseX, 0);

            // Mouse X changes yaw and negated mouse Y changes pitch, both added to the current
            // angles.
            Vector3 eulerAngles = oldEulerAngles + newAngularOffsetFromWasd;
            float pitch = eulerAngles.x;
            pitch = MathUtils.ValidateAngle(pitch);
            // Pitch stays within ±85 degrees, so the camera cannot flip over when looking straight
            // up or down.
            pitch = Mathf.Clamp(pitch, -85, 85);
            eulerAngles.x = pitch;

            transform.rotation = Quaternion.Euler(eulerAngles);

            // Moves the center of interest to the point ZoomDistance ahead, so later orbits and
            // zooms pivot on what the camera now faces.
            Navigation.MoveCenterOfInterest(transform.TransformPoint(Vector3.forward * Navigation.ZoomDistance));
        }

        private void DoTranslation(Command cmd)
        {
            float moveSpeed = _moveSpeed;

            if (cmd.KeyLeftShift.Held)
            {
                moveSpeed *= _shiftMultiplier;
            }

            // Uses unscaled time, so flying still works when Time.timeScale is 0. For example,
            // speed 2 with Shift and the default multiplier of 4 gives 8 units per second, about
            // 0.13 units per frame at 60 frames per second.
            var move = Time.unscaledDeltaTime * moveSpeed;

            // These named axes come from the legacy Input Manager. HeightAxis must be defined
            // there, because GetAxisRaw throws for an unknown axis.
            Vector3 zTranslation = move * Input.GetAxisRaw(VERTICAL) * transform.forward;
            Vector3 yTranslation = move * Input.GetAxisRaw(HEIGHT_AXIS) * transform.up;
            Vector3 xTranslation = move * Input.GetAxisRaw(HORIZONTAL) * transform.right;
            // The vectors are already world directions built from the camera's own axes, so they
            // are applied in world space.
            transform.Translate(yTranslation + zTranslation + xTranslation, Space.World);

            Navigation.MoveCenterOfInterest(transform.TransformPoint(Vector3.forward * Navigation.ZoomDistance));
        }

        private Command GenerateCommand()
        {
            // A missing control produces an all-false state instead of throwing.
            KeyState GenerateKeyStateButton(ButtonControl buttonControl)
            {
                bool mouseLeftButtonPassedOneFrame = buttonControl?.isPressed ?? false;
                bool mouseLeftButtonWasReleasedThisFrame = buttonControl?.wasReleasedThisFrame ?? false;
                bool mouseLeftButtonWasPressedThisFrame = buttonControl?.wasPressedThisFrame ?? false;

                return new KeyState
                {
                    Held = mouseLeftButtonPassedOneFrame,
                    Up = mouseLeftButtonWasReleasedThisFrame,
                    Down = mouseLeftButtonWasPressedThisFrame
                };
            }

            // Expects both a mouse and a keyboard to be present; if Mouse.current or
            // Keyboard.current is null, the reads below throw.
            var currentMouse = Mouse.current;

            var currentKeyboard = Keyboard.current;

            var mouseDelta = currentMouse.delta.ReadValue();
            var positionDelta = (Vector2)(MouseCurrentPos - MouseLastPos);

            // Keeps whichever is smaller between the Input System delta and the frame-to-frame
            // position change, so a large value in only one of them is discarded.
            var finalMousePositionDelta = mouseDelta.sqrMagnitude < positionDelta.sqrMagnitude ? mouseDelta : positionDelta;


            // Captures this frame's input. Cursor deltas are divided by ScreenDpi, so they grow on
            // high-DPI screens, and scroll comes from the legacy Input API scaled by
            // Time.deltaTime.
            Command savedCommand = new Command
            {
                MouseLeftButton = GenerateKeyStateButton(currentMouse.leftButton),
                MouseRightButton = GenerateKeyStateButton(currentMouse.rightButton),
                MouseMiddleButton = GenerateKeyStateButton(currentMouse.middleButton),
                KeyLeftAlt = GenerateKeyStateButton(currentKeyboard.leftAltKey),
                KeyLeftShift = GenerateKeyStateButton(currentKeyboard.leftShiftKey),
                MouseScrollWheel = Input.mouseScrollDelta.y * Time.deltaTime,
                MouseX = finalMousePositionDelta.x / ScreenDpi,
                MouseY = finalMousePositionDelta.y / ScreenDpi,
                MousePosition = MouseCurrentPos
            };

            return savedCommand;
        }
    }

    /// <summary>
    /// Button state for one frame: Held stays true while the button is pressed, while Down and Up
    /// are true only on the frame of the press or release.
    /// </summary>
    public struct KeyState
    {
        public bool Held;
        public bool Down;
        public bool Up;

        public override string ToString()
        {
            int B(bool b) => b ? 1 : 0;
            return $"Held:{B(Held)} Down:{B(Down)} Up:{B(Up)}";
        }
    }

    /// <summary>
    /// One frame's input snapshot, built by GenerateCommand and passed to every handler so they all
    /// see the same values.
    /// </summary>
    public struct Command
    {
        public Vector2 MousePosition { get; set; }

        public KeyState MouseLeftButton { get; set; }
        public KeyState MouseRightButton { get; set; }
        public KeyState MouseMiddleButton { get; set; }
        public KeyState KeyLeftAlt { get; set; }
        public KeyState KeyLeftShift { get; set; }
        public float MouseScrollWheel { get; set; }
        public float MouseX { get; set; }
        public float MouseY { get; set; }
    }
}
