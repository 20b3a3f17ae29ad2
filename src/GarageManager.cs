/*
 * Builds the garage screen: one GarageSegment per car customization, each filled with Item entries
 * for the player's owned items, and shows one segment at a time. Start replaces any segments
 * already listed with fresh ones titled from the real-name table. Refresh reads the PlayerData
 * held by the MasterManager, rebuilds each segment's items and counts, and shows the first segment
 * that has any. Next and Previous move the visible segment forward or back, skipping empty ones
 * and wrapping around.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FullSerializer;

public class GarageManager : MonoBehaviour
{
    public List<GarageSegment> item_holder;

    public GameObject item_prefab;

    public GameObject segment_prefab;
    public GameObject segment_holder;

    public List<CarCustomization> carCustomization;

    [Header("VFX")]
    public GameObject vfx_preview;
    public GameObject vfx_delete;
    public GameObject vfx_buy;
    public GameObject vfx_equip;
    public PlayerData playerData;

    /// <summary>
    /// Position in item_holder of the segment on display; set by Refresh, Next and Previous.
    /// </summary>
    int index = 0;

    // Start is called before the first frame update
    void Start()
    {
        foreach(GarageSegment segment in item_holder)
        {
            Destroy(segment.item_holder);
            Destroy(segment.gameObject);
        }

        item_holder = new List<GarageSegment>();

        for (int i = 0; i < carCustomization.Count; i++)
        {
            GameObject childObject = Instantiate(segment_prefab, segment_holder.transform);
            childObject.transform.localScale = Vector3.one;
            item_holder.Add(childObject.GetComponent<GarageSegment>());
            // Segment i takes the i-th entry of the real-name table, so the table needs at least
            // as many entries as carCustomization.
            childObject.GetComponent<GarageSegment>().header.text = ((string)Jaltevel.GameMaster.names["real"][i]).ToUpper();
        }
    }

    public void Refresh()
    {
        foreach (GarageSegment segment in item_holder)
        {
            foreach(Transform child in segment.item_holder.transform)
            {
                Destroy(child.gameObject);
            }

            segment.amount = 0;
        }

        // Needs a MasterManager in the scene; its PlayerData is handed on to each item.
        playerData = FindObjectOfType<MasterManager>().playerData;
        List<ItemData> items = playerData.items;
        for (int i = 0; i < items.Count; i++)
        {
            // car_id picks the segment, so it must lie between 0 and carCustomization.Count minus
            // 1.
            GameObject childObject = Instantiate(item_prefab, item_holder[items[i].car_id].item_holder.transform);
            childObject.transform.localScale = Vector3.one;
            childObject.GetComponent<Item>().carCustomization = carCustomization;
            childObject.GetComponent<Item>().playerData = playerData;
            childObject.GetComponent<Item>().vfx_buy = vfx_buy;
            childObject.GetComponent<Item>().vfx_delete = vfx_delete;
            childObject.GetComponent<Item>().vfx_equip = vfx_equip;
            childObject.GetComponent<Item>().vfx_preview = vfx_preview;
            childObject.GetComponent<Item>().Import(items[i]);
            item_holder[items[i].car_id].amount++;
        }

        for (int i = 0; i < carCustomization.Count; i++)
        {
            // Forces each segment's layout to resize now instead of on the next layout pass.
            LayoutRebuilder.ForceRebuildLayoutImmediate(item_holder[i].item_holder.GetComponent<RectTransform>());
        }

        // Only the first segment with items is shown and every other one is hidden; if none has
        // items, all stay hidden and index keeps its old value.
        bool first_pass = false;
        for (int i = 0; i < carCustomization.Count; i++)
        {
            if(item_holder[i].amount > 0 && !first_pass)
            {
                item_holder[i].gameObject.SetActive(true);
                index = i;
                first_pass = true;
            }
            else
            {
                item_holder[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Searches after index for a segment with items and, if none is found, searches again from 0,
    /// so the last filled segment wraps to the first. If only the current segment has items, it is
    /// found again; if none do, all are hidden and index is unchanged.
    /// </summary>
    public void Next()
    {
        bool first_pass = false;
        item_holder[index].gameObject.SetActive(false);
        for (int i = index + 1; i < carCustomization.Count; i++)
        {
            if (item_holder[i].amount > 0 && !first_pass)
            {
                item_holder[i].gameObject.SetActive(true);
                index = i;
                first_pass = true;
            }
            else
            {
                item_holder[i].gameObject.SetActive(false);
            }
        }

        if (!first_pass) 
        {
            for (int i = 0; i < carCustomization.Count; i++)
            {
                if (item_holder[i].amount > 0 && !first_pass)
                {
                    item_holder[i].gameObject.SetActive(true);
                    index = i;
                    first_pass = true;
                }
                else
                {
                    item_holder[i].gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Same as Next in the other direction: searches down from index, then wraps around to the end
    /// of the list.
    /// </summary>
    public void Previous()
    {
        bool first_pass = false;
        item_holder[index].gameObject.SetActive(false);
        for (int i = index - 1; i > -1; i--)
        {
            if (item_holder[i].amount > 0 && !first_pass)
            {
                item_holder[i].gameObject.SetActive(true);
                index = i;
                first_pass = true;
            }
            else
            {
                item_holder[i].gameObject.SetActive(false);
            }
        }

        if (!first_pass)
        {
            for (int i = carCustomization.Count - 1; i > -1; i--)
            {
                if (item_holder[i].amount > 0 && !first_pass)
                {
                    item_holder[i].gameObject.SetActive(true);
                    index = i;
                    first_pass = true;
                }
                else
                {
                    item_holder[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
