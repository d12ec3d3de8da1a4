/*
 * Shows a single modal dialog with a localized title, content and a row of buttons built at run
 * time, hidden again when any button is pressed. The static ShowDialog overloads work on the
 * singleton Instance. Each call first destroys the previous buttons, then clones ButtonTemplate
 * once per DialogButton, wires each clone to CloseDialog plus an optional caller action, rebuilds
 * the layout and shows the DisplayGroup. The explicit IDialogBox members forward to the statics,
 * so code given the interface drives the same singleton.
 */
using System;
using System.Linq;
using ELNERA.Localization;
using UnityEngine.Events;
using ELNERA.BaseUnity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Describes one dialog button: its label, and an optional action that runs on click in
    /// addition to closing the dialog.
    /// </summary>
    public struct DialogButton
    {
        public string Text;
        public UnityAction Method;

        public DialogButton(string text, UnityAction method = null)
        {
            Text = text;
            Method = method;
        }
    }

    [RequireComponent(typeof(DisplayGroup))]
    public class DialogBox : SingletonBehaviour<DialogBox>, IDialogBox
    {
        public ButtonFX ButtonTemplate;
        public TextMeshProUGUI TextTitle;
        public TextMeshProUGUI TextContent;
        public GameObject DialogObject;
        /// <summary>
        /// Buttons created by the last ShowDialog call; null when none exist, which ClearButtons
        /// checks for.
        /// </summary>
        private ButtonFX[] _buttons;
        private RectTransform _rect;

        private DisplayGroup _display;
        /// <summary>
        /// Transforms of every VerticalLayoutGroup under the dialog, collected once in Awake for
        /// RebuildLayout.
        /// </summary>
        private RectTransform[] _groups;
        public bool IsFullyVisible => _display.IsFullyVisible;

        string IDialogBox.Title => TextTitle.text;

        string IDialogBox.Content => TextContent.text;

        ButtonFX[] IDialogBox.Buttons => _buttons;

        /// <summary>
        /// Forwards subscriptions to the DisplayGroup, so it only works after Awake has set
        /// _display.
        /// </summary>
        public event Action OnShow
        {
            add => _display.OnShow += value;
            remove => _display.OnShow -= value;
        }
        public event Action OnHide
        {
            add => _display.OnHide += value;
            remove => _display.OnHide -= value;
        }

        private void Awake()
        {
            _rect = DialogObject.GetComponent<RectTransform>();
            _display = GetComponent<DisplayGroup>();

            _groups = Instance.GetComponentsInChildren<VerticalLayoutGroup>().Select(g => (RectTransform) g.transform).ToArray();
        }

        /// <summary>
        /// Shortcut for a message box with one "OK" button that only closes it.
        /// </summary>
        public static DialogBox ShowDialog(string title, string text)
        {
            DialogButton[] buttons = new DialogButton[]
            {
                new DialogButton { Text = "OK" }
            };

            return ShowDialog(title, text, buttons);
        }

        private void RebuildLayout()
        {
            // Walks the groups from last to first, so nested groups, found after their parents,
            // get their sizes before the groups that contain them are rebuilt.
            for (int i = _groups.Length - 1; i >= 0; i--)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(_groups[i]);
            }
        }

        public static DialogBox ShowDialog(string title, string text, params DialogButton[] buttons)
        {
            // Removes the buttons from any earlier call, so repeated dialogs don't add up buttons.
            ClearButtons();

            Instance.TextTitle.SetLocalizedText(title);
            Instance.TextContent.SetLocalizedText(text);

            Instance._buttons = new ButtonFX[buttons.Length];
            for (int i = 0; i < buttons.Length; i++)
            {
                //Instatiate new button
                ButtonFX newButton = Instantiate(Instance.ButtonTemplate);
                newButton.Text = buttons[i].Text;
                // CloseDialog is added before the caller's action, so every button hides the
                // dialog even when Method is null.
                newButton.GetButton().onClick.AddListener(CloseDialog);
                if (buttons[i].Method != null)
                    newButton.GetButton().onClick.AddListener(buttons[i].Method);

                newButton.PushChanges();

                //Place it at the right place
                Transform t = newButton.transform;
                // The clone goes under the template's parent, and its scale, position and rotation
                // are reset so it fits the layout group instead of keeping its world transform.
                t.parent = Instance.ButtonTemplate.transform.parent;
                t.localScale = Vector3.one;
                t.localPosition = Vector3.zero;
                t.localRotation = Quaternion.identity;

                //Display!
                newButton.gameObject.SetActive(true);
                Instance._buttons[i] = newButton;
            }

            // Puts the dialog back at its anchor, then rebuilds layout so the new text and buttons
            // are measured before it appears.
            Instance._rect.anchoredPosition = Vector2.zero;
            Instance.RebuildLayout();

            Instance._display.Show();
            // Moving it to the last sibling draws it on top of the other UI under the same parent.
            Instance._display.transform.SetAsLastSibling();
            return Instance;
        }

        public static void CloseDialog()
        {
            Instance._display.Hide(false);
        }

        /// <summary>
        /// Safe to call repeatedly: after destroying the clones it sets _buttons to null, so a
        /// second call returns at once.
        /// </summary>
        public static void ClearButtons()
        {
            if (Instance._buttons == null)
                return;

            for (int i = 0; i < Instance._buttons.Length; i++)
            {
                Destroy(Instance._buttons[i].gameObject);
            }

            Instance._buttons = null;
        }

        /// <summary>
        /// Cancel has no action, so it only closes the dialog; for the Yes and No buttons, a null
        /// handler also just closes it.
        /// </summary>
        public static DialogButton[] YesNoCancel(UnityAction onYes, UnityAction onNo)
        {
            return new DialogButton[]
            {
                new DialogButton("{Text.Yes}", onYes),
                new DialogButton("{Text.No}", onNo),
                new DialogButton("{Text.Cancel}")
            };
        }

        public static DialogButton[] YesCancel(UnityAction onYes)
        {
            return new DialogButton[]
            {
                new DialogButton("{Text.Yes}", onYes),
                new DialogButton("{Text.Cancel}")
            };
        }

        public static DialogButton[] YesNo(UnityAction onYes, UnityAction onNo)
        {
            return new DialogButton[]
            {
                new DialogButton("{Text.Yes}", onYes),
                new DialogButton("{Text.No}", onNo)
            };
        }

        void IDialogBox.CloseDialog()
        {
            CloseDialog();
        }

        void IDialogBox.ClearButtons()
        {
            ClearButtons();
        }

        void IDialogBox.ShowDialog(string title, string text)
        {
            ShowDialog(title, text);
        }

        void IDialogBox.ShowDialog(string title, string text, params DialogButton[] buttons)
        {
            ShowDialog(title, text, buttons);
        }
    }
}
