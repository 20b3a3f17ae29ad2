// Stand-in for the Save Game Free asset (not available here): where saved files live.
namespace BayatGames.SaveGameFree
{
    public enum SaveGamePath
    {
        PersistentDataPath
    }
}
