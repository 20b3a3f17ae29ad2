/*
 * Fades the listed music in when the scene starts; Transition hands the async scene load to the
 * loading screen and fades the music out.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class SceneTransitioner : MonoBehaviour
{

	[SerializeField] string sceneToTransitionTo;
	public bool transition_on_start;
	public List<AudioSource> music;
	
	void Start()
	{
		if(transition_on_start)
        {
			Transition();
        }
    }

	public void Transition() {
		LoadingScreen.Instance.Show (SceneManager.LoadSceneAsync(sceneToTransitionTo));
		// Setting done stops any fade-in still running, so the fade-out starts from the current
		// volume.
		down = true;
		done = true;
	}

	float volume = 0.001f;
	public float max_volume = 1f;
	bool done = false;
	bool down = false;

    private void Update()
    {
		if (music.Count > 0)
		{
			if (!done)
			{
				foreach (AudioSource source in music)
				{
					source.volume = volume;
				}

				// Volume rises by one unit every three seconds, so with max_volume 1 the fade-in
				// lasts about three seconds.
				volume += Time.deltaTime / 3f;
				if (volume > max_volume)
				{
					done = true;
				}
			}

			if (down)
			{
				foreach (AudioSource source in music)
				{
					source.volume = volume;
				}

				volume -= Time.deltaTime / 3f;

				if (volume < 0)
				{
					down = false;
				}
			}
		}
    }

    public void Quit()
    {
		Application.Quit();
    }
}
