// Stand-in for DOTween (Demigiant): the scripts only import the namespace DG.Tweening and use none of its
// types, so the namespace is declared with one internal marker class (an empty namespace is not emitted).
namespace DG.Tweening
{
    internal static class DOTweenStandIn
    {
    }
}
