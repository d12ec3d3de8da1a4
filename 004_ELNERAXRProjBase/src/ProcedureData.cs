/*
 * Stores named text and image values for a timeline step in two serialized lists of key/value
 * entries. Reads and writes both go through one lookup that scans a list for the key and appends a
 * fresh entry when none matches, so any access, a read included, adds the key. Text reads turn a
 * missing value into an empty string, while an image read returns null for a key never set.
 * Subclasses supply the step's duration.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public abstract class ProcedureData : TimelineNode
    {
        [SerializeField]
        [HideInInspector]
        List<ProcedureTextField> _textFields = new List<ProcedureTextField>();
        [SerializeField]
        [HideInInspector]
        List<ProcedureImageField> _imageFields = new List<ProcedureImageField>();
        
        public abstract float Duration { get; }
        public List<ProcedureTextField> TextFields
        {
            get => _textFields;
            set => _textFields = value;
        }
        public List<ProcedureImageField> ImageFields
        {
            get => _imageFields;
            set => _imageFields = value;
        }

        public void SetTextField(string id, string value)
        {
            SetField(TextFields, id, value);
        }

        public string GetTextField(string id)
        {
            // A new or unset entry holds null, which ?? turns into an empty string.
            return GetField<ProcedureTextField, string>(TextFields, id) ?? "";
        }
        
        public ImageMediaObject GetImageField(string id)
        {
            return GetField<ProcedureImageField, ImageMediaObject>(_imageFields, id);
        }

        public void SetImageField(string id, ImageMediaObject image)
        {
            SetField(_imageFields, id, image);
        }
        
        /// <summary>
        /// This is a linear scan using ordinal string equality, so with duplicate keys only the
        /// first entry is ever used. A null list makes the foreach throw.
        /// </summary>
        TField FindField<TField, TData>(List<TField> fields, string key)
            where TField : ProcedureField<TData>, new()
            where TData : class
        {
            foreach (var f in fields)
                if (f.Key == key)
                    return f;

            // The new() constraint lets the concrete field type be built here, and its Value
            // starts out null.
            var newEntry = new TField { Key = key };
            fields.Add(newEntry);

            return newEntry;
        }

        void SetField<TField, TData>(List<TField> fields, string key, TData value)
            where TField : ProcedureField<TData>, new()
            where TData : class
        {
            var entry = FindField<TField, TData>(fields, key);
            entry.Value = value;
        }

        TData GetField<TField, TData>(List<TField> fields, string key)
            where TField : ProcedureField<TData>, new()
            where TData : class
        {
            var entry = FindField<TField, TData>(fields, key);
            // FindField always returns an entry, so this yields that entry's Value.
            return entry == null ? default : entry.Value;
        }
    }

    [Serializable]
    public class ProcedureField<TData>
    {
        [SerializeField]
        string _key;
        [SerializeField]
        TData _value;
        
        public string Key
        {
            get => _key;
            set => _key = value;
        }
        public TData Value
        {
            get => _value;
            set => _value = value;
        }
    }

    /// <summary>
    /// Non-generic subclasses give the two lists concrete element types that satisfy the new()
    /// constraint.
    /// </summary>
    [Serializable]
    public class ProcedureTextField : ProcedureField<string>
    {
    }
    
    [Serializable]
    public class ProcedureImageField : ProcedureField<ImageMediaObject>
    {
    }
}
