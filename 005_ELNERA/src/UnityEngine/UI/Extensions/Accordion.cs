/*
 * Accordion component that requires a vertical layout group and a content size fitter. It stores a
 * transition mode, instant or tweened, and a duration that defaults to 0.3 seconds.
 */
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
	[RequireComponent(typeof(VerticalLayoutGroup), typeof(ContentSizeFitter))]
	[AddComponentMenu("UI/Extensions/Accordion/Accordion Group")]
	public class Accordion : MonoBehaviour
	{
		[SerializeField]
		private Transition m_Transition;

		public enum Transition
		{
			Instant,
			Tween
		}

		public Transition transition
		{
			get { return m_Transition; }
			set { this.m_Transition = value; }
		}

		public float transitionDuration
		{
			get { return this.m_TransitionDuration; }
			set { this.m_TransitionDuration = value; }
		}

		[SerializeField]
		private float m_TransitionDuration = 0.3f;
	}
}
