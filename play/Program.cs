using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using TMPro;
using UnityEngine;

/// <summary>
/// The start: builds the scene, then reads the player's commands, one a line, and prints after
/// each the log lines, the sounds played and the visible texts that changed.
/// </summary>
public static class Program
{
    public static void Main()
    {
        System.Console.OutputEncoding = Encoding.UTF8;
        System.Console.Write(Commands.Start());

        string line;
        while (!Host.QuitRequested && (line = System.Console.ReadLine()) != null)
        {
            if (System.Console.IsInputRedirected)
                System.Console.WriteLine("> " + line);

            try
            {
                System.Console.Write(Commands.Run(line));
            }
            catch (System.Exception exception)
            {
                System.Console.WriteLine("Ошибка: " + exception);
            }
        }
    }
}

/// <summary>
/// The engine's part for this game: the frames and the player's input.
/// </summary>
public static class Commands
{
    public const float FrameTime = 0.02f;

    static Dictionary<TMP_Text, string> shown = new Dictionary<TMP_Text, string>();
    static string cameraShown;

    public static string Start()
    {
        Host.SetScene(Scene.Build);
        Host.LoadScene();
        Host.SetMouse(Screen.width / 2f, Screen.height / 2f);
        shown.Clear();
        Host.Frame(FrameTime);
        return Output();
    }

    public static string Run(string line)
    {
        string[] words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
            return "";

        switch (words[0])
        {
            case "press":
                if (!Press(words[1]))
                    return "Нет активного компонента для " + words[1] + "\n";
                break;
            case "point":
                bool numbered = int.TryParse(words[words.Length - 1], out int index);
                string tag = string.Join(' ', words.Skip(1).Take(words.Length - (numbered ? 2 : 1)));
                Host.Pointer = tag == "none" ? null : Tagged(tag, numbered ? index : 0);
                if (tag != "none" && Host.Pointer == null)
                    return "Нет такого объекта: " + tag + "\n";
                break;
            case "click":
                Host.Click();
                break;
            case "right":
                Host.SetRightButton(words[1] == "on");
                break;
            case "mouse":
                Host.SetMouse(Number(words[1]), Number(words[2]));
                break;
            case "scroll":
                Host.Scroll(Number(words[1]));
                break;
            case "key":
                Host.PressKey(System.Enum.Parse<KeyCode>(words[1], true));
                break;
            case "wait":
                Wait(Number(words[1]));
                return Output();
            default:
                return "Неизвестная команда: " + words[0] + "\n";
        }

        Camera camera = Camera.main;
        Host.Frame(FrameTime);
        // A scene loaded at the end of the frame starts on the next one, before any input.
        if (Camera.main != camera)
            Host.Frame(FrameTime);
        return Output();
    }

    /// <summary>
    /// Runs frames for that many seconds, no faster than real time, so the world generation
    /// thread keeps pace with the frames.
    /// </summary>
    public static void Wait(float seconds)
    {
        Stopwatch clock = Stopwatch.StartNew();
        int frames = Mathf.RoundToInt(seconds / FrameTime);
        for (int i = 0; i < frames; i++)
        {
            int ahead = (int)(i * FrameTime * 1000 - clock.ElapsedMilliseconds);
            if (ahead > 0)
                System.Threading.Thread.Sleep(ahead);
            Host.Frame(FrameTime);
        }
    }

    /// <summary>
    /// A button or an animation event: the public method of the first active component of that type.
    /// </summary>
    static bool Press(string target)
    {
        int dot = target.LastIndexOf('.');
        System.Type type = typeof(Global).Assembly.GetType(target.Substring(0, dot));
        MethodInfo method = type?.GetMethod(target.Substring(dot + 1), BindingFlags.Public | BindingFlags.Instance, System.Type.EmptyTypes);
        Component component = type == null ? null : Host.SceneObjects.Where(x => x.activeInHierarchy).Select(x => x.GetComponent(type)).FirstOrDefault(x => x != null);
        if (method == null || component == null)
            return false;

        try
        {
            method.Invoke(component, null);
        }
        catch (TargetInvocationException exception)
        {
            ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
        }
        return true;
    }

    static GameObject Tagged(string tag, int index)
    {
        return Host.SceneObjects.Where(x => x.activeInHierarchy && x.tag == tag).ElementAtOrDefault(index);
    }

    static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    static string Output()
    {
        StringBuilder text = new StringBuilder();
        foreach (string log in Host.TakeLog())
            text.AppendLine(log);
        foreach (string played in Host.TakePlayed())
            text.AppendLine("♪ " + played);

        Dictionary<TMP_Text, string> visible = new Dictionary<TMP_Text, string>();
        foreach (GameObject go in Host.SceneObjects)
        {
            TMP_Text label = go.activeInHierarchy ? go.GetComponent<TMP_Text>() : null;
            if (label == null || !label.enabled)
                continue;

            visible[label] = label.text;
            if (!string.IsNullOrEmpty(label.text) && (!shown.TryGetValue(label, out string old) || old != label.text))
                text.AppendLine(go.name + ": " + label.text.Replace("\n", " | "));
        }
        shown = visible;

        Transform view = Camera.main.transform;
        string camera = string.Format(CultureInfo.InvariantCulture, "Камера: ({0:0.#}, {1:0.#}, {2:0.#}), поворот {3:0.#}", view.position.x, view.position.y, view.position.z, view.eulerAngles.y);
        if (camera != cameraShown)
            text.AppendLine(camera);
        cameraShown = camera;
        return text.ToString();
    }
}
