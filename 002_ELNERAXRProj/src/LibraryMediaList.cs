/*
 * Lists media library data keyed by each data's Id, with tags stored under the "Media" collection.
 * Name sorting uses the file name from the path, and any other key sorts by the file's last write
 * time on disk.
 */
using System.IO;

namespace ELNERA.XRProj
{
    public class LibraryMediaList : LibraryListView<LibraryMediaData, LibraryMediaItem, MediaSortKey>
    {
        /// <inheritdoc />
        public override string TagCollectionName => "Media";

        protected override void SortKeyChanged(MediaSortKey key)
        {
            if (key == MediaSortKey.Name)
            {
                SetSorter(data => Path.GetFileName(data.Path));
            }
            else
            {
                SetSorter(data => File.GetLastWriteTime(data.Path));
            }
        }

        protected override string GetId(LibraryMediaData data)
        {
            return data.Id;
        }
    }
}
