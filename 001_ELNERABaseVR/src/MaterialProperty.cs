/*
 * Holds target values for named shader properties and tweens a material toward them with DOTween.
 * MaterialState groups the color and float targets of one look, so a caller can stop every running
 * tween of that look before starting another.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace ELNERA.BaseVR
{
	[Serializable]
	public abstract class MaterialProperty<T> where T : struct
	{
		public string PropertyName = "_";
		public T TargetValue;

		protected Tweener Tweener { get; set; }

		protected abstract Tweener CreateTweener(Material material, float time, TweenCallback onComplete);

		public void TweenTo(Material material, float time, TweenCallback onComplete = null)
		{
			KillTweener();
			// A running tween is killed first so that two tweens never fight over the same
			// property. The ease and the completion callback are attached here for both
			// subclasses, so CreateTweener itself never needs onComplete.
			Tweener = CreateTweener(material, time, onComplete).SetEase(Ease.InQuint).OnComplete(onComplete);
		}

		public void KillTweener()
		{
			Tweener?.Kill();
		}
	}

	[Serializable]
	public class MaterialColorProperty : MaterialProperty<Color>
	{
		protected override Tweener CreateTweener(Material material, float time, TweenCallback onComplete)
		{
			return material.DOColor(TargetValue, PropertyName, time);
		}
	}

	[Serializable]
	public class MaterialFloatProperty : MaterialProperty<float>
	{
		protected override Tweener CreateTweener(Material material, float time, TweenCallback onComplete)
		{
			return material.DOFloat(TargetValue, PropertyName, time);
		}
	}

	[Serializable]
	public class MaterialState
	{
		public MaterialColorProperty[] ColorProperties;
		public MaterialFloatProperty[] FloatProperties;

		public void KillAllTweeners()
		{
			// Both arrays must be non-null for the loops to run; an empty array just does nothing.
			foreach (var colorProperty in ColorProperties)
			{
				colorProperty.KillTweener();
			}

			foreach (var floatProperty in FloatProperties)
			{
				floatProperty.KillTweener();
			}
		}
	}
}
