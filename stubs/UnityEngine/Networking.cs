// Stand-in for the UnityEngine.Networking namespace (the engine is not available here).
namespace UnityEngine.Networking
{
    // The game only imports this namespace; a namespace exists in another assembly only while it holds a type.
    internal static class NetworkingNamespace
    {
    }
}
