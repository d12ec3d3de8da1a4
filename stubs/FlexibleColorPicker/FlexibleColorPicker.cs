// Stand-in for the FlexibleColorPicker asset: a colour picker window that holds a colour and raises
// onColorChange when it changes (the user's pick sets color); nothing is drawn.
using UnityEngine;
using UnityEngine.Events;

public partial class FlexibleColorPicker : MonoBehaviour
{
    [SerializeField] private Color _color = Color.white;

    public UnityEvent<Color> onColorChange = new UnityEvent<Color>();

    public Color color
    {
        get => _color;
        set
        {
            if (_color == value) return;
            _color = value;
            onColorChange.Invoke(value);
        }
    }

    /// <summary>Sets the colour shown without raising onColorChange.</summary>
    public void SetColorWithoutNotify(Color value) => _color = value;
}
