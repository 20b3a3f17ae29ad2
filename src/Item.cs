/*
 * Represents one shop or inventory entry for car customization. Generate rolls a random car, kind
 * and part indices, Import rebuilds the same state from a saved ItemData, and Export packs it
 * back. Both Generate and Import then label the entry through GenerateName and toggle the buy
 * button against its blocked twin. Preview switches the scene to the item's car and applies its
 * parts, and PreviewEnd restores the parts and the car shown before. Buy, Equip and Delete write
 * to the shared PlayerData and save it. car_id, kind, value and value_alt are the state these
 * methods read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
public class Item : MonoBehaviour
{
    /// <summary>
    /// Order matters here: icons is indexed by (int)kind, and Generate draws kinds from 1 upward,
    /// so preset (0) only comes from the original or forced paths.
    /// </summary>
    public enum Kind { preset, wheel, part_front, part_back, part_midle, part_base }
    [Header("General")]
    public int value;
    public Kind kind;
    /// <summary>
    /// For presets, four indices in the order front, back, midle, base; an original car has -1 in
    /// the first three and only a base index.
    /// </summary>
    public List<int> value_alt = new List<int>();
    public List<CarCustomization> carCustomization;
    public PlayerData playerData;
    public Image icon;
    public List<Sprite> icons;
    public Button button;
    public Button blocked;
    public Text id;
    public bool original;
    /// <summary>
    /// Index into carCustomization; every lookup of parts, names and the premium flag goes through
    /// it.
    /// </summary>
    public int car_id;
    bool premium = false;
    /// <summary>
    /// Set by Import for loose parts; Update then keeps those entries on the blocked button.
    /// </summary>
    bool part_blocked;
    [Header("VFX")]
    public GameObject vfx_preview;
    public GameObject vfx_delete;
    public GameObject vfx_buy;
    public GameObject vfx_equip;
    const string letters = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

    /// <summary>
    /// Opens the premium panel on the menu if a MenuManager exists in the scene; nothing happens
    /// otherwise.
    /// </summary>
    public void Blocked()
    {
        MenuManager manager = GameObject.FindObjectOfType<MenuManager>();
        if (manager != null)
        {
            manager.premium.SetActive(true);
        }
    }

    /// <summary>
    /// Rolls a new random item; extra_car_id, when not -1, forces that car and a preset.
    /// </summary>
    public void Generate(int extra_car_id = -1)
    {
        // Integer Random.Range excludes its maximum, so the last three entries of carCustomization
        // are never drawn here; with 20 cars the result is 0 to 16.
        car_id = UnityEngine.Random.Range(0, carCustomization.Count - 3);
        if(playerData != null)
        {
            if (playerData.total_cars < 10)
            {
                // Players with fewer than 10 cars only get cars 0 to 10.
                car_id = UnityEngine.Random.Range(0, 11);
            }
            else if (playerData.total_cars > 20)
            {
                // Above 20 cars, redraw while the car is below 11, at most total_cars / 10 times;
                // for 35 cars that is up to 3 redraws, so low cars grow less likely as the count
                // rises. Between 10 and 20 cars the first draw stands.
                for(int n_race = playerData.total_cars / 10; n_race > 0; n_race--)
                {
                    if (car_id < 11)
                    {
                        car_id = UnityEngine.Random.Range(0, carCustomization.Count - 3);
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
        if (extra_car_id != -1)
        {
            car_id = extra_car_id;
        }
        // Read after any override so the flag belongs to the final car.
        original = carCustomization[car_id].original;
        value_alt = new List<int>();
        int r = UnityEngine.Random.Range(0, 100);
        // Kind has six members, so this draws 1 to 5: every kind except preset.
        kind = (Kind)UnityEngine.Random.Range(1, System.Enum.GetValues(typeof(Kind)).Length);
        if (original)
        {
            kind = Kind.preset;
        }
        if (extra_car_id != -1)
        {
            kind = Kind.preset;
        }
        switch (kind)
        {
            case Kind.part_front:
                value = UnityEngine.Random.Range(0, this.carCustomization[car_id].car_front.Count);
                break;
            case Kind.part_back:
                value = UnityEngine.Random.Range(0, this.carCustomization[car_id].car_back.Count);
                break;
            case Kind.part_base:
                value = UnityEngine.Random.Range(0, this.carCustomization[car_id].car_base.Count);
                break;
            case Kind.part_midle:
                value = UnityEngine.Random.Range(0, this.carCustomization[car_id].car_midle.Count);
                break;
            case Kind.wheel:
                value = UnityEngine.Random.Range(0, this.carCustomization[car_id].wheels.Count);
                break;
            case Kind.preset:
                if (original)
                {
                    // Original cars keep fixed front, back and midle, marked with -1; only the
                    // base varies.
                    value_alt.Add(-1);
                    value_alt.Add(-1);
                    value_alt.Add(-1);
                    value_alt.Add(UnityEngine.Random.Range(0, this.carCustomization[car_id].car_base.Count));
                }
                else
                {
                    value_alt.Add(UnityEngine.Random.Range(0, this.carCustomization[car_id].car_front.Count));
                    value_alt.Add(UnityEngine.Random.Range(0, this.carCustomization[car_id].car_back.Count));
                    value_alt.Add(UnityEngine.Random.Range(0, this.carCustomization[car_id].car_midle.Count));
                    value_alt.Add(UnityEngine.Random.Range(0, this.carCustomization[car_id].car_base.Count));
                }
                break;
        }
        icon.sprite = icons[(int)kind];

        try
        {
            // Any exception while building the name, such as a missing key or an index outside a
            // name table, shows ERROR instead, so the button setup below still runs.
            id.text = GenerateName(this.kind, this.value, this.value_alt).ToUpper();
        }
        catch
        {
            id.text = "ERROR";
        }

        // With the local premium flag false, a car marked premium swaps in the blocked button.
        if (carCustomization[car_id].premium && !premium)
        {
            button.gameObject.SetActive(false);
            blocked.gameObject.SetActive(true);
        }
        else
        {
            button.gameObject.SetActive(true);
            blocked.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// value_alt is a List reference, so the ItemData and this item share one list.
    /// </summary>
    public ItemData Export()
    {
        return new ItemData
        {
            car_id = car_id,
            value = value,
            value_alt = value_alt,
            kind = kind
        };
    }

    /// <summary>
    /// Builds a two-word label from the tables in Jaltevel.GameMaster.names, which the callers
    /// uppercase. kind, value and value_alt come from the arguments, but car_id is read from the
    /// field.
    /// </summary>
    public string GenerateName(Kind kind, int value, List<int> value_alt)
    {
        string raw_value_1 = "";
        string raw_value_2 = "";

        switch (kind)
        {
            case Kind.part_front:
                // A part's name is its table entry followed by the car's entry, then a fixed
                // second word; a wheel, for example, gives "<wheel><car> wheel".
                raw_value_1 = (string)Jaltevel.GameMaster.names["front"][value] + (string)Jaltevel.GameMaster.names["car"][car_id];
                raw_value_2 = "part front";
                break;
            case Kind.part_back:
                raw_value_1 = (string)Jaltevel.GameMaster.names["back"][value] + (string)Jaltevel.GameMaster.names["car"][car_id];
                raw_value_2 = "part back";
                break;
            case Kind.part_base:
                raw_value_1 = (string)Jaltevel.GameMaster.names["base"][value] + (string)Jaltevel.GameMaster.names["car"][car_id];
                raw_value_2 = "part base";
                break;
            case Kind.part_midle:
                raw_value_1 = (string)Jaltevel.GameMaster.names["midle"][value] + (string)Jaltevel.GameMaster.names["car"][car_id];
                raw_value_2 = "part midle";
                break;
            case Kind.wheel:
                raw_value_1 = (string)Jaltevel.GameMaster.names["wheel"][value] + (string)Jaltevel.GameMaster.names["car"][car_id];
                raw_value_2 = "wheel";
                break;
            case Kind.preset:
                // These four car and base pairs are the ones SubmitCode in MenuManager grants, and
                // they get fixed names instead of table lookups.
                if (car_id == 4 && value_alt[3] == 21)
                {
                    raw_value_1 = "thunder";
                    raw_value_2 = "car";
                }
                else if (car_id == 5 && value_alt[3] == 10)
                {
                    raw_value_1 = "glider";
                    raw_value_2 = "car";
                }
                else if (car_id == 4 && value_alt[3] == 20)
                {
                    raw_value_1 = "sparrow";
                    raw_value_2 = "car";
                }
                else if (car_id == 0 && value_alt[3] == 10)
                {
                    raw_value_1 = "ember";
                    raw_value_2 = "car";
                }
                else
                {
                    // The name reads front, midle, back, so value_alt indices 0, 2, 1 are used
                    // here, unlike the stored order.
                    raw_value_1 = (string)Jaltevel.GameMaster.names["front"][value_alt[0]] + (string)Jaltevel.GameMaster.names["midle"][value_alt[2]] + (string)Jaltevel.GameMaster.names["back"][value_alt[1]];
                    raw_value_2 = (string)Jaltevel.GameMaster.names["base"][value_alt[3]] + (string)Jaltevel.GameMaster.names["car"][car_id];
                }
                break;
        }
        return raw_value_1 + " " + raw_value_2;

    }

    /// <summary>
    /// Rechecked every frame so the button pair follows changes to the premium flag; an imported
    /// loose part stays blocked.
    /// </summary>
    public void Update()
    {
        // part_blocked is only set in Import, so generated items follow the premium rule alone.
        if ((carCustomization[car_id].premium && !premium) || part_blocked)
        {
            button.gameObject.SetActive(false);
            blocked.gameObject.SetActive(true);
        }
        else
        {
            blocked.gameObject.SetActive(false);
            button.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Restores a saved item without rolling anything; value_alt takes the ItemData's list itself
    /// rather than a copy.
    /// </summary>
    public void Import(ItemData itemD)
    {
        value = itemD.value;
        value_alt = itemD.value_alt;
        kind = itemD.kind;
        car_id = itemD.car_id;

        original = carCustomization[car_id].original;

        icon.sprite = icons[(int)kind];

        try
        {
            id.text = GenerateName(this.kind, this.value, this.value_alt).ToUpper();
        }
        catch
        {
            id.text = "ERROR";
        }

        if (carCustomization[car_id].premium && !premium)
        {
            button.gameObject.SetActive(false);
            blocked.gameObject.SetActive(true);
        }
        else
        {
            button.gameObject.SetActive(true);
            blocked.gameObject.SetActive(false);
        }

        // Loose parts (every kind but preset and wheel) switch to the blocked button right away,
        // and part_blocked keeps them that way when Update runs.
        part_blocked = kind != Kind.preset && kind != Kind.wheel;
        switch (this.kind)
        {
            case Kind.part_front:
                button.gameObject.SetActive(false);
                blocked.gameObject.SetActive(true);
                break;
            case Kind.part_back:
                button.gameObject.SetActive(false);
                blocked.gameObject.SetActive(true);
                break;
            case Kind.part_base:
                button.gameObject.SetActive(false);
                blocked.gameObject.SetActive(true);
                break;
            case Kind.part_midle:
                button.gameObject.SetActive(false);
                blocked.gameObject.SetActive(true);
                break;
        }
    }


    /// <summary>
    /// Without playerData nothing happens. Otherwise the item is added, one matching reward is
    /// removed, the car count grows and the data is saved before the entry is destroyed.
    /// </summary>
    public void Buy()
    {
        if (playerData != null)
        {
            playerData.items.Add(Export());
            foreach (ItemData reward in playerData.rewards)
            {
                // Matches on car_id, value, kind and the value_alt list reference.
                if (
                    reward.car_id == car_id &&
                    reward.value == value &&
                    reward.kind == kind &&
                    reward.value_alt == value_alt
                    )
                {
                    playerData.rewards.Remove(reward);
                    // Leaving the loop right after Remove is required, because continuing a
                    // foreach over a List that was changed throws InvalidOperationException.
                    break;
                }
            }
            // total_cars feeds the car draws in Generate.
            playerData.total_cars++;
            playerData.Save();

            if (vfx_buy != null)
            {
                // The effect is parented under the first car's parent, moved to a fixed local
                // offset and destroyed after three seconds; Delete, Equip and Preview place theirs
                // the same way.
                GameObject buy = Instantiate(vfx_buy);
                buy.transform.parent = carCustomization[0].gameObject.transform.parent;
                buy.transform.localPosition = new Vector3(0.35f, -0.75f, 0.07f);
                Destroy(buy, 3);
            }

            // Delete(false) skips the delete effect, since the buy effect is already playing.
            Delete(false);
        }
    }

    public void Delete(bool visual = true)
    {
        // Unity defers Destroy to the end of the frame, so the rest of this method still runs.
        Destroy(this.gameObject);
        playerData.total_delete++;
        playerData.Save();

        if (visual && vfx_delete != null)
        {
            GameObject delete = Instantiate(vfx_delete);
            delete.transform.parent = carCustomization[0].gameObject.transform.parent;
            delete.transform.localPosition = new Vector3(0.35f, -0.75f, 0.07f);
            Destroy(delete, 3);
        }

        // Preview(false) activates this item's car and applies its parts without the preview
        // effect.
        Preview(false);
    }

    /// <summary>
    /// Remembers which car was active before previewing, then shows only car_id. If several cars
    /// are active the last index wins; if none is, original_id keeps its previous value, which
    /// starts at 0.
    /// </summary>
    void EnableCorrectCar()
    {
        for (int i = 0; i < carCustomization.Count; i++)
        {
            if (carCustomization[i].gameObject.activeSelf)
            {
                original_id = i;
            }
        }
        for (int i = 0; i < carCustomization.Count; i++)
        {
            if (i != car_id)
            {
                carCustomization[i].gameObject.SetActive(false);
            }
            else
            {
                carCustomization[i].gameObject.SetActive(true);
            }
        }
    }

    public void Equip()
    {
        if (playerData != null)
        {
            playerData.equiped.Set(Export());
            playerData.Save();

            if (vfx_equip != null)
            {
                GameObject equip = Instantiate(vfx_equip);
                equip.transform.parent = carCustomization[0].gameObject.transform.parent;
                equip.transform.localPosition = new Vector3(0.35f, -0.75f, 0.07f);
                Destroy(equip, 3);
            }

            Preview(false);

            // SavePart runs after Preview(false) has applied this item's parts to the car.
            carCustomization[car_id].SavePart();
        }
    }

    /// <summary>
    /// Maps the item onto five SetPart slots in the order front, back, midle, base, wheel, with -1
    /// for each slot the item leaves alone. A wheel fills only the fifth slot; a preset fills the
    /// first four from value_alt.
    /// </summary>
    public void Preview(bool visual = true)
    {
        if (visual && vfx_preview != null)
        {
            GameObject preview = Instantiate(vfx_preview);
            preview.transform.parent = carCustomization[0].gameObject.transform.parent;
            preview.transform.localPosition = new Vector3(0.35f, -0.75f, 0.07f);
            Destroy(preview, 3);
        }

        EnableCorrectCar();

        int raw_value_1 = -1;
        int raw_value_2 = -1;
        int raw_value_3 = -1;
        int raw_value_4 = -1;
        int raw_value_5 = -1;
        switch (kind)
        {
            case Kind.part_front:
                raw_value_1 = value;
                break;
            case Kind.part_back:
                raw_value_2 = value;
                break;
            case Kind.part_base:
                raw_value_4 = value;
                break;
            case Kind.part_midle:
                raw_value_3 = value;
                break;
            case Kind.wheel:
                raw_value_5 = value;
                break;
            case Kind.preset:
                raw_value_1 = value_alt[0];
                raw_value_2 = value_alt[1];
                raw_value_3 = value_alt[2];
                raw_value_4 = value_alt[3];
                break;
            default:
                // Only a kind value outside the enum reaches here; the car is already switched but
                // gets no parts.
                return;
        }
        carCustomization[car_id].SetPart(raw_value_1, raw_value_2, raw_value_3, raw_value_4, raw_value_5);
    }

    /// <summary>
    /// Set by EnableCorrectCar; DisableCorrectCar shows that car again.
    /// </summary>
    int original_id;
    public void DisableCorrectCar()
    {
        for (int i = 0; i < carCustomization.Count; i++)
        {
            if (i != original_id)
            {
                carCustomization[i].gameObject.SetActive(false);
            }
            else
            {
                carCustomization[i].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Undoes Preview: restores the car's parts and color, then brings back the car that was active
    /// before. Called before any Preview, it shows car 0.
    /// </summary>
    public void PreviewEnd()
    {
        carCustomization[car_id].RestorePart();
        carCustomization[car_id].RestoreColor();
        DisableCorrectCar();
    }
}
