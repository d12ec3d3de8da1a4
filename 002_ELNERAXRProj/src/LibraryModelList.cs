/*
 * Lists model library data keyed by Id, with tags stored under the "Models" collection. Models can
 * be sorted by name, by the file's last write time, or by original extension.
 */
using System.IO;
using Zenject;

namespace ELNERA.XRProj
{
    /// <summary>
    /// List view that displays the imported 3D model of an EditorProject instance.
    /// </summary>
    public class LibraryModelList : LibraryListView<LibraryModelData, LibraryModelItem, ModelSortKey>
    {
        /// <inheritdoc />
        public override string TagCollectionName => "Models";

        protected override void SortKeyChanged(ModelSortKey key)
        {
            if (key == ModelSortKey.Name)
            {
                SetSorter(data => data.Name);
            }
            else if (key == ModelSortKey.Date)
            {
                SetSorter(data => File.GetLastWriteTime(data.Path));
            }
            else
            {
                // Any key other than Name and Date sorts by the original extension.
                SetSorter(data => data.OriginalExtension);
            }
        }

        protected override string GetId(LibraryModelData data)
        {
            return data.Id;
        }
    }
}
