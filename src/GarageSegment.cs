/*
 * Holds a segment's item container, item count and header, and passes its next and previous
 * buttons to the scene's GarageManager, doing nothing when none exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class GarageSegment : MonoBehaviour
{
    public GameObject item_holder;
    public int amount;
    public Text header;
    
    public void Next()
    {
        GarageManager gm = FindObjectOfType<GarageManager>();
        if(gm != null)
        {
            gm.Next();
        }
    }

    public void Previous()
    {
        GarageManager gm = FindObjectOfType<GarageManager>();
        if (gm != null)
        {
            gm.Previous();
        }
    }

}
