/*
 * One row of the challenge list shows a challenge's text and progress. On claim, it credits the
 * reward, reports the challenge, removes it from the player's list and destroys the row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeItem : MonoBehaviour
{
    public Text label;
    public ChallengeData challengeData;
    public Slider progress;
    public ShopManager shopManager;
    public int index;
    public PlayerData playerData;

    public void Display()
    {
        label.text = challengeData.text;
        progress.value = challengeData.progress;
    }

    public void Claim()
    {
        // Claiming needs progress above 99, so a challenge at 99 or below is ignored.
        if(challengeData.progress > 99)
        {
            playerData.next_rewards += challengeData.reward;
            playerData.total_challenges++;
            shopManager.CheckReward();
            StartCoroutine(playerData.Post("player_challenge", JsonUtility.ToJson(challengeData)));
            Delete();
            playerData.Save();
        }
    }

    public void Delete()
    {
        playerData.challenges.Remove(challengeData);
        Destroy(gameObject);
        playerData.Save();
    }
}
