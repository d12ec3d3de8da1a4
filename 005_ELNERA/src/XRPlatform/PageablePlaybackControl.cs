/*
 * Drives a paged playback from previous and next buttons and shows its position as a one-based
 * "page / count" label; Awake wires the buttons, OnInit draws the current state and subscribes to
 * OnChangePage, and Dispose unsubscribes, so the label and buttons follow each page change the
 * playback reports.
 */
using ELNERA.BaseUnity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRPlatform
{
    public class PageablePlaybackControl : MediaPlaybackControl<IPageablePlayback>
    {
        [SerializeField]
        private Button _previous;
        [SerializeField]
        private Button _next;
        [SerializeField]
        private TextMeshProUGUI _pagesText;

        private void Awake()
        {
            _next.onClick.AddListener(NextPage);
            _previous.onClick.AddListener(PreviousPage);
        }

        protected override void OnInit(IPageablePlayback playback)
        {
            _pagesText.text = string.Format("1 / {0}", playback.PageCount);
            PageChanged(playback.Page);
            Playback.OnChangePage += PageChanged;
        }

        public override void Dispose()
        {
            // The null check lets a control that was never initialized be disposed without
            // throwing.
            if (Playback != null)
                Playback.OnChangePage -= PageChanged;
            base.Dispose();
        }

        private void PageChanged(int page)
        {
            UpdatePageInput();
            // Buttons are updated on a page change and on init, so a document opened again after
            // being left on its last page can turn forward.
            _previous.interactable = page > 0;
            // Pages are zero-based: with 5 pages, page 4 disables next and page 0 disables
            // previous; with 0 pages both stay disabled.
            _next.interactable = page < Playback.PageCount - 1;
        }

        private void UpdatePageInput()
        {
            // Zero-based page 2 of 5 shows as "3 / 5".
            _pagesText.text = string.Format("{0} / {1}", Playback.Page + 1, Playback.PageCount);
        }

        private void SetPage(string pageTex)
        {
            if (int.TryParse(pageTex, out int page))
                Playback.Page = page - 1;
        }

        /// <summary>
        /// No clamping here; the button states set in PageChanged are what keep the page in range.
        /// </summary>
        private void PreviousPage() => Playback.Page--;

        private void NextPage() => Playback.Page++;
    }
}
