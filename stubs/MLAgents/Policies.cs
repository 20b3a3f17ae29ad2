// Stand-in for Unity ML-Agents (not available here): its policies namespace, imported but unused by the game.
namespace Unity.MLAgents.Policies
{
    internal static class PoliciesNamespace
    {
    }
}
