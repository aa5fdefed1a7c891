/*
 * Defines a two-member enum where None, value zero, is the default.
 */
namespace DG.Tweening
{
    public enum DOTweenExtendType
    {
        None = 0,
        MoveByAttackDir = 1
    }
}
