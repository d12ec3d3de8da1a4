/*
 * Ways to compare two numbers; LessOrEqual is another name for BelowOrEqual.
 */
namespace ELNERA.BaseUnity
{
    public enum NumberComparisonMethod
    {
        Equals,
        Different,
        Above,
        Below,
        AboveOrEqual,
        BelowOrEqual,
        LessOrEqual = BelowOrEqual
    }
}
