// Stand-in for UnityEngine.Light: a component that lights nothing.
namespace UnityEngine
{
    public partial class Light : Behaviour
    {
    }
}
