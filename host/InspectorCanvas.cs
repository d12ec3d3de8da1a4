using System;
using System.Linq;
using System.Reflection;
using ELNERA.BaseUnity;
using ELNERA.XRProj;
using ELNERA.XRProj.AddComponent;
using ModelShark;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static ELNERA.Host.LicenseScene;

namespace ELNERA.Host
{
    /// <summary>
    /// Unity's part of the editor's inspector: the inspector view as the editor canvas holds it
    /// (its drawer pool, component list, name field and add-component list), the inspector item
    /// and target window prefabs that EditorSceneInstaller references, and the row prefabs that
    /// the "InspectorProperties" asset names (Resources "InspectorProperties/&lt;drawer&gt;"). Each
    /// with the references its code reads; no layout, no art.
    /// </summary>
    public static class InspectorCanvas
    {
        /// <summary>
        /// The inspector view under the parent, inactive until the parent is; registers the row
        /// prefabs first.
        /// </summary>
        public static InspectorView Build(Transform parent, InspectorItem itemPrefab)
        {
            RegisterPrefabs();
            var view = Inactive("Inspector", parent, typeof(InspectorView)).GetComponent<InspectorView>();
            // The group that the view enables holds the selection's rows, not the add-component button.
            var content = Child("Content", view.transform, typeof(InteractableUIGroup));
            Set(view, "_contentGroup", content.GetComponent<InteractableUIGroup>());

            var drawers = Child("Drawers", view.transform, typeof(ComponentDrawerPool), typeof(AutoAddInspectors));
            drawers.GetComponent<AutoAddInspectors>().AutoInspectorPrefab = Child("AutoInspector", drawers.transform);
            // The inspectors placed in the pool by hand: those that AutoAddInspectors does not add.
            BuildConstrainsInspector(drawers.transform);
            Inactive(nameof(XRSceneInspector), drawers.transform, typeof(XRSceneInspector));
            BuildMediaInspector(drawers.transform);
            var live = Inactive(nameof(LiveImageInspector), drawers.transform, typeof(LiveImageInspector));
            Set(live.GetComponent<LiveImageInspector>(), "_image", Child("Image", live.transform, typeof(RawImage)).GetComponent<RawImage>());
            Set(view, "_componentDrawerPool", drawers.GetComponent<ComponentDrawerPool>());

            var list = Child("Components", content.transform, typeof(InspectorList)).GetComponent<InspectorList>();
            list.ItemPrefab = itemPrefab;
            list.ItemContainer = list.transform;
            view.InspectorList = list;

            var name = Row<TextPropertyDrawer>("Name", content.transform);
            InputField("Input", name.transform);
            Set(name, "_multiValueIndicator", Indicator("MultiValue", name.transform));
            Set(view, "_nameDrawer", name);

            view.AddComponentButton = Button("AddComponent", view.transform, "Add Component");
            var addList = Child("AddComponentList", view.transform, typeof(AddComponentList)).GetComponent<AddComponentList>();
            addList.ItemContainer = addList.transform;
            addList.ItemPrefab = AddComponentItemPrefab(addList.transform);
            view.AddComponentList = addList;
            view.gameObject.SetActive(true);
            return view;
        }

        /// <summary>
        /// A component's section in the inspector (also the sub-inspectors' accordion): header,
        /// expand toggle, options button and the container the drawer goes in. Kept under an
        /// inactive holder, so it does not wake and its copies are active, as a prefab's are.
        /// </summary>
        public static InspectorItem ItemPrefab(Transform parent)
        {
            var item = Inactive("InspectorItem", PrefabHolder(parent), typeof(InspectorItem)).GetComponent<InspectorItem>();
            var header = Child("Header", item.transform, typeof(InspectorItemHeader));
            Set(header.GetComponent<InspectorItemHeader>(), "inspectorItem", item);
            Set(item, "_nameText", Label("Name", header.transform, ""));
            Set(item, "_optionsButton", Button("Options", header.transform, "..."));
            var toggle = Child("Expand", header.transform, typeof(Toggle), typeof(Image));
            Set(item, "_toggle", toggle.GetComponent<Toggle>());
            Set(item, "_toggleImage", toggle.GetComponent<Image>());
            Set(item, "_multiObjectNotSupportedMessage", Label("MultiObjectNotSupported", item.transform, "Multi-object editing not supported").gameObject);
            item.Container = (RectTransform) Child("Container", item.transform).transform;
            item.gameObject.SetActive(true);
            return item;
        }

