using System;
using System.Collections.Generic;
using ELNERA.XRPlatform;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Holds the editor's keyboard commands and runs the one whose key sequence is pressed, when
    /// its view has focus (the view last clicked) or the pointer is over it, for commands that
    /// allow that. Commands with an empty context work everywhere.
    /// </summary>
    public class HotkeyManager : MonoBehaviour, IHotkeyManager
    {
        private readonly List<SystemCommand> _commands = new List<SystemCommand>();

        private string _focusView;

        [Inject]
        public void Constructor(IEventSystem eventSystem)
        {
            eventSystem.AddListener<EditorViewClicked>(clicked => _focusView = clicked.id);
        }

        public IReadOnlyList<SystemCommand> Commands => _commands;
        public event Action<SystemCommand> OnAddCommand;

        public void RegisterCommand(SystemCommand command)
        {
            _commands.Add(command);
            OnAddCommand?.Invoke(command);
        }

        public SystemCommand RegisterCommand(string id, string context, bool allowMouseOver, Action action, KeyCode key, HotkeyFlags flags = HotkeyFlags.None, bool visible = true)
        {
            var command = new SystemCommand(new InputSequence(flags, key), context, id, allowMouseOver, action)
            {
                IsVisible = visible
            };
            RegisterCommand(command);
            return command;
        }

        public void InvokeCommand(string id)
        {
            _commands.Find(c => c.Id == id)?.Invoke();
        }

        private void Update()
        {
            // A copy, since a command may register others while it runs.
            foreach (var command in _commands.ToArray())
            {
                if (command.Action != null && command.Input.IsPressed() && IsActive(command))
                {
                    command.Invoke();
                }
            }
        }

        private bool IsActive(SystemCommand command)
        {
            if (string.IsNullOrEmpty(command.Context))
            {
                return true;
            }

            return _focusView == command.Context ||
                   (command.AllowMouseOver && IsMouseOver(command.Context));
        }

        private static bool IsMouseOver(string viewId)
        {
            foreach (var view in FindObjectsOfType<EditorView>())
            {
                if (view.Id == viewId && view.IsMouseOver)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
