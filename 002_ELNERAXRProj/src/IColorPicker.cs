using System;
using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// The editor's colour picker window: shown with a starting colour, it reports each change
    /// and the colour chosen when it closes.
    /// </summary>
    public interface IColorPicker
    {
        bool IsVisible { get; }
        void Show(Color color, Action<Color> onChange, Action<Color> onFinish);
    }
}
