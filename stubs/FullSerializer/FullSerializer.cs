// Stand-in for the FullSerializer library (not available here): its namespace, imported but unused by the game.
namespace FullSerializer
{
    internal static class FullSerializerNamespace
    {
    }
}
