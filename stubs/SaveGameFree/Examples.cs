// Stand-in for the Save Game Free asset (not available here): its examples namespace, imported but unused by the game.
namespace BayatGames.SaveGameFree.Examples
{
    internal static class ExamplesNamespace
    {
    }
}
