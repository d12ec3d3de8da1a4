/*
 * ScriptableObject asset listing tag colours; GetRandomColor returns any entry with equal chance,
 * as integer Random.Range excludes Count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.XRProj
{
    [CreateAssetMenu(fileName = nameof(TagColorPalette), menuName = "Tag/ColorPalette")]
    public class TagColorPalette : ScriptableObject
    {
        public List<Color> Colors;

        public Color GetRandomColor() => Colors[Random.Range(0, Colors.Count)];
    }

}