        /// <summary>
        /// The window that picks a scene component: search box, target list and its buttons. Kept
        /// under an inactive holder, as the item prefab.
        /// </summary>
        public static SelectTargetWindow TargetWindowPrefab(Transform parent)
        {
            var window = Inactive("SelectTargetWindow", PrefabHolder(parent), typeof(SelectTargetWindow)).GetComponent<SelectTargetWindow>();
            var panel = Child("Panel", window.transform);
            Set(window, "_innerPanel", panel.transform);
            Set(window, "_searchBox", InputField("Search", panel.transform).Input);
            foreach (var button in new[] { "_closeButton", "_confirmButton", "_cancelButton", "_removeButton" })
                Set(window, button, Button(button.Substring(1), panel.transform, button.Substring(1)));

            var list = Child("Targets", panel.transform, typeof(TargetList), typeof(ScrollRect)).GetComponent<TargetList>();
            var scroll = list.GetComponent<ScrollRect>();
            scroll.content = (RectTransform) Child("Content", list.transform).transform;
            Set(list, "_scroll", scroll);
            list.ItemContainer = scroll.content;
            var item = Inactive("TargetItem", list.transform, typeof(TargetItem), typeof(Image)).GetComponent<TargetItem>();
            item.NameText = Label("Name", item.transform, "");
            item.BackgroundImage = item.GetComponent<Image>();
            list.ItemPrefab = item;
            Set(window, "_targetList", list);
            window.gameObject.SetActive(true);
            return window;
        }

        /// <summary>
        /// The rows the "InspectorProperties" asset lists, one per kind of property.
        /// </summary>
        public static void RegisterPrefabs()
        {
            Register<TogglePropertyDrawer>(root =>
            {
                Child("Input", root, typeof(Toggle), typeof(UndoToggle));
                Indicator("MultiValue", root);
            });
            Register<NumberPropertyDrawer>(root =>
            {
                InputField("Input", root);
                Indicator("MultiValue", root);
            });
            Register<TextPropertyDrawer>(root =>
            {
                InputField("Input", root);
                Indicator("MultiValue", root);
            });
            Register<EnumPropertyDrawer>(root => Dropdown("Input", root));
            Register<ComboBoxPropertyDrawer>(root => Dropdown("Input", root));
            Register<SliderPropertyDrawer>(root =>
            {
                var slider = Child("Input", root, typeof(UISlider), typeof(UndoSlider)).GetComponent<UISlider>();
                slider.handleRect = (RectTransform) Child("Handle", slider.transform).transform;
                InputField("Text", root);
                Set(root.GetComponent<SliderPropertyDrawer>(), "_textMultiValueIndicator", Indicator("MultiValue", root));
            });
            Register<Vector3PropertyDrawer>(root =>
            {
                var field = Child("Input", root, typeof(Vector3InputField)).GetComponent<Vector3InputField>();
                var drawer = root.GetComponent<Vector3PropertyDrawer>();
                foreach (var axis in new[] { "x", "y", "z" })
                {
                    Set(field, $"_{axis}Input", InputField(axis.ToUpper(), field.transform));
                    Set(drawer, $"_{axis}MultiValueIndicator", Indicator(axis.ToUpper() + "MultiValue", root));
                }
            });
            Register<ColorPropertyDrawer>(root =>
            {
                Child("Input", root, typeof(Image), typeof(UndoColorInput));
                Indicator("MultiValue", root);
            });
            Register<ComponentPropertyDrawer>(root =>
            {
                var input = Child("Input", root, typeof(CanvasGroup), typeof(ComponentInput)).GetComponent<ComponentInput>();
                input.SelectButton = Button("Select", input.transform, "");
                input.ChooseButton = Button("Choose", input.transform, "");
            });
            Register<ButtonPropertyDrawer>(root => Button("Button", root, ""));
            Register<LabelPropertyDrawer>(_ => { });
            Resources.RegisterPrefab("InspectorProperties/" + nameof(ImagePropertyDrawer), () =>
            {
                var root = Prefab(nameof(ImagePropertyDrawer), typeof(ImagePropertyDrawer));
                Set(root.GetComponent<ImagePropertyDrawer>(), "_image", Child("Image", root.transform, typeof(Image)).GetComponent<Image>());
                return root;
            });
            Resources.RegisterPrefab("InspectorProperties/" + nameof(SeparatorPropertyDrawer),
                () => Prefab(nameof(SeparatorPropertyDrawer), typeof(SeparatorPropertyDrawer)));
        }

        /// <summary>
        /// A labelled row: its drawer, the name label, the tooltip, and what the content adds.
        /// </summary>
        private static void Register<TDrawer>(Action<Transform> content) where TDrawer : InspectorPropertyDrawer
        {
            Resources.RegisterPrefab("InspectorProperties/" + typeof(TDrawer).Name, () =>
            {
                var root = Prefab(typeof(TDrawer).Name, typeof(TDrawer));
                Set(root.GetComponent<TDrawer>(), "_nameText", Label("Name", root.transform, ""));
                Child("Tooltip", root.transform, typeof(TooltipTrigger));
                content(root.transform);
                var indicator = root.transform.Find("MultiValue");
                if (indicator != null && typeof(TDrawer).GetField("_multiValueIndicator", BindingFlags.Instance | BindingFlags.NonPublic) != null)
                    Set(root.GetComponent<TDrawer>(), "_multiValueIndicator", indicator.GetComponent<Image>());
                return root;
            });
        }

