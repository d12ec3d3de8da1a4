// Stand-in for UnityEngine.UI.Shadow and Outline: vertex effects that can be switched on and off; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract partial class BaseMeshEffect : UIBehaviour
    {
    }

    public partial class Shadow : BaseMeshEffect
    {
    }

    public partial class Outline : Shadow
    {
    }
}
