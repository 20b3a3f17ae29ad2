/*
 * Builds the challenge list once at start. It advances the player's challenge progress, then
 * creates a ChallengeItem row per challenge with shared references and its list position. Finally
 * it shows the list holder only when there is at least one challenge.
 */
using UnityEngine.UI;
using UnityEngine;

public class ChallengeManager : MonoBehaviour
{
    public GameObject item_holder;
    public GameObject item_prefab;
    public GameObject item_master;
    public ShopManager shopManager;
    public PlayerData playerData;

    // Start is called before the first frame update
    void Start()
    {
        playerData = FindObjectOfType<MasterManager>().playerData;

        playerData.ProgressChallenges();

        for (int i = 0; i < playerData.challenges.Count; i++)
        {
            ChallengeData challengeData = playerData.challenges[i];
            GameObject item = Instantiate(item_prefab, item_holder.transform);
            item.transform.localScale = Vector3.one;
            item.GetComponent<ChallengeItem>().challengeData = challengeData;
            item.GetComponent<ChallengeItem>().shopManager = shopManager;
            item.GetComponent<ChallengeItem>().playerData = playerData;
            item.GetComponent<ChallengeItem>().index = i;
            item.GetComponent<ChallengeItem>().Display();
        }

        // Forces the layout to recompute now, so the new rows are sized within this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(item_holder.GetComponent<RectTransform>());

        if (playerData.challenges.Count == 0)
        {
            item_master.SetActive(false);
        }
        else
        {
            item_master.SetActive(true);
        }
    }
}
