using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A timed check: holding input at the right moment gives Great or Good, otherwise Fail.
/// </summary>
public class SkillCheck : MonoBehaviour
{
    public UnityEvent OnSkillCheckFail = new UnityEvent();
    public UnityEvent OnSkillCheckGreat = new UnityEvent();
    public UnityEvent OnSkillCkeckGood = new UnityEvent();

    public bool input;

    public void StartSkillCheck()
    {
    }
}
