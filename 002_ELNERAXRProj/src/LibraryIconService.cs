/*
 * Resolves sprites for library items by testing a transform's components in a fixed order:
 * LibraryObject against a type-to-sprite map, then the preview of a scene file's XRFileProject,
 * then a media item's type icon, a model's preview, and finally an object item's image sprite. It
 * also looks up sprites by name from a second serialized list. Both maps are built in Awake and
 * must exist before either lookup is called.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using JetBrains.Annotations;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class LibraryIconService : MonoBehaviour, ILibraryIconService
    {
        [SerializeField]
        private IconData[] IconDatas;

        [SerializeField]
        private NamedIconData[] _namedIconDatas;

        private Dictionary<Type, Sprite> _iconMap;

        private Dictionary<string, Sprite> _namedIconMap;


        /// <summary>
        /// Holds the type name as a string and resolves it on every TargetType call, so it returns
        /// null while the name does not resolve.
        /// </summary>
        [Serializable]
        private struct IconData
        {
            [TypeSelector(typeof(LibraryObject), false)]
            [SerializeField]
            private string _typeName;
            public Sprite Icon;

            [CanBeNull]
            public Type TargetType()
            {
                return Type.GetType(_typeName);
            }
        }

        [Serializable]
        private struct NamedIconData
        {
            public string Name;

            public Sprite Icon;
        }

        private void Awake()
        {
            // Entries whose type name does not resolve are skipped. Duplicate target types make
            // ToDictionary throw; Validate_UniqueEntries checks for them.
            _iconMap = IconDatas.Where(data => data.TargetType() != null)
                .ToDictionary(data => data.TargetType(), data => data.Icon);

            // A repeated or null Name makes ToDictionary throw, which aborts the rest of Awake.
            _namedIconMap = _namedIconDatas.ToDictionary(data => data.Name, data => data.Icon);
        }

        [CanBeNull]
        public Sprite ResolveIcon(Transform targetTransform)
        {
            // A LibraryObject with no matching mapped type does not return null here; it falls
            // through to the component checks below.
            if (targetTransform.TryGetComponent<LibraryObject>(out var instance))
            {
                if (this.TryResolve(instance, out var icon))
                {
                    return icon;
                }
            }

            if (targetTransform.TryGetComponent<SceneFileItem>(out var sceneFileItem))
            {
                // The cast requires Data to be an XRFileProject, and any other data type throws
                // InvalidCastException.
                var projectPreview = ((XRFileProject)sceneFileItem.Data).PreviewImage.ToSprite();
                return projectPreview;
            }

            if (targetTransform.TryGetComponent<LibraryMediaItem>(out var mediaItem))
            {
                return mediaItem.GetMediaTypeIcon();
            }

            if (targetTransform.TryGetComponent<LibraryModelItem>(out var modelItem))
            {
                var preview = modelItem.Data.Preview.ToSprite();
                return preview;
            }

            if (targetTransform.TryGetComponent<LibraryObjectItem>(out var itemData))
            {
                return itemData.IconImage.sprite;
            }
            
            return null;
        }

        private bool TryResolve(LibraryObject instance, out Sprite icon)
        {
            // Returns the first key, in enumeration order, whose type the instance belongs to.
            foreach (var mapType in _iconMap.Keys)
            {
                if (!mapType.IsInstanceOfType(instance))
                {
                    continue;
                }

                icon = this._iconMap[mapType];
                return true;
            }

            icon = null;
            return false;
        }

        [CanBeNull]
        public Sprite GetNamedIcon(string iconName)
        {
            // An unknown name yields null, while a null name throws ArgumentNullException from
            // TryGetValue.
            return _namedIconMap.TryGetValue(iconName, out var sprite)
                ? sprite
                : null;
        }

        /// <summary>
        /// All unresolvable entries group under a null key, so two of them fail this check even
        /// though Awake would skip them. An empty array passes.
        /// </summary>
        private static bool Validate_UniqueEntries(IconData[] datas) =>
            datas.GroupBy(data => data.TargetType())
                .All(grouping => grouping.Count() == 1);
    }
}
