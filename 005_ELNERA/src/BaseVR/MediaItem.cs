/*
 * Shows one media entry as a thumbnail with an image or video icon, and while the pointer hovers
 * it steps through the entry's thumbnails every UpdateThumbnailTime seconds, going back to the
 * first one on exit. The hover handlers set a flag and a deadline that Update polls, and
 * MediaItemData copies the name, media and thumbnails from an IMedia.
 */
using System.Linq;

using ELNERA.BaseUnity;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ELNERA.BaseVR
{
	public class MediaItem : ListViewItem<string, MediaItemData>, IPointerEnterHandler, IPointerExitHandler
	{
		public RawImage ImageComponent;
		public Image IconImage;

		public float UpdateThumbnailTime = 2;

		[Space]
		public Sprite ImageIcon;
		public Sprite VideoIcon;

		bool _updateThumbnail;
		float _nextUpdateTime;
		int _frame;

		void Update()
		{
			if (_updateThumbnail && Time.time >= _nextUpdateTime)
			{
				DoUpdateThumbnail();
			}
		}

		protected override void ItemSetup(MediaItemData data)
		{
			ImageComponent.texture = data.Thumbnails.FirstOrDefault();
			IconImage.sprite = GetIcon(data);
		}

		/// <summary>
		/// Any media that is not an ImageAsset gets the video icon.
		/// </summary>
		Sprite GetIcon(MediaItemData mediaItem) => mediaItem.Data is ImageAsset ? ImageIcon : VideoIcon;

		void DoUpdateThumbnail()
		{
			// A null or empty thumbnail list leaves the texture and the deadline as they are,
			// which also keeps the modulo below off a zero length.
			if (Data.Thumbnails.IsNullOrEmpty())
			{
				return;
			}

			_nextUpdateTime = Time.time + UpdateThumbnailTime;
			// _frame is kept between hovers, so with 3 thumbnails and _frame at 2 the next step
			// gives (2+1)%3 = 0.
			_frame = (_frame + 1) % Data.Thumbnails.Length;
			ImageComponent.texture = Data.Thumbnails[_frame];
		}

		void StartUpdatingThumbnail()
		{
			_updateThumbnail = true;
			// Takes one step at once so the image changes on enter rather than after the first
			// interval.
			DoUpdateThumbnail();
		}

		protected void StopUpdatingThumbnail()
		{
			_updateThumbnail = false;

			if (!Data.Thumbnails.IsNullOrEmpty())
			{
				ImageComponent.texture = Data.Thumbnails.FirstOrDefault();
			}
		}

		void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData) => StartUpdatingThumbnail();

		void IPointerExitHandler.OnPointerExit(PointerEventData eventData) => StopUpdatingThumbnail();
	}

	public struct MediaItemData
	{
		public string Name { get; }
		public IMedia Data { get; }
		public Texture2D[] Thumbnails { get; }

		public MediaItemData(IMedia mediaData)
		{
			Data = mediaData;
			Name = mediaData.Name;
			Thumbnails = mediaData.Thumbnails;
		}
	}
}
