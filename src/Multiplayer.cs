namespace Multiplayer
{
    /// <summary>
    /// Keeps the namespace that Rotator and SimpleCamera import in existence; nothing uses it.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
