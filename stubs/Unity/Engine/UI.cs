// Stand-in for the UnityEngine.UI namespace: the game imports it but uses none of its types,
// so it holds only this placeholder.
namespace UnityEngine.UI
{
    internal static class Placeholder { }
}
