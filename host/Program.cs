using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The start: registers the two scenes, loads scene 0, then reads commands, one a line:
/// "wait SECONDS", "click NAME", "quit". After each command it prints the screen.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            Console.Write(Run(line.Trim()));
    }

    public static void Start()
    {
        Engine.Reset();
        Engine.scenes = new Action[] { Scenes.Splash, Scenes.Game };
        Engine.LoadScene(0);
    }

    /// <summary>Runs one command and returns what it says, followed by the screen.</summary>
    public static string Run(string command)
    {
        StringBuilder output = new StringBuilder();
        if (command.StartsWith("wait ") && float.TryParse(command.Substring(5), NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
        {
            for (int i = 0; i < Math.Round(seconds * 60); i++)
                Engine.Frame(1f / 60f);
        }
        else if (command.StartsWith("click "))
        {
            output.AppendLine(Click(command.Substring(6)));
        }
        else
        {
            output.AppendLine("commands: wait SECONDS, click NAME, quit");
        }
        return output.Append(Screen()).ToString();
    }

    /// <summary>Clicks a button that is on screen as the EventSystem does: it is selected, then its listeners run.</summary>
    static string Click(string name)
    {
        Button button = UnityEngine.Object.FindObjectsOfType<Button>(true).FirstOrDefault(b => b.gameObject.name == name);
        if (button == null)
            return "no button " + name;
        if (!OnScreen(button.gameObject))
            return name + " is hidden";
        EventSystem.current.SetSelectedGameObject(button.gameObject);
        button.onClick.Invoke();
        return "clicked " + name;
    }

    /// <summary>Active, and not inside a panel that waits off screen.</summary>
    static bool OnScreen(GameObject go)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
            if (t is RectTransform rect && rect.offsetMin.x >= UnityEngine.Screen.width)
                return false;
        return go.activeInHierarchy;
    }

    static string Screen()
    {
        StringBuilder screen = new StringBuilder();
        screen.AppendLine("--- scene " + Engine.loadedScene);
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.text.Length > 0 && OnScreen(t.gameObject)))
            screen.AppendLine(text.gameObject.name + ": " + text.text);
        foreach (Image bar in UnityEngine.Object.FindObjectsOfType<Image>().Where(i => i.type == Image.Type.Filled && OnScreen(i.gameObject)))
            screen.AppendLine(bar.gameObject.name + ": " + (int)(bar.fillAmount * 100) + "%");
        GameObject ball = GameObject.Find("Ball");
        if (ball != null)
            screen.AppendLine("ball " + ball.transform.position);
        foreach (GameObject trap in GameObject.FindGameObjectsWithTag("Obstacle").Where(t => t.GetComponent<Renderer>().enabled))
            screen.AppendLine("trap " + trap.transform.position);
        string[] buttons = UnityEngine.Object.FindObjectsOfType<Button>().Where(b => OnScreen(b.gameObject)).Select(b => b.gameObject.name).ToArray();
        if (buttons.Length > 0)
            screen.AppendLine("buttons: " + string.Join(", ", buttons));
        return screen.ToString();
    }
}
