/*
 * One row of the target list, showing a component's name and switching between default and
 * selected colors. ItemSetup captures the current background and text colors as defaults, and
 * SetSelected swaps to the selected colors or back. A click reports the row's component through
 * OnSelected and asks the list to close on a double click.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

using ELNERA.BaseUnity;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    
    public class TargetItem : ListViewItem<int, Component>, IPointerClickHandler
    {
        public TextMeshProUGUI NameText;
        public Image BackgroundImage;

        private Color _defaultBackground;
        private Color _defaultFontColor;
        
        public Color SelectedColor;
        public Color SelectedTextColor;

        public Action<Component, bool> OnSelected { get; set; }
        public bool IsSelected { get; private set; }

        protected override void ItemSetup(Component data)
        {
            NameText.text = data.name;
            _defaultBackground = BackgroundImage.color;
            _defaultFontColor = NameText.color;
        }

        public override void Dispose()
        {
            SetSelected(false);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            var shouldClose = eventData.clickCount >= 2;
            // OnSelected is assigned by TargetList when the row is added and is invoked without a
            // null check.
            OnSelected.Invoke(Data, shouldClose);
        }

        public void SetSelected(bool isSelected)
        {
            NameText.color = isSelected ? SelectedTextColor : _defaultFontColor;
            BackgroundImage.color = isSelected ? SelectedColor : _defaultBackground;
            IsSelected = isSelected;
        }
    }

}
