/*
 * Polls the quality level once a second and, on a change, turns off post-processing at level 0 or
 * picks profile level minus one, clamped to the last profile.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class CameraQuality : MonoBehaviour
{
    public PostProcessVolume volume;
    public List<PostProcessProfile> profile_list;

    int level_old=0;

    private void Start()
    {
        InvokeRepeating("SetProfile", 1, 1);
    }

    void SetProfile()
    {
        int l = QualitySettings.GetQualityLevel();


        // level_old starts at 0, so a starting level of 0 leaves the volume as configured.
        if (l == level_old)
        {
            return;
        }


        //off
        if (l == 0)
        {
            volume.enabled = false;
        }
        else
        {
            volume.enabled = true;
            if (profile_list.Count > l - 1)
            {
                // Level 5 with three profiles falls to the else branch and uses index 2.
                volume.profile = profile_list[l-1];
            }
            else
            {
                volume.profile = profile_list[profile_list.Count - 1];
            }

        }

        level_old = l;

    }
}
