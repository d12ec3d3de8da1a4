/*
 * Tests check three things: that preference components keep their values in PlayerPrefs, that a
 * context menu built in code opens on right-click, sizes itself to its rows, and runs and clears
 * its items, and that the Lobby scene's private room panel matches a typed or pasted code against
 * its room cache. Each preference and menu is assembled on an inactive GameObject and activated
 * only after its parts are in place, so its awake-time setup finds the sibling components and
 * fields it needs. The panel tests pass UpdateRoomCache a dictionary keyed by room name and read
 * the panel's child fields by their names.
 */
using System.Collections.Generic;
using ELNERA.BaseUnity;
using ELNERA.Localization;
using ExitGames.Client.Photon;
using Photon.Realtime;
using ELNERA.XRPlatform;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace ELNERA.Tests
{
    /// <summary>User preferences, context menus and the private room panel (the Lobby scene's) of the lobby and presentation.</summary>
    public class LobbyTests : LicenseSceneTest
    {
        /// <summary>
        /// The GameObject starts inactive, so the preference component's awake and enable run only
        /// at activation, after the wrapped TComponent has been added; for example, a
        /// TogglePreference over a Toggle.
        /// </summary>
        private static T Preference<T, TComponent>(string name) where T : Component where TComponent : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.AddComponent<TComponent>();
            var pref = go.AddComponent<T>();
            go.SetActive(true);
            return pref;
        }

        [Fact]
        public void ToggleSavesItsPreferenceAndANewToggleOfTheSameNameReadsItBack()
        {
            // The GameObject name "Subtitles" is what lets the second toggle read the first one's
            // saved value; a toggle with nothing saved starts off.
            var first = Preference<TogglePreference, Toggle>("Subtitles");
            Assert.False(first.Component.isOn);
            first.Component.isOn = true;
            // Setting isOn alone is enough to store the value, because no save method of the
            // preference is called before the object is destroyed and PlayerPrefs is flushed.
            Object.DestroyImmediate(first.gameObject);
            PlayerPrefs.Save();

            var second = Preference<TogglePreference, Toggle>("Subtitles");
            Assert.True(second.Component.isOn);
            // Clearing deletes the stored key, so a later toggle with this name would again start
            // off.
            second.ClearPreference();
            Assert.False(second.PreferenceExist());
        }

        [Fact]
        public void TextPreferenceReadsItsDefaultOnceAndSavesOnlyWhenEditingEnds()
        {
            var go = new GameObject("User");
            go.SetActive(false);
            var input = go.AddComponent<TMP_InputField>();
            var pref = go.AddComponent<TextInputPreference>();
            // Default is assigned while the object is inactive, so on activation the preference
            // writes it both into the field and into PlayerPrefs.
            pref.Default = "guest";
            go.SetActive(true);

            Assert.Equal("guest", input.text);
            Assert.True(pref.PreferenceExist());
            // The key joins the GameObject name and the component type name, "User" + "." +
            // "TMP_InputField", and the value is stored JSON-quoted.
            Assert.Equal("\"guest\"", PlayerPrefs.GetString("User.TMP_InputField"));

            // Changing the text without notification leaves the stored value as "guest"; only the
            // end-edit event saves "ana".
            input.SetTextWithoutNotify("ana");
            Assert.Equal("guest", pref.Preference);
            input.onEndEdit.Invoke(input.text);
            Assert.Equal("ana", pref.Preference);
        }

        private static ContextMenuPanel CreateContextMenu()
        {
            // Hierarchy the panel expects: Canvas, then ContextMenu (Animator, ContextMenuList,
            // ContextMenuPanel), then Scroll, then Content with the vertical layout that stacks
            // the rows.
            var canvas = new GameObject("Canvas", typeof(RectTransform)).AddComponent<Canvas>();
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1920, 1080);
            var go = new GameObject("ContextMenu", typeof(RectTransform));
            go.SetActive(false);
            go.transform.SetParent(canvas.transform, false);
            go.AddComponent<Animator>();
            var scroll = new GameObject("Scroll", typeof(RectTransform)).AddComponent<ScrollRect>();
            scroll.transform.SetParent(go.transform, false);
            scroll.content = new GameObject("Content", typeof(RectTransform)).GetComponent<RectTransform>();
            scroll.content.SetParent(scroll.transform, false);
            scroll.content.gameObject.AddComponent<VerticalLayoutGroup>();

            // The item prefab stays inactive and carries a Button, a ContextMenuButtton, a Text
            // child and an Icon image; it becomes the list's ItemPrefab.
            var prefab = new GameObject("Item", typeof(RectTransform));
            prefab.SetActive(false);
            prefab.AddComponent<Button>();
            var button = prefab.AddComponent<ContextMenuButtton>();
            new GameObject("Text", typeof(RectTransform)).AddComponent<TextMeshProUGUI>().transform.SetParent(prefab.transform, false);
            button.IconImage = new GameObject("Icon", typeof(RectTransform)).AddComponent<Image>();
            button.IconImage.transform.SetParent(prefab.transform, false);

            var list = go.AddComponent<ContextMenuList>();
            list.ItemPrefab = button;
            list.ItemContainer = scroll.content;
            var panel = go.AddComponent<ContextMenuPanel>();
            panel.ItemList = list;
            // Activating last lets the list and panel wake with ItemList, ItemPrefab and
            // ItemContainer already assigned.
            go.SetActive(true);
            return panel;
        }

        [Fact]
        public void RightClickOpensTheMenuWithTheValidItemsAndAClickRunsItsActionAndCloses()
        {
            var panel = CreateContextMenu();
            var calls = new List<string>();
            var trigger = new GameObject("Scene item").AddComponent<ContextMenuTrigger>();
            trigger.RegisterInfo("Rename", () => calls.Add("Rename"));
            trigger.RegisterInfo("Delete", () => calls.Add("Delete"));

            // A left-button release must not open the menu; only a right release opens it, at the
            // press position.
            trigger.OnPointerUp(new PointerEventData(null) { button = PointerEventData.InputButton.Left });
            Assert.False(panel.IsVisible);

            trigger.OnPointerUp(new PointerEventData(null) { button = PointerEventData.InputButton.Right, pressPosition = new Vector2(100, 100) });
            Assert.True(panel.IsVisible);
            Assert.Equal(2, panel.ItemList.Count);
            // Two rows of 33 with the layout's spacing around and between them.
            var spacing = panel.ItemList.ItemContainer.GetComponent<VerticalLayoutGroup>().spacing;
            // For example, with a spacing of 5 the expected height is 3 * 5 + 66 = 81.
            Assert.Equal(3 * spacing + 2 * 33f, panel.GetComponent<RectTransform>().sizeDelta.y);

            // Clicking the Delete row runs only its action, so Rename never runs; it then hides
            // the menu and empties the list.
            panel.ItemList.GetItem("Delete").GetComponent<Button>().onClick.Invoke();
            Assert.Equal(new[] { "Delete" }, calls);
            Assert.False(panel.IsVisible);
            Assert.Equal(0, panel.ItemList.Count);
        }

        [Fact]
        public void AnItemWhoseValidatorRefusesIsListedDisabledAndAddingWhileOpenClosesTheMenuFirst()
        {
            var panel = CreateContextMenu();
            // The third argument is a validator; when it returns false the row is still listed but
            // not interactable.
            panel.AddNewItem(new ContextMenuItem("Upload", () => { }, () => false));
            panel.AddNewItem("Open", () => { });
            panel.Show(Vector3.zero);
            Assert.False(panel.ItemList.GetItem("Upload").GetComponent<Button>().interactable);
            Assert.True(panel.ItemList.GetItem("Open").GetComponent<Button>().interactable);
            // An item added without an icon hides its IconImage.
            Assert.False(panel.ItemList.GetItem("Open").IconImage.gameObject.activeSelf);

            // Adding while the menu is visible hides it, and the list then holds only the new
            // item, so the two earlier ones are gone.
            panel.AddNewItem("Copy", () => { });
            Assert.False(panel.IsVisible);
            Assert.Equal(new[] { "Copy" }, panel.ItemList.Items.Keys);
        }

        [Fact]
        public void APastedRoomCodeFindsItsOpenRoomAndOnlyAFoundRoomCanBeJoined()
        {
            OpenScene(XRAppScene.Lobby);
            // Passing true also finds the panel while it is inactive.
            var panel = Object.FindObjectOfType<PrivateRoomPanel>(true);
            // Transform.Find looks up a child by name; when the child is missing, GetComponent is
            // called on null and throws.
            T Field<T>(string name) where T : Component => panel.transform.Find(name).GetComponent<T>();
            var nameText = Field<TextMeshProUGUI>("Name");
            var paste = Field<Button>("PasteCodeButton");
            var isPrivate = Field<Toggle>("IsPrivate");
            var players = Field<TextMeshProUGUI>("PlayerCount");
            var code = Field<TMP_InputField>("Code");
            var join = Field<Button>("JoinButton");
            // The ROOM_DESCRIPTION and IS_PRIVATE properties fill the name text and the private
            // toggle; MaxPlayers 10 with nobody inside reads "0/10".
            var room = new RoomInfo("ABC123", new Hashtable { { "ROOM_DESCRIPTION", "Pump review" }, { "IS_PRIVATE", true } }) { MaxPlayers = 10 };
            // A closed room sits in the cache but counts as not found.
            var closed = new RoomInfo("OLD", new Hashtable()) { IsOpen = false };
            panel.UpdateRoomCache(new Dictionary<string, RoomInfo> { { room.Name, room }, { closed.Name, closed } });
            RoomInfo joined = null;
            panel.OnClickJoin += r => joined = r;

            // Paste copies the clipboard into the code field, which selects the matching open
            // room.
            ClipboardUtils.Copy("ABC123");
            paste.onClick.Invoke();
            Assert.Equal("Pump review", nameText.text);
            Assert.True(isPrivate.isOn);
            Assert.Equal("0/10", players.text);
            Assert.True(join.interactable);
            join.onClick.Invoke();
            Assert.Same(room, joined);

            // Assigning text raises the change event and reruns the lookup: the closed room shows
            // the localized RoomNotFound, "-" and a disabled join.
            code.text = "OLD";
            Assert.Equal("{Text.RoomNotFound}".GetLocalizedText(), nameText.text);
            Assert.Equal("-", players.text);
            Assert.False(join.interactable);
        }

        [Fact]
        public void ARoomListWithoutTheTypedRoomDisablesJoin()
        {
            OpenScene(XRAppScene.Lobby);
            var panel = Object.FindObjectOfType<PrivateRoomPanel>(true);
            var join = panel.transform.Find("JoinButton").GetComponent<Button>();
            var room = new RoomInfo("ABC123", new Hashtable()) { MaxPlayers = 10 };
            var rooms = new Dictionary<string, RoomInfo> { { room.Name, room } };
            panel.UpdateRoomCache(rooms);
            panel.transform.Find("Code").GetComponent<TMP_InputField>().text = "ABC123";
            Assert.True(join.interactable);

            // The same dictionary is cleared and passed again, so the panel re-checks the typed
            // code on every cache update and drops the now missing room.
            rooms.Clear();
            panel.UpdateRoomCache(rooms);

            Assert.False(join.interactable);
            Assert.Equal("-", panel.transform.Find("PlayerCount").GetComponent<TextMeshProUGUI>().text);
        }
    }
}
