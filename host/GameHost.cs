// The start: plays Unity's part. It registers the scenes, loads the first scene ("Startup" unless
// told another), runs the frame loop and reads a player's clicks and keys as lines of text.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class GameHost
{
    /// <summary>
    /// Resets the engine and registers the three scene builders. LoadScene then gets one of the
    /// registered names, and the engine is advanced by 1, the same measure the wait command passes.
    /// </summary>
    public static void Boot(string scene = "Startup")
    {
        Engine.Reset();
        Scenes.Register();
        SceneManager.LoadScene(scene);
        Engine.Run(1f);
    }

    public static void Execute(string line)
    {
        // Splits the line into the command word and everything after it, so "Foo.Bar a b" gives
        // the argument "a b". Blank lines and lines starting with # do nothing.
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return;
        }
        string argument = words.Length > 1 ? words[1] : null;
        switch (words[0])
        {
            // show and wait return early. Every other command is followed by one Engine.Step, so
            // its effect is processed before the next line is read.
            case "show":
                Show();
                return;
            case "wait":
                // Parsed with the invariant culture, so "0.5" reads the same on any locale. A
                // missing argument makes float.Parse throw.
                Engine.Run(float.Parse(argument, CultureInfo.InvariantCulture));
                return;
            case "press":
            case "release":
                // Key names must match a KeyCode member exactly, as in "press Space". press sets
                // the key down and release sets it up.
                Input.SetKey(Enum.Parse<KeyCode>(argument), words[0] == "press");
                break;
            case "scene":
                SceneManager.LoadScene(argument);
                break;
            default:
                // Any other word is taken as a component call of the form Type.Method or
                // Type[index].Method.
                Call(words[0], argument);
                break;
        }
        Engine.Step();
    }

    /// <summary>
    /// Prints the active scene's name, then one line for each Text, Slider, Toggle or Dropdown
    /// found, in the order FindObjectsOfType returns them. Other components are skipped.
    /// </summary>
    static void Show()
    {
        Console.WriteLine("== " + SceneManager.GetActiveScene().name);
        foreach (Component c in UnityEngine.Object.FindObjectsOfType<Component>())
        {
            if (c is Text text)
            {
                Console.WriteLine(c.name + ": " + text.text);
            }
            else if (c is Slider slider)
            {
                Console.WriteLine(c.name + ": " + slider.value.ToString(CultureInfo.InvariantCulture));
            }
            else if (c is Toggle toggle)
            {
                Console.WriteLine(c.name + ": " + toggle.isOn);
            }
            else if (c is Dropdown dropdown)
            {
                // Prints the selected index and its option text. An index outside the options
                // prints the index with nothing after it.
                Console.WriteLine(c.name + ": " + dropdown.value + " " + dropdown.options.ElementAtOrDefault(dropdown.value)?.text);
            }
        }
    }

    static void Call(string target, string argument)
    {
        int dot = target.LastIndexOf('.');
        string typeName = target.Substring(0, dot);
        string methodName = target.Substring(dot + 1);
        int index = 0;
        // For "GarageSegment[1]" the bracket is at 13 and the length is 16, so Substring(14, 1)
        // yields "1". Without brackets the index stays 0, the first match.
        int bracket = typeName.IndexOf('[');
        if (bracket >= 0)
        {
            index = int.Parse(typeName.Substring(bracket + 1, typeName.Length - bracket - 2));
            typeName = typeName.Substring(0, bracket);
        }
        // Only types deriving from Component are accepted, looked up by the name Assembly.GetType
        // expects. The first loaded assembly holding such a type wins.
        Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null && typeof(Component).IsAssignableFrom(t));
        // An unknown type gives an empty array, so the index check reports it and type is never
        // used while null.
        Component[] found = type == null ? new Component[0] : UnityEngine.Object.FindObjectsOfType<Component>().Where(type.IsInstanceOfType).ToArray();
        if (index >= found.Length)
        {
            Console.WriteLine("No active " + typeName + "[" + index + "]");
            return;
        }
        // Prefers a method taking one parameter when an argument is given, or none when it is not.
        // Failing that, it takes one whose parameters are all optional, so a parameterless method
        // also matches a call with an argument and ignores it.
        MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == (argument == null ? 0 : 1))
            ?? type.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name == methodName && m.GetParameters().All(p => p.IsOptional));
        if (method == null)
        {
            Console.WriteLine("No method " + target);
            return;
        }
        // With no argument, each parameter gets its declared default. With one, the same text is
        // converted for every parameter.
        object[] arguments = method.GetParameters().Select(p => argument == null ? p.DefaultValue : Convert(argument, p.ParameterType)).ToArray();
        try
        {
            // Reflection wraps what the method throws; logging the inner exception shows the
            // method's own error and keeps the command loop going.
            method.Invoke(found[index], arguments);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
    }

    static object Convert(string value, Type type)
    {
        if (type.IsEnum)
        {
            return Enum.Parse(type, value, true);
        }
        if (typeof(Component).IsAssignableFrom(type))
        {
            // Component parameters get a new control named after the text and filled from it. For
            // example, "GameData.ScaleChange 3" passes a Slider whose value is 3.
            GameObject holder = Engine.Prefab(new GameObject(value));
            Component control = holder.AddComponent(type);
            switch (control)
            {
                case Text text:
                    text.text = value;
                    break;
                case Slider slider:
                    // The range is widened first because a Slider clamps its value into
                    // minValue..maxValue, which would otherwise cap it at 1.
                    slider.minValue = float.MinValue;
                    slider.maxValue = float.MaxValue;
                    slider.value = float.Parse(value, CultureInfo.InvariantCulture);
                    break;
                case Toggle toggle:
                    toggle.isOn = bool.Parse(value);
                    break;
                case Dropdown dropdown:
                    dropdown.value = int.Parse(value);
                    break;
            }
            return control;
        }
        // Everything else goes through ChangeType with the invariant culture, e.g. "42" for an int
        // parameter.
        return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }
}
