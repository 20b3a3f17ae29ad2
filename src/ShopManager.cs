/*
 * Rebuilds the shop's item list from saved player data and grants pending and milestone rewards.
 * Start shows the equipped car, recreates each saved reward, generates any pending rewards into
 * playerData.rewards and saves, then checks rank and level milestones. CheckReward repeats the
 * pending-reward step for later calls. Every spawned item is given the car list, player data and
 * effect prefabs before it imports or generates its contents.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopManager : MonoBehaviour
{
    public int items = 12;
    public GameObject item_holder;
    public GameObject item_prefab;
    public int max_parts = 4;
    public List<CarCustomization> carCustomization;
    public PlayerData playerData;

    [Header("VFX")]
    public GameObject vfx_preview;
    public GameObject vfx_delete;
    public GameObject vfx_buy;
    public GameObject vfx_equip;

    public GameObject rank_reward;
    public GameObject level_reward;
    public GameObject new_reward;

    // Start is called before the first frame update
    void Start()
    {
        // With no cars assigned, the list is taken from a GarageManager on the same GameObject.
        if (carCustomization.Count == 0)
        {
            GarageManager garageManager = GetComponent<GarageManager>();
            carCustomization = garageManager.carCustomization;
        }
        playerData = FindObjectOfType<MasterManager>().playerData;

        // Reseeds UnityEngine.Random's global state from last_login plus total_cars, so any draws
        // from it after this point repeat for the same sum.
        UnityEngine.Random.InitState(playerData.last_login + playerData.total_cars);

        EnableEquiped();

        // imported is the saved list itself; this loop finishes before new rewards are appended to
        // it below, so those are not spawned twice.
        List<ItemData> imported = playerData.rewards;

        for (int i = 0; i < imported.Count; i++)
        {
            GameObject new_item = Instantiate(item_prefab, item_holder.transform);
            new_item.transform.localScale = Vector3.one;
            new_item.GetComponent<Item>().carCustomization = carCustomization;
            new_item.GetComponent<Item>().playerData = playerData;

            new_item.GetComponent<Item>().vfx_buy = vfx_buy;
            new_item.GetComponent<Item>().vfx_delete = vfx_delete;
            new_item.GetComponent<Item>().vfx_equip = vfx_equip;
            new_item.GetComponent<Item>().vfx_preview = vfx_preview;

            new_item.GetComponent<Item>().Import(imported[i]);
        }

        // Each pending reward increments total_rewards, is generated, and has its exported data
        // appended to the saved list; next_rewards is zeroed before the single Save, so the
        // rewards are not granted again on the next load.
        if (playerData.next_rewards > 0)
        {
            items = playerData.next_rewards;

            for (int i = 0; i < items; i++)
            {
                playerData.total_rewards++;
                GameObject new_item = Instantiate(item_prefab, item_holder.transform);
                new_item.transform.localScale = Vector3.one;

                new_item.GetComponent<Item>().carCustomization = carCustomization;
                new_item.GetComponent<Item>().playerData = playerData;

                new_item.GetComponent<Item>().vfx_buy = vfx_buy;
                new_item.GetComponent<Item>().vfx_delete = vfx_delete;
                new_item.GetComponent<Item>().vfx_equip = vfx_equip;
                new_item.GetComponent<Item>().vfx_preview = vfx_preview;

                new_item.GetComponent<Item>().Generate();
                playerData.rewards.Add(new_item.GetComponent<Item>().Export());
            }
            playerData.next_rewards = 0;
            new_reward.SetActive(true);
            playerData.Save();
        }

        // Forces the holder's layout now so the new children are placed this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(item_holder.GetComponent<RectTransform>());

        CheckExtraRewards();
    }

    /// <summary>
    /// Grants at most one rank item and one level item per call; each grant advances its counter
    /// and saves immediately.
    /// </summary>
    public void CheckExtraRewards()
    {
        // The rank threshold drops by 1000 per claim: with rank_reward 0, rank must be 9000 or
        // lower (9001 > rank); with rank_reward 1, it must be 8000 or lower.
        if (10001 - ((playerData.rank_reward + 1) * 1000) > playerData.rank)
        {
            playerData.rank_reward++;

            GameObject new_item = Instantiate(item_prefab, item_holder.transform);
            new_item.transform.localScale = Vector3.one;

            new_item.GetComponent<Item>().carCustomization = carCustomization;
            new_item.GetComponent<Item>().playerData = playerData;

            new_item.GetComponent<Item>().vfx_buy = vfx_buy;
            new_item.GetComponent<Item>().vfx_delete = vfx_delete;
            new_item.GetComponent<Item>().vfx_equip = vfx_equip;
            new_item.GetComponent<Item>().vfx_preview = vfx_preview;

            new_item.GetComponent<Item>().Generate(15);

            playerData.rewards.Add(new_item.GetComponent<Item>().Export());
            playerData.Save();

            LayoutRebuilder.ForceRebuildLayoutImmediate(item_holder.GetComponent<RectTransform>());

            rank_reward.SetActive(true);
        }

        // The level threshold rises by 50 per claim: with level_reward 0, level 51 qualifies (50 <
        // 51) but 50 does not; after that, level 101 is needed.
        if ((playerData.level_reward + 1) * 50 < playerData.level)
        {
            playerData.level_reward++;

            GameObject new_item = Instantiate(item_prefab, item_holder.transform);
            new_item.transform.localScale = Vector3.one;

            new_item.GetComponent<Item>().carCustomization = carCustomization;
            new_item.GetComponent<Item>().playerData = playerData;

            new_item.GetComponent<Item>().vfx_buy = vfx_buy;
            new_item.GetComponent<Item>().vfx_delete = vfx_delete;
            new_item.GetComponent<Item>().vfx_equip = vfx_equip;
            new_item.GetComponent<Item>().vfx_preview = vfx_preview;

            new_item.GetComponent<Item>().Generate(16);

            playerData.rewards.Add(new_item.GetComponent<Item>().Export());
            playerData.Save();

            LayoutRebuilder.ForceRebuildLayoutImmediate(item_holder.GetComponent<RectTransform>());

            level_reward.SetActive(true);
        }
    }

    /// <summary>
    /// Same pending-reward grant as in Start, for later use; the layout is rebuilt even when
    /// nothing was granted.
    /// </summary>
    public void CheckReward()
    {
        if (playerData.next_rewards > 0)
        {
            items = playerData.next_rewards;

            for (int i = 0; i < items; i++)
            {
                playerData.total_rewards++;
                GameObject new_item = Instantiate(item_prefab, item_holder.transform);
                new_item.transform.localScale = Vector3.one;

                new_item.GetComponent<Item>().carCustomization = carCustomization;
                new_item.GetComponent<Item>().playerData = playerData;

                new_item.GetComponent<Item>().vfx_buy = vfx_buy;
                new_item.GetComponent<Item>().vfx_delete = vfx_delete;
                new_item.GetComponent<Item>().vfx_equip = vfx_equip;
                new_item.GetComponent<Item>().vfx_preview = vfx_preview;

                new_item.GetComponent<Item>().Generate();
                playerData.rewards.Add(new_item.GetComponent<Item>().Export());
            }

            new_reward.SetActive(true);
            playerData.next_rewards = 0;
            playerData.Save();
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(item_holder.GetComponent<RectTransform>());
    }

    /// <summary>
    /// Shows only the car whose index equals equiped.car_id and applies the equipped parts to it;
    /// car_id must be a valid index into carCustomization, or the final lookup throws.
    /// </summary>
    public void EnableEquiped()
    {
        for (int i = 0; i < carCustomization.Count; i++)
        {
            if (i != playerData.equiped.car_id)
            {
                carCustomization[i].gameObject.SetActive(false);
            }
            else
            {
                carCustomization[i].gameObject.SetActive(true);
            }
        }

        carCustomization[playerData.equiped.car_id].SetPart(playerData.equiped.part_front, playerData.equiped.part_back, playerData.equiped.part_midle, playerData.equiped.part_base, playerData.equiped.wheels);
    }
}