        private static TDrawer Row<TDrawer>(string name, Transform parent) where TDrawer : InspectorPropertyDrawer
        {
            var drawer = Child(name, parent, typeof(TDrawer)).GetComponent<TDrawer>();
            Set(drawer, "_nameText", Label("Name", drawer.transform, ""));
            Child("Tooltip", drawer.transform, typeof(TooltipTrigger));
            return drawer;
        }

        /// <summary>
        /// The hand-written inspector of TransformConstrains: a position and a rotation panel, each
        /// with its three axes.
        /// </summary>
        private static void BuildConstrainsInspector(Transform pool)
        {
            var inspector = Inactive(nameof(TransformConstrainsInspector), pool, typeof(TransformConstrainsInspector)).GetComponent<TransformConstrainsInspector>();
            foreach (var field in new[] { "_position", "_rotation" })
            {
                var panel = Child(field.Substring(1), inspector.transform, typeof(ConstrainPanel)).GetComponent<ConstrainPanel>();
                panel.XPanel = AxisPanel(ELNERA.XRProjBase.TransformAxis.X, panel.transform);
                panel.YPanel = AxisPanel(ELNERA.XRProjBase.TransformAxis.Y, panel.transform);
                panel.ZPanel = AxisPanel(ELNERA.XRProjBase.TransformAxis.Z, panel.transform);
                Set(inspector, field, panel);
            }
        }

        /// <summary>
        /// The media objects' inspector: a preview player with an image, a video and an audio
        /// playback, and its playback controls.
        /// </summary>
        private static void BuildMediaInspector(Transform pool)
        {
            var inspector = Inactive(nameof(MediaInspector), pool, typeof(MediaInspector)).GetComponent<MediaInspector>();
            var player = Child("Player", inspector.transform, typeof(MediaPlayer)).GetComponent<MediaPlayer>();
            Child("Image", player.transform, typeof(RawImage), typeof(ImagePlayback));
            Child("Video", player.transform, typeof(VideoPlayback));
            Child("Audio", player.transform, typeof(AudioPlayback));
            Set(inspector, "_player", player);
            Set(inspector, "_controls", Child("Controls", inspector.transform, typeof(PlaybackControlsManager)).GetComponent<PlaybackControlsManager>());
        }

        private static AxisLimitPanel AxisPanel(ELNERA.XRProjBase.TransformAxis axis, Transform parent)
        {
            var panel = Child(axis.ToString(), parent, typeof(InteractableUIGroup), typeof(AxisLimitPanel)).GetComponent<AxisLimitPanel>();
            panel.Axis = axis;
            panel.AxisText = Label("Axis", panel.transform, "");
            panel.ModeDropdown = Dropdown("Mode", panel.transform);
            // One option per mode, in the enum's order, as the panel reads the index as the mode.
            panel.ModeDropdown.Input.options = Enum.GetNames(typeof(ELNERA.XRProjBase.ConstrainMode))
                .Select(mode => new TMP_Dropdown.OptionData(mode)).ToList();
            panel.MinGroup = Limit("Min", panel.transform);
            panel.MaxGroup = Limit("Max", panel.transform);
            return panel;
        }

        private static InteractableUIGroup Limit(string name, Transform parent)
        {
            var group = Child(name, parent, typeof(InteractableUIGroup)).GetComponent<InteractableUIGroup>();
            InputField("Value", group.transform);
            Button("Current", group.transform, "");
            return group;
        }

        private static AddComponentItem AddComponentItemPrefab(Transform parent)
        {
            var item = Inactive("AddComponentItem", parent, typeof(Button), typeof(AddComponentItem)).GetComponent<AddComponentItem>();
            Set(item, "_componentIcon", Child("Icon", item.transform, typeof(Image)).GetComponent<Image>());
            Set(item, "_componentName", Label("Name", item.transform, ""));
            return item;
        }

        private static UndoInputField InputField(string name, Transform parent)
        {
            var go = Child(name, parent, typeof(TMP_InputField), typeof(UndoInputField));
            go.GetComponent<TMP_InputField>().textComponent = Label("Text", go.transform, "");
            return go.GetComponent<UndoInputField>();
        }

        private static UndoDropDown Dropdown(string name, Transform parent)
        {
            var go = Child(name, parent, typeof(TMP_Dropdown), typeof(UndoDropDown));
            go.GetComponent<TMP_Dropdown>().captionText = Label("Caption", go.transform, "");
            return go.GetComponent<UndoDropDown>();
        }

        private static Image Indicator(string name, Transform parent)
        {
            return Child(name, parent, typeof(Image)).GetComponent<Image>();
        }

        private static GameObject Prefab(string name, params Type[] components)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.SetActive(false);
            foreach (var type in components) go.AddComponent(type);
            return go;
        }

        private static Transform PrefabHolder(Transform parent)
        {
            var holder = new GameObject("[Prefab]");
            holder.SetActive(false);
            holder.transform.SetParent(parent, false);
            return holder.transform;
        }

        /// <summary>An object that stays inactive (a template, or woken later), so nothing wakes before its references are set.</summary>
    }
}
