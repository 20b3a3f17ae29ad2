using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A timed check: a needle runs across the bar once; pressing input with the needle near the zone
/// gives Great or Good, pressing elsewhere or not at all gives Fail.
/// </summary>
public class SkillCheck : MonoBehaviour
{
    public UnityEvent OnSkillCheckFail = new UnityEvent();
    public UnityEvent OnSkillCheckGreat = new UnityEvent();
    public UnityEvent OnSkillCkeckGood = new UnityEvent();

    public bool input;
    public GameObject panel;
    public Slider needle;
    public Slider zone;
    public float duration = 2f;
    public float great = 0.05f;
    public float good = 0.15f;

    bool held;

    public void StartSkillCheck()
    {
        zone.value = Random.Range(0.4f, 0.9f);
        needle.value = 0;
        panel.SetActive(true);
    }

    void Update()
    {
        if (panel.activeSelf)
        {
            needle.value += Time.deltaTime / duration;
            if (input && !held)
            {
                Finish(Mathf.Abs(needle.value - zone.value));
            }
            else if (needle.value >= 1f)
            {
                Finish(1f);
            }
        }
        held = input;
    }

    void Finish(float miss)
    {
        panel.SetActive(false);
        if (miss <= great)
        {
            OnSkillCheckGreat.Invoke();
        }
        else if (miss <= good)
        {
            OnSkillCkeckGood.Invoke();
        }
        else
        {
            OnSkillCheckFail.Invoke();
        }
    }
}
