/*
 * Chooses which of several alternative body part objects is shown in each slot of a car (back,
 * front, middle and base) and which wheel model the car uses. The indices come either at random or
 * from the player's equipped set. Start picks the indices, hides every part and activates one per
 * slot. It then copies the indices and color entries into the b_ backup fields once. SetPart and
 * SetColor change the look later and clear both random flags, while SavePart and RestorePart copy
 * indices to and from the backup; Show and Hide toggle only the current part of each slot together
 * with the effects object and ArcadeCar wheel visuals.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarCustomization : MonoBehaviour
{
    /// <summary>
    /// Each slot list holds alternatives of which one is made active by Start and SetPart;
    /// part_back, part_front, part_midle and part_base index into these lists.
    /// </summary>
    public List<GameObject> car_back;
    public List<GameObject> car_front;
    public List<GameObject> car_midle;
    public List<GameObject> car_base;
    /// <summary>
    /// Wheel mounts used when there is no ArcadeCar: SetPart puts the chosen wheel model under each
    /// of them.
    /// </summary>
    public List<GameObject> wheel_base;
    public GameObject effects;
    public List<Color> car_color;
    public List<Color> base_color;
    public bool random_car;
    public bool random_color;
    public bool premium;
    public bool original;
    public int part_front;
    public int part_back;
    public int part_midle;
    public int part_base;
    public int part_wheel;
    /// <summary>
    /// Wheel models that SetPart instantiates; part_wheel indexes this list.
    /// </summary>
    public List<GameObject> wheels;
    public bool out_of_range;
    /// <summary>
    /// Start adds four entries to this list. When colors are drawn at random, each entry's alt and
    /// alt2 index into car_color and its main indexes into base_color.
    /// </summary>
    public List<Part_Color> colors = new List<Part_Color>();
    /// <summary>
    /// Value copies of colors taken once in Start, so later SetColor calls leave them unchanged.
    /// </summary>
    List<Part_Color> b_colors;
    int b_part_front;
    int b_part_back;
    int b_part_midle;
    int b_part_base;
    int b_part_wheel;
    /// <summary>
    /// True until the first Start, so the backup is taken only once; SavePart can refresh the part
    /// indices afterwards but never b_colors.
    /// </summary>
    bool set_backup = true;

    public class Part_Color
	{
		public int alt;
		public int alt2;
		public int main;

        public Part_Color()
        {

        }

        public Part_Color(int p_alt, int p_alt2, int p_main)
        {
            alt = p_alt;
            alt2 = p_alt2;
            main = p_main;
        }
	}

    /// <summary>
    /// Reactivates the current parts; a negative or too large index stands for the first part, as
    /// in Start. The out_of_range flag is read by CarDamager, which enables the speed effects only
    /// while this is false.
    /// </summary>
    public void Show()
    {
        if (car_back.Count > 0)
        {
            car_back[PartOrFirst(part_back, car_back)].SetActive(true);
        }

        if (car_front.Count > 0)
        {
            car_front[PartOrFirst(part_front, car_front)].SetActive(true);
        }

        if (car_midle.Count > 0)
        {
            car_midle[PartOrFirst(part_midle, car_midle)].SetActive(true);
        }

        if (car_base.Count > 0)
        {
            car_base[PartOrFirst(part_base, car_base)].SetActive(true);
        }

        effects.SetActive(true);
        out_of_range = false;
        if(GetComponent<ArcadeCar>() != null)
	    {
            foreach(var axle in GetComponent<ArcadeCar>().axles)
		    {
                axle.wheelVisualLeft.SetActive(true);
                axle.wheelVisualRight.SetActive(true);
            }
	    }
    }

    /// <summary>
    /// Example: part 4 with three parts gives 0, as does -1; part 2 gives 2.
    /// </summary>
    static int PartOrFirst(int part, List<GameObject> parts)
    {
        return part > -1 && part < parts.Count ? part : 0;
    }

    /// <summary>
    /// Mirrors Show. Only the current part of each slot is hidden, and others are left as they are.
    /// It sets out_of_range so CarDamager keeps the speed effects off and hides the ArcadeCar wheel
    /// visuals when that component exists.
    /// </summary>
    public void Hide()
    {
        if (car_back.Count > 0)
        {
            car_back[PartOrFirst(part_back, car_back)].SetActive(false);
        }

        if (car_front.Count > 0)
        {
            car_front[PartOrFirst(part_front, car_front)].SetActive(false);
        }

        if (car_midle.Count > 0)
        {
            car_midle[PartOrFirst(part_midle, car_midle)].SetActive(false);
        }

        if (car_base.Count > 0)
        {
            car_base[PartOrFirst(part_base, car_base)].SetActive(false);
        }

        effects.SetActive(false);
        out_of_range = true;
        if(GetComponent<ArcadeCar>() != null)
		{
            foreach(var axle in GetComponent<ArcadeCar>().axles)
		    {
            axle.wheelVisualLeft.SetActive(false);
            axle.wheelVisualRight.SetActive(false);
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // There are four color entries, so SetColor with part -1 touches four entries and a single
        // part index must be below 4.
        colors.Add(new Part_Color());
        colors.Add(new Part_Color());
        colors.Add(new Part_Color());
        colors.Add(new Part_Color());
        MasterManager masterManager = FindObjectOfType<MasterManager>();
        // Without a MasterManager there is no player data to read, so the car falls back to random
        // parts; this also keeps the else branch from reading a null manager.
        if (masterManager == null)
            random_car = true;

        if (random_car)
        {
            // Integer Random.Range excludes its upper bound, so with Count 3 this yields 0, 1 or 2.
            part_back = Random.Range(0, car_back.Count);
            part_front = Random.Range(0, car_front.Count);
            part_midle = Random.Range(0, car_midle.Count);
            part_base = Random.Range(0, car_base.Count);
            // The wheel index is only stored here; no wheel model is swapped in Start, that
            // happens in SetPart.
            part_wheel = Random.Range(0, wheels.Count);
        }
        else
        {
            // Equipped indices are used as given; the range checks below show the first part for
            // any index outside a list.
            PlayerData playerData = masterManager.playerData;
            part_back = playerData.equiped.part_back;
            part_front = playerData.equiped.part_front;
            part_midle = playerData.equiped.part_midle;
            part_base = playerData.equiped.part_base;
            part_wheel = playerData.equiped.wheels;
        }

        if (random_color)
        {
            // Each of the four entries gets its own random indices, so entries can differ in
            // color.
            foreach (Part_Color part_color in colors)
            {
                part_color.alt = Random.Range(0, car_color.Count);
                part_color.alt2 = Random.Range(0, car_color.Count);
                part_color.main = Random.Range(0, base_color.Count);
            }
        }

        // Every alternative is switched off first so only the chosen one per slot remains active.
        foreach (var item in car_back)
        {
            item.SetActive(false);
        }

        foreach (var item in car_front)
        {
            item.SetActive(false);
        }

        foreach (var item in car_midle)
        {
            item.SetActive(false);
        }

        foreach (var item in car_base)
        {
            item.SetActive(false);
        }

        if (car_back.Count > 0)
        {
            if (part_back > -1 && part_back < car_back.Count)
            {
                car_back[part_back].SetActive(true);
            }
            else
            {
                car_back[0].SetActive(true);
            }
        }

        if (car_front.Count > 0)
        {
            if (part_front > -1 && part_front < car_front.Count)
            {
                car_front[part_front].SetActive(true);
            }
            else
            {
                car_front[0].SetActive(true);
            }
        }

        if (car_midle.Count > 0)
        {
            if (part_midle > -1 && part_midle < car_midle.Count)
            {
                car_midle[part_midle].SetActive(true);
            }
            else
            {
                car_midle[0].SetActive(true);
            }
        }

        // Start requires car_base to hold at least one part: unlike the other slots, this one has
        // no Count check.
        if (part_base > -1 && part_base < car_base.Count)
        {
            car_base[part_base].SetActive(true);
        }
        else
        {
            car_base[0].SetActive(true);
        }

        RefreshColors();

        if (set_backup)
        {
            set_backup = false;
            b_colors = new List<Part_Color>();
            b_colors.Add(new Part_Color());
            b_colors.Add(new Part_Color());
            b_colors.Add(new Part_Color());
            b_colors.Add(new Part_Color());
            // Fields are copied one by one into new objects, so the backup holds values rather
            // than references to the live entries.
            for (int i = 0; i < b_colors.Count; i++)
            {
                b_colors[i].alt = colors[i].alt;
                b_colors[i].alt2 = colors[i].alt2;
                b_colors[i].main = colors[i].main;
            }

            b_part_back = part_back;
            b_part_front = part_front;
            b_part_base = part_base;
            b_part_midle = part_midle;
            b_part_wheel = part_wheel;
        }
    }

    public void RefreshColors()
    {
    }

    /// <summary>
    /// Each argument left at -1 keeps that slot unchanged. For a body slot, all alternatives are
    /// hidden and the given one is shown. An index outside the list makes the list indexer throw,
    /// and the catch then shows the first part and stores 0. Example: with three front parts,
    /// SetPart(5) hides all three, shows front part 0 and sets part_front to 0.
    /// </summary>
    public void SetPart(int p_part_front = -1, int p_part_back = -1, int p_part_midle = -1, int p_part_base = -1, int p_part_wheel = -1)
    {
        // Both random flags are cleared, since the look is now set explicitly.
        random_car = false;
        random_color = false;
        if (p_part_front != -1)
        {
            foreach (var item in car_front)
            {
                item.SetActive(false);
            }
            part_front = p_part_front;
            if (car_front.Count > 0)
            {
                try
                {
                    car_front[part_front].SetActive(true);
                }
                catch
                {
                    car_front[0].SetActive(true);
                    part_front = 0;
                }
            }
        }

        if (p_part_back != -1)
        {
            foreach (var item in car_back)
            {
                item.SetActive(false);
            }
            part_back = p_part_back;
            if (car_back.Count > 0)
            {
                try
                {
                    car_back[part_back].SetActive(true);
                }
                catch
                {
                    car_back[0].SetActive(true);
                    part_back = 0;
                }
            }
        }

        if (p_part_midle != -1)
        {
            foreach (var item in car_midle)
            {
                item.SetActive(false);
            }
            part_midle = p_part_midle;
            if (car_midle.Count > 0)
            {
                try
                {
                    car_midle[part_midle].SetActive(true);
                }
                catch
                {
                    car_midle[0].SetActive(true);
                    part_midle = 0;
                }
            }
        }

        if (p_part_base != -1)
        {
            foreach (var item in car_base)
            {
                item.SetActive(false);
            }
            part_base = p_part_base;
            // The base slot goes straight to the indexer without a Count check, so its fallback
            // relies on car_base having a first part.
            try
            {
                car_base[part_base].SetActive(true);
            }
            catch
            {
                car_base[0].SetActive(true);
                part_base = 0;
            }
        }

        if (p_part_wheel != -1)
        {
            // A wheel index at or above wheels.Count leaves the wheel models as they are, but
            // part_wheel is still set below.
            if (wheels.Count > 0 && p_part_wheel < wheels.Count)
            {
                if(GetComponent<ArcadeCar>() != null)
                {
                    foreach (var axle in GetComponent<ArcadeCar>().axles)
                    {
                        // Destroy is deferred to the end of the frame, so the old visuals' parent
                        // can still be read on the next lines to place the new instances.
                        Destroy(axle.wheelVisualLeft);
                        Destroy(axle.wheelVisualRight);
                        axle.wheelVisualLeft = Instantiate(wheels[p_part_wheel], axle.wheelVisualLeft.transform.parent.transform);
                        axle.wheelVisualRight = Instantiate(wheels[p_part_wheel], axle.wheelVisualRight.transform.parent.transform);
                        axle.wheelVisualLeft.SetActive(true);
                        axle.wheelVisualRight.SetActive(true);
                    }
                }
                else
                {
                    // Without an ArcadeCar, each mount in wheel_base gets the model as a child.
                    // Its old children are removed and its own mesh is hidden, so only the new
                    // model shows.
                    foreach (var wheel in wheel_base)
                    {
                        foreach(Transform child in wheel.transform)
                        {
                            Destroy(child.gameObject);
                        }
                        GameObject visual = Instantiate(wheels[p_part_wheel], wheel.transform);
                        // Scale and position are reset so the model sits at the mount's origin at
                        // the mount's scale.
                        visual.transform.localScale = Vector3.one;
                        visual.transform.localPosition = Vector3.zero;
                        visual.SetActive(true);
                        wheel.GetComponent<MeshRenderer>().enabled = false;
                    }
                }
            }
            part_wheel = p_part_wheel;
        }
    }

    /// <summary>
    /// Reapplies the indices from the first Start or the latest SavePart through SetPart, which
    /// also clears both random flags.
    /// </summary>
    public void RestorePart()
    {
        SetPart(b_part_front, b_part_back, b_part_midle, b_part_base, b_part_wheel);
    }

    /// <summary>
    /// Only part indices are saved; b_colors stays as Start copied it.
    /// </summary>
    public void SavePart()
    {
        b_part_front = part_front;
        b_part_back = part_back;
        b_part_midle = part_midle;
        b_part_base = part_base;
        b_part_wheel = part_wheel;
    }

    /// <summary>
    /// With part -1, the given channels are written to all four color entries; any other part
    /// writes only that entry, and only when it is below colors.Count. A channel left at -1 keeps
    /// its value. Example: SetColor(2, 5) sets colors[2].main to 5 and leaves alt and alt2 as they
    /// were. RefreshColors runs after either path.
    /// </summary>
    public void SetColor(int part = -1, int color_base = -1, int color_alt = -1, int color_alt2 = -1)
    {
        random_color = false;
        random_car = false;
        if (part == -1)
        {
            for (int i = 0; i < colors.Count; i++)
            {
                if (color_base != -1)
                {
                    colors[i].main = color_base;
                }

                if (color_alt != -1)
                {
                    colors[i].alt = color_alt;
                }

                if (color_alt2 != -1)
                {
                    colors[i].alt2 = color_alt2;
                }
            }
            RefreshColors();
            return;
        }

        if (part < colors.Count)
        {
            if (color_base != -1)
            {
                colors[part].main = color_base;
            }

            if (color_alt != -1)
            {
                colors[part].alt = color_alt;
            }

            if (color_alt2 != -1)
            {
                colors[part].alt2 = color_alt2;
            }
        }
        RefreshColors();
    }

    /// <summary>
    /// Copies the equipped indices into the part fields only; no object is activated or hidden
    /// here, so nothing shown changes.
    /// </summary>
    public void SetParts()
    {
        MasterManager masterManager = FindObjectOfType<MasterManager>();
        if (masterManager != null)
        {
            Debug.Log("Setting player parts");
            PlayerData playerData = masterManager.playerData;
            part_back = playerData.equiped.part_back;
            part_front = playerData.equiped.part_front;
            part_midle = playerData.equiped.part_midle;
            part_base = playerData.equiped.part_base;
            part_wheel = playerData.equiped.wheels;
        }
    }

    /// <summary>
    /// True only when all five slot indices equal the equipped set, with the wheel index compared
    /// against equip.wheels.
    /// </summary>
    public bool isSet(Equip equip)
    {
        return (equip.part_back == part_back &&
            equip.part_base == part_base &&
            equip.part_front == part_front &&
            equip.part_midle == part_midle &&
            equip.wheels == part_wheel);
    }

    public void RestoreColor()
    {
    }
}
