// Stand-in for Curvy Splines (FluffyUnderware.Curvy), a paid spline engine: how a distance or
// position beyond the ends of a spline is brought back onto it.
namespace FluffyUnderware.Curvy
{
    public enum CurvyClamping
    {
        Clamp,
        Loop,
        PingPong,
    }
}
