// The start: a console host that plays the part of the engine's player. It makes the kept objects, loads the
// menu and reads commands from standard input (see README).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Runs one command per input line until input ends or quit is read; both ways end in
    /// Driver.Quit.
    /// </summary>
    public static void Main()
    {
        // Start has to come first: every command acts on the objects it builds and the menu it
        // loads.
        Start();
        string line;
        while ((line = Console.ReadLine()) != null && Run(line))
        {
        }
        Driver.Quit();
    }

    // the objects kept across scenes, woken together as a scene's are, then the menu
    public static void Start()
    {
        // Builders are registered first because LoadScene, both here and in the scripts, names
        // scenes by these strings.
        Scenes.Register();
        Driver.Build(() =>
        {
            GameObject inApp = new GameObject("InAppPurchase");
            InAppPurchase_Manager manager = inApp.AddComponent<InAppPurchase_Manager>();
            inApp.AddComponent<InAppPurchase>();
            inApp.AddComponent<SaveGames>();
            // The reference that an inspector field would hold is set by hand, on the same object
            // as the manager.
            manager.am = inApp.AddComponent<Achievement_Manager>();
            GameObject canvas = new GameObject("LoadingScreenCanvas");
            // Loadingscreens.Awake reads fadeScreen.alpha as its first fade target, so the field
            // is filled here, before Build wakes the objects.
            canvas.AddComponent<Loadingscreens>().fadeScreen = Scenes.Child(canvas, "FadeScreen").AddComponent<CanvasGroup>();
            new GameObject("Analytics_Holder").AddComponent<Analytics_Holder>();
        });
        SceneManager.LoadScene("MenuScene");
        // Unity carries out a LoadScene on the next frame, so one frame runs before the first
        // command is read.
        Driver.Frame();
    }

    // one command; false when it quits
    public static bool Run(string command)
    {
        // The line is split into at most two parts: "wait 0.5" gives "wait" and "0.5", the rest of
        // a longer line stays one argument, and a blank line gives no words.
        string[] words = command.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? words[1] : null;
        switch (words.FirstOrDefault())
        {
            // An empty line does nothing and keeps the loop going.
            case null:
                break;
            case "wait":
                // The invariant culture makes a dot the decimal mark whatever the locale.
                Driver.Run(double.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "tap":
                Driver.Tap();
                break;
            case "escape":
                Driver.Escape();
                break;
            case "pause":
                Driver.Pause(true);
                break;
            case "resume":
                Driver.Pause(false);
                break;
            case "show":
                Show();
                break;
            case "quit":
                return false;
            default:
                // Any other first word is taken as a method name, with the rest of the line as its
                // argument.
                Call(words[0], arg);
                break;
        }
        return true;
    }

    // a button press or a slider's value: the public method of the first active component that has it
    static void Call(string name, string arg)
    {
        // Objects are searched in Driver.Objects order, so if two active components share the
        // method name, only the first one found is called.
        foreach (MonoBehaviour c in Driver.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<MonoBehaviour>()))
        {
            // Methods declared in Driver's assembly never match, inherited ones included.
            MethodInfo m = c.GetType().GetMethods().FirstOrDefault(x => x.Name == name && x.DeclaringType.Assembly != typeof(Driver).Assembly);
            if (m == null)
            {
                continue;
            }
            try
            {
                // Each parameter gets the same text converted to its type: "-20" becomes -20f for
                // a float, a method with no parameters ignores the text, and a missing argument
                // for a value-type parameter throws, which is logged below.
                object[] args = m.GetParameters().Select(p => Convert.ChangeType(arg, p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                m.Invoke(c, args);
            }
            catch (Exception e)
            {
                // Invoke wraps exceptions thrown by the method itself in a
                // TargetInvocationException, so the inner one is logged.
                Debug.LogError(e is TargetInvocationException ? e.InnerException : e);
            }
            // A failed call still ends the search.
            return;
        }
        Console.WriteLine("Kein aktives Objekt hat " + name);
    }

    /// <summary>
    /// Prints one line per active object: its name, then a part for each text, slider, image and
    /// canvas group it has, and its local position unless that is zero.
    /// </summary>
    static void Show()
    {
        foreach (GameObject o in Driver.Objects.Where(o => o.activeInHierarchy))
        {
            string line = o.name;
            Text text = o.GetComponent<Text>();
            Slider slider = o.GetComponent<Slider>();
            Image image = o.GetComponent<Image>();
            CanvasGroup group = o.GetComponent<CanvasGroup>();
            Vector2 position = o.transform.localPosition;
            if (text != null)
            {
                // Line breaks are escaped so each object stays on one output line.
                line += " | Text \"" + text.text.Replace("\n", "\\n") + "\"";
            }
            if (slider != null)
            {
                line += " | Slider " + Number(slider.value) + " (" + Number(slider.minValue) + ".." + Number(slider.maxValue) + ")";
            }
            if (image != null)
            {
                line += " | Image " + (image.sprite == null ? "-" : image.sprite.name);
            }
            if (group != null)
            {
                line += " | Alpha " + Number(group.alpha);
            }
            if (position.x != 0 || position.y != 0)
            {
                line += " | Position " + Number(position.x) + ", " + Number(position.y);
            }
            Console.WriteLine(line);
        }
    }

    /// <summary>
    /// Gives at most two decimals with no trailing zeros: 0.5 gives "0.5", 1 gives "1" and -79.996
    /// gives "-80".
    /// </summary>
    static string Number(float f)
    {
        return f.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
