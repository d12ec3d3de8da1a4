// Stand-in for Selectable's automatic navigation: the next selectable in a direction is the active,
// interactable one whose centre lies that way, scored as Unity does (closer and straighter first).
namespace UnityEngine.UI
{
    public partial class Selectable
    {
        public Selectable FindSelectableOnRight() => FindSelectable(transform.rotation * Vector3.right);

        public Selectable FindSelectableOnDown() => FindSelectable(transform.rotation * Vector3.down);

        public Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            var position = transform.position;
            Selectable best = null;
            var bestScore = float.NegativeInfinity;
            foreach (var other in FindObjectsOfType<Selectable>())
            {
                if (other == this || !other.IsInteractable()) continue;
                var towards = other.transform.position - position;
                var dot = Vector3.Dot(dir, towards);
                if (dot <= 0) continue;
                var score = dot / towards.sqrMagnitude;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = other;
                }
            }

            return best;
        }
    }
}
