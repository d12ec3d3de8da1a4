/*
 * Kinds of popup media: Text, Image, Video and Camera views.
 */
namespace ELNERA.XRProjBase
{
    public enum PopupMediaType
    {
        Text,
        Image,
        Video,
        Camera,
    }
}
