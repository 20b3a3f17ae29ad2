// Stand-in for Unity's Post Processing package (not available here): a post-processing profile asset with no settings.
namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessProfile : ScriptableObject
    {
    }
}
