using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Media made of pages, such as a document; Size is the size of its first page.
    /// </summary>
    public interface IPageableMedia : IMedia
    {
        int PageCount { get; }
        Vector2 Size { get; }
    }
}
