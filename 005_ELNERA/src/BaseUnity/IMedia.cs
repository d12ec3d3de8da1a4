using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Media a player can show: it has a name and thumbnails for lists.
    /// </summary>
    public interface IMedia
    {
        string Name { get; }
        Texture2D[] Thumbnails { get; }
    }
}
