// Stand-in for the Save Game Free asset (not available here): its serializers namespace, imported but unused by the game.
namespace BayatGames.SaveGameFree.Serializers
{
    internal static class SerializersNamespace
    {
    }
}
