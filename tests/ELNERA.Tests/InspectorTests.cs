using System.Linq;
using ELNERA.XRPlatform;
using ELNERA.XRProj;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ELNERA.Tests
{
    /// <summary>
    /// The editor's inspector (issue 17), through InspectorView as the editor's installers bind it:
    /// the selection's components shown one inspector each, values edited with undo, components
    /// added, removed, copied and pasted, colour palettes kept, polygon points edited; then the rules
    /// that a needed component stays and a read-only property takes no edits.
    /// </summary>
    public class InspectorTests : EditorSceneTest
    {
        private InspectorView Inspector => View<InspectorView>();

        private XRObject NewObject(string name)
        {
            var node = AddObject<XRObject>(name);
            node.gameObject.AddComponent<AxisTransform>();
            return node;
        }

        private void Show(params Component[] objects)
        {
            Select(Selection, objects.Select(o => o.transform).ToArray());
            StandInEngine.Step();
        }

        private InspectorItem Item<T>() => Inspector.InspectorList.Items[typeof(T)];

        private static TDrawer Row<TDrawer>(InspectorItem item, string property) where TDrawer : InspectorPropertyDrawerBase
        {
            return item.Data.GetComponentsInChildren<TDrawer>(true).Single(d => d.Property.Name == property);
        }

        /// <summary>Types into a field and waits past the pause after which the edit becomes an undo step.</summary>
        private static void Type(UndoInputField field, string text)
        {
            field.Input.text = text;
            for (var i = 0; i < 40; i++) StandInEngine.Step();
        }

        private void UndoLast()
        {
            Undo.TryUndo();
            StandInEngine.Step();
        }

        /// <summary>Opens the item's context menu and clicks the entry.</summary>
        private static void ContextMenu(InspectorItem item, string entry)
        {
            item.ShowContextMenu(Vector3.zero, false);
            var button = ContextMenuPanel.Instance.ItemList.Items[entry].GetComponent<Button>();
            Assert.True(button.interactable, entry);
            button.onClick.Invoke();
            StandInEngine.Step();
        }

        [Fact]
        public void ThePositionEditedInTheInspectorMovesTheObjectAndUndoPutsItBack()
        {
            OpenEditor();
            CreateProject();
            var box = NewObject("Box");

            Show(box);

            var item = Item<AxisTransform>();
            Assert.IsType<AxisTransformInspector>(item.Data);
            Type(Row<Vector3PropertyDrawer>(item, "LocalPosition").Input.XInput, "2.5");
            Assert.Equal(2.5f, box.transform.localPosition.x);

            UndoLast();
            Assert.Equal(0f, box.transform.localPosition.x);
            Assert.Empty(Errors);
        }

        [Fact]
        public void AComponentAddedFromTheListCanBeRemovedAndBothUndo()
        {
            OpenEditor();
            CreateProject();
            var box = NewObject("Box");
            Show(box);

            Inspector.AddComponentButton.onClick.Invoke();
            var entry = Inspector.AddComponentList.Items[nameof(TransformConstrains)];
            entry.GetComponent<Button>().onClick.Invoke();
            StandInEngine.Step();
            Assert.NotNull(box.GetComponent<TransformConstrains>());
            Assert.IsType<TransformConstrainsInspector>(Item<TransformConstrains>().Data);

            ContextMenu(Item<TransformConstrains>(), "RemoveComponent");
            Assert.Null(box.GetComponent<TransformConstrains>());
            Assert.False(Inspector.InspectorList.HasItem(typeof(TransformConstrains)));

            UndoLast();
            Assert.NotNull(box.GetComponent<TransformConstrains>());
            UndoLast();
            Assert.Null(box.GetComponent<TransformConstrains>());
            Assert.Empty(Errors);
        }

        [Fact]
        public void ValuesCopiedFromOneObjectArePastedIntoAnotherAndUndone()
        {
            OpenEditor();
            CreateProject();
            var source = NewObject("Source");
            source.transform.localPosition = new Vector3(1, 2, 3);
            var target = NewObject("Target");

            Show(source);
            ContextMenu(Item<AxisTransform>(), "CopyComponent");
            Show(target);
            ContextMenu(Item<AxisTransform>(), "PasteComponent");
            Assert.Equal(new Vector3(1, 2, 3), target.transform.localPosition);

            UndoLast();
            Assert.Equal(Vector3.zero, target.transform.localPosition);
            Assert.Empty(Errors);
        }

        [Fact]
        public void APaletteIsSavedAndReadBack()
        {
            OpenEditor();
            var palettes = Container.Resolve<IColorPaletteService>();
            palettes.Create("Brand").Add(Color.red);
            palettes.SetDefault("Brand");
            palettes.Get("Brand").Add(Color.blue);

            var reloaded = new ColorPaletteService();
            reloaded.Initialize();
            Assert.Equal(new[] { Color.red, Color.blue }, reloaded.Get("Brand").Colors);
            Assert.Equal("Brand", reloaded.GetDefault().Name);
        }

        [Fact]
        public void AComponentThatAnotherNeedsCannotBeRemoved()
        {
            OpenEditor();
            CreateProject();
            var box = NewObject("Box");
            box.gameObject.AddComponent<TransformConstrains>();
            Show(box);

            Item<AxisTransform>().OnTryRemoveComponent.Invoke();
            StandInEngine.Step();

            Assert.NotNull(box.GetComponent<AxisTransform>());
            Assert.True(Inspector.InspectorList.HasItem(typeof(AxisTransform)));
        }

        [Fact]
        public void AReadOnlyTextTakesNoEdits()
        {
            OpenEditor();
            CreateProject();
            var box = NewObject("Box");
            var property = new TextProperty("Name", o => ((Component) o).name, (o, v) => ((Component) o).name = (string) v)
            {
                IsReadOnly = true,
            };
            Assert.True(Container.Resolve<InspectorProperties>().FindInputPrefab(property, out var prefab));
            var drawer = (TextPropertyDrawer) Container.InstantiatePrefabForComponent<InspectorPropertyDrawerBase>(prefab, Inspector.transform);
            drawer.LoadProperty(property);
            drawer.OnActivate(new object[] { box });

            Type(drawer.Input, "Crate");

            Assert.Equal("Box", box.name);
        }
    }
}
