using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the key bindings list: the action's name, its keyboard and gamepad bindings, and a
/// button to rebind each.
/// </summary>
public class UI_Controls : MonoBehaviour
{
    public Text control_name;
    public Text control_keyboard;
    public Text control_gamepad;
    public Button change_keyboard;
    public Button change_gamepad;
}
