/*
 * Drives the game from text commands. Boot builds and starts the registered scenes. Run turns each
 * command into a click, key press, touch, wait or text dump of the screen, and most commands then
 * step the engine once. Log messages and the quit notice go to Out, and HasQuit tells the caller
 * when to stop reading commands.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>The host: runs the game at 60 frames a second, plays a player's commands and writes the log to Out.</summary>
public static class Game
{
    /// <summary>
    /// Can be replaced so the log goes somewhere other than the console.
    /// </summary>
    public static TextWriter Out = Console.Out;
    public static bool HasQuit;

    /// <summary>Starts the game; a fresh install also forgets the saved PlayerPrefs.</summary>
    public static void Boot(bool freshInstall = true)
    {
        // Invariant culture makes float.Parse read "0.5" and the :0.# formats print a dot on any
        // machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset(freshInstall);
        HasQuit = false;
        Application.logMessageReceived = (message, stackTrace, type) => Out.WriteLine(message);
        Application.quitting = () =>
        {
            HasQuit = true;
            Out.WriteLine("Application quit");
        };
        // Scenes must be registered before LoadScene(0), which loads the first one registered,
        // Boot.
        Scenes.Register();
        SceneManager.LoadScene(0);
        Engine.Step();
    }

    public static void Run(string command)
    {
        // An empty command leaves words[0] as "", which falls through to the help text.
        var words = command.Trim().Split(' ');
        var argument = string.Join(" ", words.Skip(1));
        switch (words[0])
        {
            case "click": Click(argument); break;
            case "key": Engine.PressKey(Enum.Parse<KeyCode>(argument)); break;
            case "load":
                // As the editor plays a scene: once the game has started and no fade is running.
                while (SceneLoader.GetActiveSceneName() == "Boot" || Container.Get<FadeController>().IsEnabled) Engine.Step();
                SceneManager.LoadScene(argument);
                break;
            case "wait": Engine.Run(float.Parse(argument)); return;
            case "show": Show(); return;
            // Holds the mouse down at X Y for one step plus the optional seconds, then releases
            // it; for example, "touch 1 2 0.5" presses, steps, runs half a second and releases.
            case "touch":
                var position = new Vector2(float.Parse(words[1]), float.Parse(words[2]));
                Engine.SetMouse(true, position);
                Engine.Step();
                Engine.Run(words.Length > 3 ? float.Parse(words[3]) : 0f);
                Engine.SetMouse(false, position);
                break;
            default:
                Out.WriteLine("Commands: click TEXT, key NAME, touch X Y [SECONDS], wait SECONDS, load SCENE, show");
                return;
        }
        // Every command except wait, show and unknown ones, which return above, ends with one more
        // step.
        Engine.Step();
    }

    /// <summary>Presses the active, interactable button or toggle with that label.</summary>
    private static void Click(string label)
    {
        // Only the first interactable Selectable whose child Text matches exactly is used, and a
        // toggle is flipped rather than clicked.
        var target = Object.FindObjectsOfType<Selectable>().FirstOrDefault(s => s.interactable && s.GetComponentInChildren<Text>().text == label);
        if (target is Button button) button.onClick.Invoke();
        else if (target is Toggle toggle) toggle.isOn = !toggle.isOn;
        else Out.WriteLine("Nothing to click: " + label);
    }

    /// <summary>The active scene and the screen as text.</summary>
    private static void Show()
    {
        Out.WriteLine("Scene: " + SceneManager.GetActiveScene().name);
        foreach (var label in GUI.labels) Out.WriteLine(label.text);
        foreach (var o in Object.FindObjectsOfType<Transform>().Select(t => t.gameObject))
        {
            var text = o.GetComponentInChildren<Text>()?.text;
            var sprite = o.GetComponent<Image>()?.sprite;
            // Buttons print as [label] plus their sprite name, and toggles print as [x] or [ ]. A
            // lone Text prints only when its parent is not a Selectable, so button labels aren't
            // repeated. Cells print their health, such as 62.5 or 100.
            if (o.GetComponent<Button>() != null) Out.WriteLine($"[{text}]" + (sprite == null ? "" : $" ({sprite.name})"));
            else if (o.GetComponent<Toggle>() is Toggle toggle) Out.WriteLine($"[{(toggle.isOn ? "x" : " ")}] {text}");
            else if (o.GetComponent<Text>() is Text alone && o.transform.parent.GetComponent<Selectable>() == null) Out.WriteLine(alone.text);
            else if (o.GetComponent<BaseCell>() is BaseCell cell) Out.WriteLine($"{o.name}: " + (cell.IsCaptured ? "captured" : $"health {cell.Health:0.#}"));
        }
        if (Container.Get<LevelController>().IsLevelActive)
            Out.WriteLine($"Virus health {Container.Get<Virus>().CurrentHealth:0.#} / {Container.Get<Virus>().MaxHealth:0.#}");
        // Counts instantiated copies that are not buttons or toggles by name, for example "Virus
        // Missile(Clone) x3".
        foreach (var copies in Object.FindObjectsOfType<Transform>().Where(t => t.name.EndsWith("(Clone)") && t.GetComponent<Selectable>() == null).GroupBy(t => t.name))
            Out.WriteLine($"{copies.Key} x{copies.Count()}");
    }
}
