/*
 * Declares IVPool, an empty class with no members.
 */
namespace ELNERA.BaseUnity
{
    public class IVPool
    {
    }
}
