/*
 * Keeps named lists of colors and persists them in PlayerPrefs as one JSON document. Each
 * ColorPalette raises OnCollectionChange after every Add, Remove or Replace. ColorPaletteService
 * subscribes to every palette it creates or loads, and on each such change rewrites the whole
 * saved set, including the default palette name. Create, Remove and SetDefault do not write to
 * PlayerPrefs themselves, so their effect is stored with the next color change. Initialize must
 * run first for saved palettes to be restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Sirenix.Utilities;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    [Serializable]
    public class ColorPalette
    {
        /// <summary>
        /// Not part of the serialized data, so subscribers have to be reattached after a palette is
        /// read back from JSON.
        /// </summary>
        public event Action<ChangeArg> OnCollectionChange;
        
        [SerializeField] private string _name;
        public string Name => _name;
        public IReadOnlyList<Color> Colors => _colors;

        [SerializeField] private List<Color> _colors = new List<Color>();
        
        public ColorPalette() { }
        
        public ColorPalette(string name)
        {
            _name = name;
        }

        public void Add(Color color)
        {
            _colors.Add(color);
            
            // The new color is always last, so adding to a palette that holds 3 colors reports
            // index 3.
            int index = _colors.Count - 1;
            
            NotifyOperation(index, Operation.Add, color);
        }
        
        public void Remove(int index)
        {
            // Reading the old value first keeps the removed color for the event; an out-of-range
            // index throws here, before the list changes or any event is raised.
            var colorRemoved = _colors[index];
            
            _colors.RemoveAt(index);
            
            NotifyOperation(index, Operation.Remove, colorRemoved);
        }
        
        public void Replace(int index, Color newColor)
        {
            var oldColor = _colors[index];

            _colors[index] = newColor;

            NotifyOperation(index, Operation.Replace, newColor, oldColor);
        }

        /// <summary>
        /// OldColor only carries a value for Replace; Add and Remove leave it at default(Color).
        /// </summary>
        private void NotifyOperation(int index, Operation operation, Color color, Color oldColor = default)
        {
            var arg = new ChangeArg
            {
                Index = index,
                Operation = operation,
                Color = color,
                OldColor = oldColor
            };
            
            OnCollectionChange?.Invoke(arg);
        }
    }
    
    public class ColorPaletteService : IColorPaletteService, IInitializable
    {
        private const string PREFS_KEY = "editor.color_palette";
        /// <summary>
        /// Keyed by palette name; Internal_Load replaces this whole dictionary with the saved one.
        /// </summary>
        private Dictionary<string, ColorPalette> _colorPalettes = new Dictionary<string, ColorPalette>();
        
        /// <summary>
        /// Name of the chosen default palette; when null or empty, GetDefault falls back to the
        /// first palette.
        /// </summary>
        private string _defaultColorPalette;
        
        public void Initialize()
        {
            Internal_Load();
        }

        public ColorPalette Create(string name)
        {
            var palette = new ColorPalette(name);
            palette.OnCollectionChange += OnPaletteOnOnCollectionChange;
            // Dictionary.Add throws on a name that already exists, after the save handler has
            // already been attached to the new palette.
            _colorPalettes.Add(name, palette);
            return palette;
        }

        [CanBeNull]
        public ColorPalette Get(string name)
        {
            if (!_colorPalettes.TryGetValue(name, out var palette))
            {
                Debug.LogError("Color Palette could not be found: \"" + name + "\"");
                return null;
            }
            
            return palette;
        }

        public void Remove(string name)
        {
            if (!_colorPalettes.TryGetValue(name, out var palette))
            {
                Debug.LogError("Color Palette could not be found: \"" + name + "\"");
                return;
            }
            
            _colorPalettes.Remove(name);
            // Detaching keeps a removed palette from triggering saves if a caller still holds and
            // edits it.
            palette.OnCollectionChange -= OnPaletteOnOnCollectionChange;
        }

        public string[] GetNames()
        {
            return _colorPalettes.Keys.ToArray();
        }

        public ColorPalette GetDefault()
        {
            // With no palettes at all, a palette named "Default" is created and returned, but it
            // is not recorded as the default.
            if (_colorPalettes.Count == 0)
            {
                return Create("Default");
            }
            
            if (!string.IsNullOrEmpty(_defaultColorPalette))
            {
                // The stored name must still be present in the dictionary, otherwise the indexer
                // throws KeyNotFoundException.
                return _colorPalettes[_defaultColorPalette];
            }

            return _colorPalettes.Values.First();
        }

        public void SetDefault(string name)
        {
            if (_colorPalettes.ContainsKey(name))
            {
                _defaultColorPalette = name;
                return;
            }
            
            Debug.LogError("Unable to set default color palette was there is none with the name \"" + name + "\"");
        }

        private void OnPaletteOnOnCollectionChange(ChangeArg a)
        {
            Internal_Save();
        }

        [Serializable]
        private struct SaveContainer
        {
            public string DefaultColorPalette;
            public ColorPalette[] ColorPalettes;
        }

        private void Internal_Save()
        {
            var data = new SaveContainer
            {
                DefaultColorPalette = _defaultColorPalette,
                ColorPalettes = _colorPalettes.Values.ToArray()
            };

            // The JSON is pretty-printed only when running in the editor.
            var json = JsonUtility.ToJson(data, Application.isEditor);
            
            PlayerPrefs.SetString(PREFS_KEY, json);
        }

        private void Internal_Load()
        {
            string json = PlayerPrefs.GetString(PREFS_KEY, string.Empty);
            if (!string.IsNullOrEmpty(json))
            {
                var data = JsonUtility.FromJson<SaveContainer>(json);
                _defaultColorPalette = data.DefaultColorPalette;
                // ToDictionary throws if two saved palettes share a name.
                _colorPalettes = data.ColorPalettes.ToDictionary((palette) => palette.Name);

                _colorPalettes.Values.ForEach((palette) =>
                {
                    palette.OnCollectionChange += OnPaletteOnOnCollectionChange;
                });
            }
        }
    }
}
