using UnityEngine;
using UnityEngine.SceneManagement;

public class StartupSceneManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Loads synchronously by name, so "SceneA" must be listed in the build settings.
		SceneManager.LoadScene ("SceneA");
	}
}
