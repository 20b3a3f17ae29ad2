// Stand-in for Unity's Post Processing package (not available here): a volume applying a profile; nothing is drawn.
namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile profile;
    }
}
