/*
 * Fills a dropdown with the animations in the selected scene, keeping only the clips whose Exposed
 * flag is set.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using ELNERA.XRProjBase;

namespace ELNERA.XRPlatform
{
	[RequireComponent(typeof(TMP_Dropdown))]
	public class AnimationsDropdown : TimelineDropdown<IAnimationPlayer, XRAnimation>
	{
		protected override IEnumerable<XRAnimation> FilterClips(IEnumerable<XRAnimation> clips)
		{
			// Any clip with Exposed false never gets a dropdown entry, so it can't be picked here.
			return clips.Where(c => c.Exposed);
		}
	}
}
