// Stand-in for UnityEngine.InputSystem's actions: maps of named actions, found by name, enabled
// and disabled. No XR controller is bound here: an enabled action reads the value that the host or
// a test gives it through StandInInput.SetAction, else its type's default; a disabled one reads the
// default.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public partial class InputAction
    {
        public InputAction(string name = null) { this.name = name; }
        public string name { get; }
        public bool enabled { get; internal set; }
        public InputActionMap actionMap { get; internal set; }
        public TValue ReadValue<TValue>() where TValue : struct => enabled ? StandInInput.ReadAction<TValue>(actionMap?.name + "/" + name) : default;
    }

    public partial class InputActionMap
    {
        private readonly List<InputAction> _actions = new List<InputAction>();

        public InputActionMap(string name = null) { this.name = name; }
        public string name { get; }
        public bool enabled { get; private set; }
        public IReadOnlyList<InputAction> actions => _actions;

        /// <summary>
        /// Unlike Unity, which throws when the name is empty or already used or when the map is
        /// enabled, this stub adds the action anyway, enabled like its map.
        /// </summary>
        public InputAction AddAction(string name)
        {
            var action = new InputAction(name) { enabled = enabled, actionMap = this };
            _actions.Add(action);
            return action;
        }

        /// <summary>
        /// Matches only names, ignoring case; Unity also finds an action by its id, which this stub
        /// never matches.
        /// </summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            var action = _actions.Find(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
            if (action == null && throwIfNotFound)
                throw new ArgumentException($"No action '{actionNameOrId}' in map '{name}'", nameof(actionNameOrId));
            return action;
        }

        public void Enable() => SetEnabled(true);
        public void Disable() => SetEnabled(false);

        private void SetEnabled(bool value)
        {
            enabled = value;
            foreach (var action in _actions) action.enabled = value;
        }
    }

    public partial class InputActionAsset : ScriptableObject
    {
        private readonly List<InputActionMap> _maps = new List<InputActionMap>();

        public IReadOnlyList<InputActionMap> actionMaps => _maps;

        public InputActionMap AddActionMap(string name)
        {
            var map = new InputActionMap(name);
            _maps.Add(map);
            return map;
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            var map = _maps.Find(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase));
            if (map == null && throwIfNotFound)
                throw new ArgumentException($"Cannot find action map '{nameOrId}' in '{name}'", nameof(nameOrId));
            return map;
        }
    }
}
