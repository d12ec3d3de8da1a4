using System;
using ELNERA.XRProj;
using UnityEngine;

/// <summary>
/// The editor's colour picker: the FlexibleColorPicker window shown over the editor. Each change
/// of its colour goes to the caller's onChange; closing the window (deactivating it) gives the
/// last colour to onFinish.
/// </summary>
public partial class FlexibleColorPicker : IColorPicker
{
    private Action<Color> _onChange;
    private Action<Color> _onFinish;

    public bool IsVisible => gameObject.activeSelf;

    private void Awake() => onColorChange.AddListener(c => _onChange?.Invoke(c));

    public void Show(Color color, Action<Color> onChange, Action<Color> onFinish)
    {
        // A picker still open for another caller is finished first.
        if (IsVisible) gameObject.SetActive(false);
        SetColorWithoutNotify(color);
        _onChange = onChange;
        _onFinish = onFinish;
        gameObject.SetActive(true);
    }

    private void OnDisable()
    {
        var onFinish = _onFinish;
        _onChange = null;
        _onFinish = null;
        onFinish?.Invoke(color);
    }
}
