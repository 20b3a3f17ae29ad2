/*
 * Shows a floating name and ranking above a networked car, reading both from the owner on its
 * CarDamager and keeping the canvas turned toward the main camera's view.
 */
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class NamePlate : NetworkBehaviour
{
    public Canvas canvas;
    public Text gameName;
    public Text ranking;
    /// <summary>
    /// Mirror replicates SyncVars from server to clients; Update also writes them locally each
    /// frame from the owner.
    /// </summary>
    [SyncVar] public string playerName = "Error";
    [SyncVar] public int playerRanking = 0;
    CarDamager carDamager;
    CarCustomization carCustomization;

    // Start is called before the first frame update
    void Start()
    {
        carDamager = GetComponent<CarDamager>();
        carCustomization = GetComponent<CarCustomization>();
    }

    // Update is called once per frame
    void Update()
    {
        // Binds the canvas to the main camera once one exists and skips the rest of that frame.
        if(canvas.worldCamera == null)
        {
            canvas.worldCamera = Camera.main;
            return;
        }
        if (carDamager != null && carCustomization != null)
        {
            if (carCustomization.out_of_range)
            {
                canvas.gameObject.SetActive(false);
                return;
            }
            else
            {
                canvas.gameObject.SetActive(true);
            }
            if(carDamager.owner != null)
            {
                if (carDamager.owner.human)
                {
                    // Human owners get their name wrapped in a rich text color tag.
                    playerName = "<color=#e84118>"+carDamager.owner.gameName+"</color>";
                }
                else
                {
                    playerName = carDamager.owner.gameName;
                }
                playerRanking = carDamager.owner.ranking;
                // The local player's own car hides its plate.
                if (carDamager.owner.hasAuthority)
                {
                    canvas.gameObject.SetActive(false);
                }
            }
            
            gameName.text = playerName;
            ranking.text = playerRanking.ToString();
            // LookAt points the canvas away from the camera's view direction, and the 180 degree
            // turn flips it back, so the plate stays parallel to the screen instead of aiming at
            // the camera position.
            canvas.gameObject.transform.LookAt(canvas.gameObject.transform.position + Camera.main.transform.rotation * Vector3.back, Camera.main.transform.rotation * Vector3.up);
            canvas.gameObject.transform.Rotate(0, 180, 0);
        }
        else
        {
            canvas.gameObject.SetActive(false);
        }
        
        
    }
}
