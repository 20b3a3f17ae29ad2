// The car models, as the car prefabs hold them: a CarCustomization with blank placeholder parts
// (8 front, 8 back, 8 middle, 24 base, 16 wheels), four wheel anchors and an effects object. Cars 0, 4
// and 5 are original: base-only, with no front, back or middle parts. The last car is premium.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    public const int car_count = 18;

    static List<GameObject> Parts(string kind, int count, Transform parent)
    {
        List<GameObject> parts = new List<GameObject>();
        for (int i = 0; i < count; i++)
        {
            parts.Add(Node(kind + " " + i, parent));
        }
        return parts;
    }

    public static CarCustomization CarModel(int car_id, Transform parent)
    {
        GameObject car = Node("car " + car_id, parent);
        CarCustomization model = car.AddComponent<CarCustomization>();
        model.original = car_id == 0 || car_id == 4 || car_id == 5;
        model.premium = car_id == car_count - 1;
        int parts = model.original ? 0 : 8;
        model.car_front = Parts("front", parts, car.transform);
        model.car_back = Parts("back", parts, car.transform);
        model.car_midle = Parts("middle", parts, car.transform);
        model.car_base = Parts("base", 24, car.transform);
        model.wheels = new List<GameObject>();
        foreach (GameObject wheel in Parts("wheel", 16, null))
        {
            model.wheels.Add(Engine.Prefab(wheel));
        }
        model.wheel_base = Parts("wheel anchor", 4, car.transform);
        foreach (GameObject anchor in model.wheel_base)
        {
            anchor.AddComponent<MeshRenderer>();
        }
        model.effects = Node("effects", car.transform);
        model.car_color = new List<Color> { Color.red, Color.yellow, Color.green };
        model.base_color = new List<Color> { Color.red, Color.yellow, Color.green };
        return model;
    }
}
