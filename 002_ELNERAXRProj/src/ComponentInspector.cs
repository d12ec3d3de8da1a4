/*
 * Builds Unity UI inspectors from a list of properties that each subclass registers in
 * Internal_Build. The first Init runs Build, which records the properties in order. For each one
 * it either instantiates a drawer prefab under this transform or takes a nested inspector from
 * Pool for the member's current values. Each Init then hands the current Components to the drawers
 * and initializes the child inspectors. LateUpdate re-checks display conditions every frame and
 * toggles the matching GameObjects. Clear tears everything down so the next Init builds again; the
 * file also holds a typed base class, the sub-inspector property and the button and color drawers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using ELNERA.Localization;
using JetBrains.Annotations;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;
using Object = UnityEngine.Object;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Build fills the four collections below, and Clear empties all of them together and resets
    /// _built, so they stay in step across rebuilds.
    /// </summary>
    public abstract class AutoInspector : ObjectInspector
    {
        /// <summary>
        /// Holds only the live child inspectors; one is dropped when its member reads null during
        /// init, or on rebind or removal.
        /// </summary>
        private readonly List<AutoInspector> _subInspectors = new List<AutoInspector>();
        /// <summary>
        /// Keeps registration order; RebindSubInspector uses a property's index here as the sibling
        /// index of its replacement.
        /// </summary>
        private readonly List<InspectorProperty> _createdProperties = new List<InspectorProperty>();
        private readonly List<InspectorPropertyDrawerBase> _propertyDrawers = new List<InspectorPropertyDrawerBase>();
        /// <summary>
        /// Only accordion (non-inline) sub-inspectors get an entry, mapping the child to the
        /// container that wraps it.
        /// </summary>
        private readonly Dictionary<AutoInspector, InspectorItem> _subInspectorContainers = new Dictionary<AutoInspector, InspectorItem>();

        private IInstantiator _instantiator = null!;
        private InspectorProperties _inspectorProperties = null!;
        /// <summary>
        /// Guards Build so it runs once, until Clear resets it.
        /// </summary>
        private bool _built;

        private InspectorItem _accordionPrefab = null!;

        protected abstract void Internal_Build();

        public IReadOnlyList<AutoInspector> SubInspectors => _subInspectors;
        public IReadOnlyList<InspectorPropertyDrawerBase> PropertyDrawers => _propertyDrawers;
        public IReadOnlyDictionary<AutoInspector, InspectorItem> SubInspectorContainers => _subInspectorContainers;

        [CanBeNull] public SubInspectorProperty SelfSubInspectorProperty { get; private set; }
        public GameObject SelfSubInspectorContainer { get; private set; } = null!;

        protected bool IsBuilt => _built;

        /// <summary>
        /// Zenject method injection; Build needs the instantiator, the property-to-prefab lookup
        /// and the accordion prefab stored here.
        /// </summary>
        [Inject]
        public void Constructor
        (
            IInstantiator instantiator,
            InspectorProperties inspectorProperties,
            Prefab<InspectorItem> accordionPrefab
        )
        {
            _instantiator = instantiator;
            _accordionPrefab = accordionPrefab.Value;
            _inspectorProperties = inspectorProperties;
        }

        /// <summary>
        /// Build runs only on the first Init after construction or after Clear; later calls reuse
        /// the existing drawers and child inspectors and only rebind them to the new components.
        /// </summary>
        public override void Init(object component)
        {
            base.Init(component);

            if ( !_built )
                Build();

            InitFieldInspectors();
            InitSubInspectors();
        }

        /// <summary>
        /// Drawers are hidden and disposed but not destroyed, so a later Init can show them again;
        /// child inspectors are not touched here.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            foreach (InspectorPropertyDrawerBase drawer in _propertyDrawers)
            {
                drawer.gameObject.SetActive(false);
                drawer.Dispose();
            }
        }

        protected virtual void LateUpdate()
        {
            bool redrawPropertiesFlag = CheckPropertiesActivation();
            bool redrawSubInspectors = CheckSubInspectorsActivation();

            // The non-short-circuit | makes both checks run every frame, so sub-inspector
            // visibility still updates when a property drawer already changed.
            if ( redrawPropertiesFlag | redrawSubInspectors )
                RedrawRoot();
        }

        /// <summary>
        /// Shows or hides each drawer according to CheckActivation on the current components and
        /// reports whether any visibility changed.
        /// </summary>
        private bool CheckPropertiesActivation()
        {
            bool redrawFlag = false;
            foreach (var drawer in _propertyDrawers)
            {
                var go = drawer.gameObject;

                bool state = go.activeInHierarchy;
                bool isActive = drawer.CheckActivation(Components);
                if ( state != isActive )
                {
                    go.SetActive(isActive);
                    redrawFlag = true;
                }
            }

            return redrawFlag;
        }

        private bool CheckSubInspectorsActivation()
        {
            bool redrawFlag = false;
            foreach (var inspector in _subInspectors)
            {
                // Every entry here got its property in Internal_InstantiateSubInspectorDrawer,
                // which is why the null-forgiving operator holds.
                var displayCondition = inspector.SelfSubInspectorProperty!.DisplayCondition;

                // Sub-inspectors registered without a condition are never toggled by this loop.
                if ( displayCondition is null )
                    continue;

                // Accordion sub-inspectors use their container; inline ones use their own
                // GameObject as the container.
                var go = inspector.SelfSubInspectorContainer;
                bool state = go.activeInHierarchy;
                bool isActive = displayCondition(Components);
                if ( state != isActive )
                {
                    go.SetActive(isActive);
                    redrawFlag = true;
                }
            }

            return redrawFlag;
        }

        /// <summary>
        /// Passes the current components to each drawer before showing it; the next LateUpdate may
        /// hide it again if its condition fails.
        /// </summary>
        private void InitFieldInspectors()
        {
            foreach (InspectorPropertyDrawerBase drawer in _propertyDrawers)
            {
                drawer.OnActivate(Components);
                drawer.gameObject.SetActive(true);
            }
        }

        private void InitSubInspectors()
        {
            // Iterates a copy because initializing a child can remove it from _subInspectors, and
            // changing the list while enumerating it would throw.
            foreach (AutoInspector subInspector in _subInspectors.ToArray())
            {
                Internal_InitializeSubInspector(subInspector);
            }
        }

        private void Build()
        {
            // Set before Internal_Build so calls made from inside it that require a built
            // inspector do not throw.
            _built = true;

            Internal_Build();
            // Drawers are created in registration order, so their sibling order under this
            // transform follows the order of the AddProperty calls.
            foreach (InspectorProperty property in _createdProperties)
                InstantiateDrawer(property);
        }

        /// <summary>
        /// Does nothing before the first build; afterwards it destroys the drawers, returns the
        /// children to the pool and forgets every registered property.
        /// </summary>
        public void Clear()
        {
            if ( !_built )
                return;

            // Destroy is given the drawer's GameObject, so the whole drawer leaves the hierarchy.
            foreach (InspectorPropertyDrawerBase t in _propertyDrawers)
                Destroy(t.gameObject);

            for (var i = 0; i < _createdProperties.Count; i++)
            {
                if ( _createdProperties[i] is SubInspectorProperty subInspector )
                    Internal_RemoveSubInspector(subInspector);
            }

            _propertyDrawers.Clear();
            _subInspectors.Clear();
            _createdProperties.Clear();
            _subInspectorContainers.Clear();
            _built = false;
        }

        public void AddSeparator()
        {
            AddProperty(new SeparatorProperty());
        }

        /// <summary>
        /// The condition only overwrites DisplayCondition when one is passed, so a condition
        /// already set on the property survives a null argument.
        /// </summary>
        protected void AddProperty(InspectorProperty property, InspectorConditionDelegate? condition = null)
        {
            _createdProperties.Add(property);

            if ( condition != null )
                property.DisplayCondition = condition;
        }

        /// <summary>
        /// Uses the member name as the display name as well.
        /// </summary>
        protected T AddProperty<T>
        (
            string memberName,
            bool watchChanges = false,
            InspectorConditionDelegate? condition = null
        )
            where T : MemberProperty
        {
            return AddProperty<T>(memberName, memberName, watchChanges, condition);
        }

        protected T AddProperty<T>
        (
            string displayName,
            string memberName,
            bool watchChanges = false,
            InspectorConditionDelegate? condition = null
        )
            where T : MemberProperty
        {
            // A field with this name wins over a property of the same name; both lookups use the
            // Type methods' default public binding.
            MemberInfo? member = GetField(memberName) ?? (MemberInfo) GetProperty(memberName);
            var property = AddProperty<T>
            (
                displayName,
                instance => member!.GetMemberValue(instance),
                (instance, value) => member!.SetMemberValue(instance, value),
                watchChanges,
                condition
            );
            // Records the member's declared return type on the property.
            property.PropertyType = member!.GetReturnType();
            return property;
        }

        /// <summary>
        /// Creates T reflectively with the arguments (displayName, getter, setter);
        /// OptionalParamBinding lets a constructor with extra optional parameters match, and a T
        /// with no fitting public constructor makes Activator throw.
        /// </summary>
        protected T AddProperty<T>
        (
            string displayName,
            MemberGetter getter,
            MemberSetter setter,
            bool watchChanges = false,
            InspectorConditionDelegate? condition = null
        )
            where T : MemberProperty
        {
            T CreateProperty(object?[]? args) => (T) Activator.CreateInstance
            (
                typeof(T), BindingFlags.CreateInstance |
                BindingFlags.Public |
                BindingFlags.Instance |
                BindingFlags.OptionalParamBinding,
                null,
                args,
                CultureInfo.InvariantCulture
            );

            T property = CreateProperty(new object[] { displayName, getter, setter });
            property.WatchChanges = watchChanges;
            AddProperty(property, condition);
            return property;
        }

        /// <summary>
        /// The callback casts with as, so it receives null if the pooled inspector is not a T.
        /// </summary>
        protected SubInspectorProperty AddSubInspector<T>
        (
            string memberName,
            InspectorConditionDelegate? showCondition = null,
            Action<T>? postInit = null
        )
            where T : AutoInspector
        {
            MemberInfo memberInfo = GetField(memberName) ?? (MemberInfo) GetProperty(memberName);
            return AddSubInspector(instance => memberInfo.GetMemberValue(instance), memberName, showCondition, inspector => postInit?.Invoke(inspector as T));
        }

        protected SubInspectorProperty AddSubInspector
        (
            string memberName,
            InspectorConditionDelegate? showCondition = null,
            Action<AutoInspector>? postInit = null
        )
        {
            MemberInfo memberInfo = GetField(memberName) ?? (MemberInfo) GetProperty(memberName);
            return AddSubInspector(instance => memberInfo.GetMemberValue(instance), memberName, showCondition, postInit);
        }

        /// <summary>
        /// Only registers the property; which inspector type is used is decided at Build, from the
        /// runtime values the getter returns.
        /// </summary>
        protected SubInspectorProperty AddSubInspector
        (
            MemberGetter memberValueGetter,
            string propertyName,
            InspectorConditionDelegate? showCondition = null,
            Action<AutoInspector>? postInitCallback = null
        )
        {
            var property = new SubInspectorProperty(propertyName)
            {
                PropertyGetter = memberValueGetter,
                PostInitCallback = postInitCallback,
                DisplayCondition = showCondition,
            };

            AddProperty(property);

            return property;
        }

        /// <summary>
        /// Re-reads the member and replaces the child inspector in place. For example, a property
        /// registered fourth (index 3) gets its new container or inspector moved to sibling index
        /// 3, which matches only while the children under this transform keep registration order.
        /// </summary>
        protected void RebindSubInspector(SubInspectorProperty property)
        {
            if ( !_built )
                throw new Exception("This method was designed to only work after the inspector be built");

            int index = _createdProperties.IndexOf(property);
            // Removes the old child only if one is live; otherwise it just creates a new one.
            if ( _subInspectors.Any(inspector => inspector.SelfSubInspectorProperty == property) )
                Internal_RemoveSubInspector(property);

            if ( Internal_InstantiateSubInspectorDrawer(property, out AutoInspector subInspector, out InspectorItem inspectorContainer) )
            {
                _subInspectors.Add(subInspector);

                (inspectorContainer != null ? inspectorContainer.transform : subInspector.transform).SetSiblingIndex(index);
                Internal_InitializeSubInspector(subInspector);
            }
        }

        /// <summary>
        /// Unlike the internal removal, this also forgets the property, so a later rebind no longer
        /// finds its place in the registration order; it throws if the inspector is not built.
        /// </summary>
        public void RemoveSubInspector(SubInspectorProperty subInspectorProperty)
        {
            Internal_RemoveSubInspector(subInspectorProperty);
            _createdProperties.Remove(subInspectorProperty);
        }

        /// <summary>
        /// Returns quietly when no live child belongs to the property; otherwise it hands the child
        /// back to Pool and destroys its accordion container, if it has one.
        /// </summary>
        private void Internal_RemoveSubInspector(SubInspectorProperty subInspectorProperty)
        {
            if ( !_built )
                throw new Exception("This method was designed to only work after the inspector be built");

            int index = _subInspectors.FindIndex(inspector => inspector.SelfSubInspectorProperty == subInspectorProperty);
            if ( index == -1 )
                return;

            var inspector = _subInspectors[index];
            Pool.Dispose(inspector);

            if ( _subInspectorContainers.TryGetValue(inspector, out var container) )
                Destroy(container.gameObject);

            _subInspectors.RemoveAt(index);
        }

        /// <summary>
        /// A property with no matching input prefab gets no drawer at all. A created drawer starts
        /// inactive and is shown later by InitFieldInspectors.
        /// </summary>
        protected void InstantiateDrawer(InspectorProperty property)
        {
            if ( property is SubInspectorProperty subInspector )
            {
                if ( Internal_InstantiateSubInspectorDrawer(subInspector, out var childInspector, out var _) )
                    _subInspectors.Add(childInspector);
                return;
            }

            if ( _inspectorProperties.FindInputPrefab(property, out var prefab) )
            {
                var drawer = _instantiator.InstantiatePrefabForComponent<InspectorPropertyDrawerBase>(prefab, transform);
                drawer.gameObject.SetActive(false);
                drawer.name = property.Name + "_PROP";
                drawer.LoadProperty(property);

                // Only member drawers report edits, routed to the overridable
                // OnChangePropertyValue hook.
                if ( drawer is MemberPropertyDrawer member )
                    member.OnChangeValue += OnChangePropertyValue;

                _propertyDrawers.Add(drawer);
            }
        }

        /// <summary>
        /// Returns null when the property has no drawer or the drawer is not a TDrawer;
        /// sub-inspector properties never have an entry here.
        /// </summary>
        public TDrawer? GetDrawer<TDrawer>(InspectorProperty property) where TDrawer : InspectorPropertyDrawerBase
        {
            return _propertyDrawers.FirstOrDefault(d => d.Property == property) as TDrawer;
        }

        protected virtual void OnChangePropertyValue(MemberProperty property)
        {
        }

        public PropertyInfo? GetProperty(string propName)
        {
            return ComponentType.GetProperty(propName);
        }

        public FieldInfo? GetField(string fieldName)
        {
            return ComponentType.GetField(fieldName);
        }

        /// <summary>
        /// Reads the member from every inspected component. If any value is null, the child is
        /// removed: editing three objects where one holds a null member drops the sub-inspector
        /// until it is rebound. Otherwise the child shares this Pool and is initialized, and then
        /// the post-init callback runs.
        /// </summary>
        private void Internal_InitializeSubInspector(AutoInspector subInspector)
        {
            var property = subInspector.SelfSubInspectorProperty!;

            object?[] values = Components.Select(c => property.PropertyGetter!(c)).ToArray();
            if ( values.Any(s => s is null) )
            {
                Internal_RemoveSubInspector(property);
                return;
            }

            Action<AutoInspector>? callback = property.PostInitCallback;

            subInspector.Pool = Pool;
            subInspector.gameObject.SetActive(true);
            subInspector.Init(values);
            callback?.Invoke(subInspector);
        }

        /// <summary>
        /// Returns false, and creates nothing, when the pool has no inspector for the value array.
        /// Otherwise a non-inline property gets an accordion container typed from the first value;
        /// an inline one uses the inspector itself as its container.
        /// </summary>
        private bool Internal_InstantiateSubInspectorDrawer(SubInspectorProperty property, out AutoInspector subInspector, out InspectorItem? accordionContainer)
        {
            object?[] values = Components.Select(c => property.PropertyGetter!(c)).ToArray();
            if ( !Pool.TryGetInspectorForArray(values, out var drawer, transform, false, false) )
            {
                subInspector = null!;
                accordionContainer = null;
                return false;
            }

            subInspector = ( AutoInspector ) drawer;
            subInspector.SelfSubInspectorProperty = property;

            if ( !property.Inline )
            {
                accordionContainer = Instantiate(_accordionPrefab, transform);
                accordionContainer.Setup(values[0]!.GetType(), drawer);
                if (property.UseLocalization)
                    accordionContainer.SetLocalizedName($"{{Text.Property.{property.Name}}}");
                else
                    accordionContainer.SetName(property.Name);
                accordionContainer.OnExpandStateChange.AddListener(_ => RedrawRoot());
                subInspector.SelfSubInspectorContainer = accordionContainer.gameObject;
                _subInspectorContainers[subInspector] = accordionContainer;
            }
            else
            {
                accordionContainer = null;
                subInspector.SelfSubInspectorContainer = subInspector.gameObject;
            }

            // Rebuilds the layout at once so the new child's size takes effect without waiting for
            // the next layout pass.
            LayoutRebuilder.ForceRebuildLayoutImmediate(Transform);
            return true;
        }

        private void RedrawRoot()
        {
        }
    }

    /// <summary>
    /// Fixes ComponentType to T, so GetField and GetProperty search T's members; multi-selection is
    /// allowed.
    /// </summary>
    public abstract class AutoInspector<T> : AutoInspector
    {
        public override Type ComponentType => typeof(T);
        public override bool SupportMultiple => true;

        /// <summary>
        /// Throws if Components is empty, and the cast throws if the first component is not a T.
        /// </summary>
        protected T FirstTarget => (T) Components[0];

        protected T Cast(object instance)
        {
            return ( T ) instance;
        }

        /// <summary>
        /// Casts each component to T and applies the action in array order.
        /// </summary>
        protected void IterateInstances(Action<T> action)
        {
            for (var i = 0; i < Components.Length; i++)
            {
                var instance = Cast(Components[i]);

                action(instance);
            }
        }
    }

    /// <summary>
    /// With Inline left false, the child inspector is wrapped in an accordion container.
    /// </summary>
    public class SubInspectorProperty : InspectorProperty
    {
        /// <summary>
        /// Needed whenever the sub-inspector is built or initialized, since both call it with the
        /// null-forgiving operator.
        /// </summary>
        public MemberGetter? PropertyGetter { get; set; }

        public Action<AutoInspector>? PostInitCallback { get; set; }

        public bool Inline { get; set; } = false;

        public SubInspectorProperty(string name) : base(name)
        {
        }
    }

    public class ButtonPropertyDrawer: InspectorPropertyDrawer
    {
        private Button _button = null!;

        private ButtonProperty? Property => (ButtonProperty?) base.Property;

        protected override void InitComponent()
        {
            // The true argument includes inactive children in the search for the button.
            _button = GetComponentInChildren<Button>(true);
            _button.onClick.AddListener(OnClick);
        }

        public override bool CanHandle(InspectorProperty property)
        {
            return property is ButtonProperty;
        }

        /// <summary>
        /// Every frame the button is interactable only when ValidateFunction accepts every
        /// instance; with no instances All yields true, and with no function the state is left
        /// unchanged.
        /// </summary>
        private void Update()
        {
            if ( Property?.ValidateFunction != null )
                _button.interactable = Instances.All(Property.ValidateFunction.Invoke);
        }

        private void OnClick()
        {
            // Fires the click action once, however many instances are being edited.
            Property!.OnClick?.Invoke();
        }
    }

    public class ColorPropertyDrawer : PropertyDrawer<UndoColorInput, Color, ColorProperty>
    {
        [SerializeField] private Graphic _multiValueIndicator = null!;

        protected override void InitInput(UndoColorInput input)
        {
            // Forwards each color picked in the input to the shared value-change path.
            input.OnChangeColor.AddListener(color => OnValueChanged(color));
        }

        protected override Color Internal_GetInputValue()
        {
            return Input.Color;
        }

        protected override void Internal_SetInputValue(Color value)
        {
            Input.Color = value;
        }

        /// <summary>
        /// The indicator graphic is visible only while the selected objects hold differing colors.
        /// </summary>
        protected override void SetMultiValue(bool multiValue)
        {
            base.SetMultiValue(multiValue);
            _multiValueIndicator.enabled = multiValue;
        }

        protected override Color GetDefaultInputValue()
        {
            return Color.black;
        }
    }
}
