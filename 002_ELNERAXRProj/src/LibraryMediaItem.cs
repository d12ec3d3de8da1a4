/*
 * Represents one media file as a library list entry. Its name is the file-name part of the data's
 * path, and rename and delete pass the item's Id to the injected library manager. The preview is
 * the asset's first thumbnail. While the pointer hovers, Update cycles through the thumbnails at a
 * fixed interval, and leaving restores the first one.
 */
using System.IO;
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Zenject;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Media item which handles interaction with a LibraryMediaData instance, like renaming or selection.
    /// </summary>
    public class LibraryMediaItem : LibraryListItem<LibraryMediaData>, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Filled in by Zenject injection, so it must be bound before OnRename or Internal_Delete
        /// runs.
        /// </summary>
        [Inject] private MediaLibraryManager _mediaLibraryManager;

        /// <summary>
        /// Seconds each thumbnail stays visible while hovering.
        /// </summary>
        [SerializeField] private float _updateThumbnailTime = 1f;

        private MediaAsset Asset => Data.Asset;

        private Texture2D[] Thumbnails => Asset != null ? Asset.Thumbnails : null;

        /// <inheritdoc />
        public override bool CanRename()
        {
            return true;
        }

        /// <inheritdoc />
        public override bool CanDelete()
        {
            return true;
        }

        protected override bool UseContextMenu => true;

        /// <inheritdoc />
        public override string GetName()
        {
            // Only the last path segment is shown, for example "clips/intro.mp4" gives
            // "intro.mp4".
            return Path.GetFileName(Data.Path);
        }
        
        protected override Texture2D GetPreview()
        {
            return Thumbnails.IsNullOrEmpty() ? null : Thumbnails[0];
        }

        /// <summary>
        /// Gets the icon texture of the media.
        /// </summary>
        /// <returns>Returns the Icon of the media's type.</returns>
        public Sprite GetMediaTypeIcon()
        {
            var preview = GetPreview();

            return preview == null ? null : preview.ToSprite();
        }



        /// <inheritdoc />
        protected override void Internal_Delete()
        {
            _mediaLibraryManager.RemoveFile(Id);
        }

        /// <inheritdoc />
        protected override void OnRename(string newName)
        {
            _mediaLibraryManager.Rename(Id, newName);
            Refresh();
        }

        #region Events

        /// <inheritdoc />
        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            StartUpdatingThumbnail();
        }

        /// <inheritdoc />
        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            StopUpdatingThumbnail();
        }

        private bool  _updateThumbnail;
        private float _nextUpdateTime;
        /// <summary>
        /// Index of the thumbnail last shown while hovering; exit does not reset it, so the next
        /// hover continues from there.
        /// </summary>
        private int   _frame;

        private void Update()
        {
            if (!_updateThumbnail)
            {
                return;
            }

            if (Time.time < _nextUpdateTime)
            {
                return;
            }

            DoUpdateThumbnail();
        }

        private void DoUpdateThumbnail()
        {
            // With no thumbnails, _nextUpdateTime is not advanced, so Update reaches this check on
            // every frame while hovering and returns.
            if (Thumbnails.IsNullOrEmpty())
            {
                return;
            }

            _nextUpdateTime = Time.time + _updateThumbnailTime;
            // The index wraps around the array; with three thumbnails and _frame at 2, the next
            // frame is 0.
            _frame          = (_frame + 1) % Thumbnails.Length;
            SetPreview(Thumbnails[_frame]);
        }

        private void StartUpdatingThumbnail()
        {
            _updateThumbnail = true;
            // Advances at once so the first change shows on entry rather than after one interval.
            DoUpdateThumbnail();
        }

        private void StopUpdatingThumbnail()
        {
            // Shows the first thumbnail again, matching GetPreview.
            _updateThumbnail = false;

            if (!Thumbnails.IsNullOrEmpty())
            {
                SetPreview(Thumbnails[0]);
            }
        }

        #endregion
    }
}
