/*
 * Fills a reward window with generated items on Start. It spawns min(max_items, 2) copies of
 * item_prefab under item_holder and gives each the car list before it generates itself. It then
 * rebuilds the layout immediately so the holder is sized in the same frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using InControl;

public class RewardManager : MonoBehaviour
{

	public int max_items = 8;
	public GameObject reward_window;
	public GameObject item_holder;
	public GameObject item_prefab;
	public List<CarCustomization> carCustomization;

	// Use this for initialization
	void Start()
	{
		int items = 2;

		for (int i = 0; i < max_items && i < items; i++)
	    {
	        GameObject new_item = Instantiate(item_prefab, item_holder.transform);
	        new_item.transform.localScale = Vector3.one;
	        new_item.GetComponent<Item> ().carCustomization = carCustomization;
	        new_item.GetComponent<Item> ().Generate ();
	    }

	    LayoutRebuilder.ForceRebuildLayoutImmediate(item_holder.GetComponent<RectTransform>());
	}

	// Update is called once per frame
	void Update()
	{
	}
}
