using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// The tab of an editor view in the window layout. Selecting a tab shows its view and deselects
    /// the other tabs that share its parent.
    /// </summary>
    public class EditorTab : MonoBehaviour
    {
        public bool IsSelected { get; private set; }

        /// <summary>
        /// The view this tab brings up when it is selected.
        /// </summary>
        public EditorView View { get; set; }

        public void Select()
        {
            if (transform.parent != null)
            {
                foreach (var tab in transform.parent.GetComponentsInChildren<EditorTab>(true))
                {
                    tab.IsSelected = false;
                }
            }

            IsSelected = true;
            // Showing is the view's refresh (the HTML5 runner reads the folder it was given), so
            // a view that is already up is shown again.
            if (View != null)
            {
                View.Show();
            }
        }
    }
}
