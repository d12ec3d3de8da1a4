/*
 * Toggle list of colours keyed by int, whose items tint their Image with the colour they are
 * given.
 */
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
	public class TagColorItem : UnityToggleListItem<int, Color>
	{
		[SerializeField] private Image _colorImage;

		protected override void ItemSetup(Color data) => _colorImage.color = data;
	}

	public class TagColorList : UnityToggleListView<int, Color, TagColorItem>
	{
	}
}
