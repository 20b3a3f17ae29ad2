/*
 * Asset listing free and premium car prefabs, created from the editor's asset menu.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/GameSetup", order = 1)]
public class GameSetup : ScriptableObject
{
    public List<GameObject> free_cars;
    public List<GameObject> premium_cars;
}
