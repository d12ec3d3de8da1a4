using System;
using System.Collections.Generic;
using System.Reflection;
using ELNERA.XRProj;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static ELNERA.Host.LicenseScene;

namespace ELNERA.Host
{
    /// <summary>
    /// Unity's part of the editor's tag selector window (the libraries' tags): its tag list with the
    /// row prefab, search box, add and back buttons, and the edit panel with its colour list and
    /// custom colour, on a palette of plain colours. Active at the scene's start, as its Start hides it.
    /// </summary>
    public static class TagSelectorCanvas
    {
        public static TagSelectorWindow Build(Transform windows)
        {
            var palette = ScriptableObject.CreateInstance<TagColorPalette>();
            palette.Colors = new List<Color> { Color.red, Color.green, Color.blue };

            var go = Inactive("TagSelectorWindow", windows, typeof(TagSelectorWindow));
            var window = go.GetComponent<TagSelectorWindow>();
            Set(window, "_titleText", Label("Title", go.transform, ""));
            Set(window, "_searchBox", Input("Search", go.transform));
            Set(window, "_addButton", Button("Add", go.transform));
            Set(window, "_backButton", Button("Back", go.transform));
            Set(window, "_colorPalette", palette);

            var list = Node("Tags", go.transform, typeof(TagListView)).GetComponent<TagListView>();
            var item = Inactive("Tag", list.transform, typeof(TagItem)).GetComponent<TagItem>();
            item.ColorBackground = Node("Color", item.transform, typeof(Image)).GetComponent<Image>();
            item.SelectedIcon = Node("Selected", item.transform, typeof(Image)).GetComponent<Image>();
            Set(item, "_nameTagText", Label("Name", item.transform, ""));
            Set(item, "_selectButton", Button("Select", item.transform));
            Set(item, "_editButton", Button("Edit", item.transform));
            list.ItemContainer = list.transform;
            list.ItemPrefab = item;
            Set(window, "_tagList", list);

            var panel = Inactive("Edit", go.transform, typeof(TagEditPanel)).GetComponent<TagEditPanel>();
            Set(panel, "_nameInput", Input("Name", panel.transform));
            Set(panel, "_palette", palette);
            var colors = Node("Colors", panel.transform, typeof(ToggleGroup), typeof(TagColorList)).GetComponent<TagColorList>();
            var color = Inactive("Color", colors.transform, typeof(Toggle), typeof(TagColorItem)).GetComponent<TagColorItem>();
            color.SelectToggle = color.GetComponent<Toggle>();
            Set(color, "_colorImage", Node("Image", color.transform, typeof(Image)).GetComponent<Image>());
            colors.ItemContainer = colors.transform;
            colors.ItemPrefab = color;
            colors.Group = colors.GetComponent<ToggleGroup>();
            colors.Multiple = false;
            Set(panel, "_colorList", colors);
            Set(panel, "_saveButton", Button("Save", panel.transform));
            Set(panel, "_deleteButton", Button("Delete", panel.transform));
            Set(panel, "_customColorToggle", Node("Custom", panel.transform, typeof(Toggle)).GetComponent<Toggle>());
            Set(panel, "_customColorImage", Node("CustomColor", panel.transform, typeof(Image)).GetComponent<Image>());
            Set(panel, "_editColorButton", Button("EditColor", panel.transform));
            Set(window, "_editPanel", panel);

            go.SetActive(true);
            return window;
        }

        private static TMP_InputField Input(string name, Transform parent)
        {
            var input = Node(name, parent, typeof(TMP_InputField)).GetComponent<TMP_InputField>();
            input.textComponent = Label("Text", input.transform, "");
            return input;
        }

        private static Button Button(string name, Transform parent)
        {
            var button = Node(name, parent, typeof(Button)).GetComponent<Button>();
            Label("Label", button.transform, name);
            return button;
        }
    }
}
