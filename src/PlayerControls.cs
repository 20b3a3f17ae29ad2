/*
 * Builds and runs the controls settings screen. It creates the input action set on enable, applies
 * bindings saved in PlayerPrefs, and fills a container with one UI_Controls row per action,
 * showing its keyboard and gamepad bindings with buttons to replace them. A replace click starts
 * InControl listening, and the next key press redraws the rows after half a second so the new
 * binding appears. Save, load and reset buttons are rewired on every redraw.
 */
using InControl;
using UnityEngine;
using UnityEngine.UI;

public class PlayerControls : MonoBehaviour
{
    [Header("Controls")]
    public PlayerActions playerActions;
    public UI_Controls uic;
    public GameObject uic_holder;

    public Button save;
    public Button load;
    public Button reset;
    public Text change;

    /// <summary>
    /// Set by ChangeSet while a rebind is pending, and cleared by Update on the next key press.
    /// </summary>
    bool replace;

    string saveData;

    void OnEnable()
    {
        // A new set is created on each enable because OnDisable destroys the previous one. Saved
        // bindings are loaded only after the defaults exist, so they replace them.
        playerActions = PlayerActions.CreateWithDefaultBindings();

        LoadBindings();
        ShowBinding();
    }


    void OnDisable()
    {
        // Always dispose the PlayerActionSet when you are done with it.
        playerActions.Destroy();
    }

    public void SaveBindings()
    {
        saveData = playerActions.Save();
        PlayerPrefs.SetString("Bindings", saveData);
    }

    public void ChangeSet()
    {
        change.text = "Replacing key";
        replace = true;
    }

    private void Update()
    {
        if (replace && Input.anyKey)
        {
            // The delay gives InControl time to accept the pressed control before the rows are
            // rebuilt from the action bindings.
            Invoke("ShowBinding", 0.5f);
            replace = false;
            change.text = "Controls";
        }
    }

    public void LoadBindings()
    {
        if (PlayerPrefs.HasKey("Bindings"))
        {
            saveData = PlayerPrefs.GetString("Bindings");
            playerActions.Load(saveData);
        }
    }

    // Make sure to save bindings when closing the app.
    void OnApplicationQuit()
    {
        PlayerPrefs.Save();
    }

    private void ShowBinding()
    {
        Debug.Log("test");
        // Object.Destroy takes effect at the end of the frame. The old rows are removed before the
        // new ones are drawn in the same container.
        foreach (Transform child in uic_holder.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        int bindings = playerActions.Actions.Count;
        for (int i = 0; i < bindings; i++)
        {
            PlayerAction action = playerActions.Actions[i];
            UI_Controls go = Instantiate(uic.gameObject, uic_holder.transform).GetComponent<UI_Controls>();
            string control_name = action.Name;
            go.control_name.text = control_name;
            BindingSource binding = action.Bindings[0];
            string key = binding.DeviceName + ": " + binding.Name;
            go.control_keyboard.text = key;
            // The lambda captures this loop's action, so each row's button replaces that action's
            // own first binding.
            go.change_keyboard.onClick.AddListener(() => action.ListenForBindingReplacing(action.Bindings[0]));
            go.change_keyboard.onClick.AddListener(() => ChangeSet());
            if (action.Bindings.Count > 1)
            {
                binding = action.Bindings[1];
                string gamepad = binding.DeviceName + ": " + binding.Name;
                go.control_gamepad.text = gamepad;
                go.change_gamepad.onClick.AddListener(() => action.ListenForBindingReplacing(action.Bindings[1]));
                go.change_gamepad.onClick.AddListener(() => ChangeSet());
            }
        }

        // Listeners are removed before they are added again because ShowBinding runs on every
        // enable, load, reset and rebind. Otherwise each button would stack up duplicate handlers.
        load.onClick.RemoveAllListeners();
        save.onClick.RemoveAllListeners();
        reset.onClick.RemoveAllListeners();
        load.onClick.AddListener(() => { LoadBindings(); ShowBinding(); });
        save.onClick.AddListener(() => SaveBindings());
        reset.onClick.AddListener(() => { playerActions.Reset(); ShowBinding(); });

        // Forces the layout group to size the new rows this frame instead of the next.
        LayoutRebuilder.ForceRebuildLayoutImmediate(uic_holder.GetComponent<RectTransform>());
    }

    void OnGUI()
    {
    }
}
