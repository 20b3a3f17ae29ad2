/*
 * Holds a list of sprites assigned in the Unity Inspector and kept private to this component.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteContainer : MonoBehaviour
{
	
	[SerializeField] private List<Sprite> sprites;

}
