// Stand-in for UnityEngine's rendering components: Renderer, MeshRenderer, Camera and Canvas (the engine is not available here; nothing is drawn).
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;

        public Material material { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public RenderTexture targetTexture { get; set; }

    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }
}
