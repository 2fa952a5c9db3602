// The Unity player's part: registers the scenes, starts at Title (or the scene named), runs frames
// and passes on a user's input, one command a line from standard input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        // Set before any scene loads, so CachingLoad's cache file goes under the user's local
        // application data folder, which GetFolderPath creates if it is missing.
        Application.persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Jalbevik");
        Scenes.Register();
        // When given, the first argument names the start scene; it must be a name that
        // Scenes.Register added.
        SceneManager.LoadSceneAsync(args.Length > 0 ? args[0] : "Title");
        PlayerLoop.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // A command that throws prints the exception's message, and the loop goes on to the
            // next line. A command can throw when it is missing a word or has a number that won't
            // parse.
            try { Run(line); }
            catch (Exception e) { Console.WriteLine("Could not do that: " + e.Message); }
        }
    }

    // One command; any but wait and show is followed by a frame.
    public static void Run(string line)
    {
        // Runs of spaces count as one separator. rest is every word after the first, so "gui Start
        // game" passes "Start game" to GUILayout.Click.
        string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        string rest = string.Join(" ", words.Skip(1));
        if (words.Length == 0) return;
        if (words[0] == "wait") { PlayerLoop.Run(Number(words[1])); return; }
        if (words[0] == "show") { Show(); return; }
        if (words[0] == "touch") Input.AddTouch(TouchPhase.Began);
        else if (words[0] == "gui") GUILayout.Click(rest);
        else
        {
            // GameObject.Find only finds active objects. An object built inactive, such as
            // EndDialogWindow, can't be a target until something shows it.
            GameObject target = GameObject.Find(words[1]);
            if (target == null) { Console.WriteLine("No active object " + words[1]); return; }
            if (words[0] == "click") target.GetComponent<Button>().Click();
            else if (words[0] == "slide") target.GetComponent<Slider>().value = Number(words[2]);
            else if (words[0] == "toggle") target.GetComponent<Toggle>().isOn = !target.GetComponent<Toggle>().isOn;
            else if (words[0] == "rotate") target.transform.rotation = Quaternion.Euler(Number(words[2]), Number(words[3]), Number(words[4]));
            else if (words[0] == "move") target.transform.position = new Vector3(Number(words[2]), Number(words[3]), Number(words[4]));
            else if (words[0] == "state") target.GetComponent<Animator>().EnterState(string.Join(" ", words.Skip(2)));
            else if (words[0] == "select") target.SendMessage("OnDrawGizmosSelected");
            else { Console.WriteLine("Unknown command " + words[0]); return; }
        }
        PlayerLoop.Frame();
    }

    /// <summary>
    /// The invariant culture reads "0.5" the same on any locale; text that isn't a number throws.
    /// </summary>
    static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

    static void Show()
    {
        // Prints one line per active object: its name, then the ToString of each component whose
        // text isn't empty, joined by "; ".
        foreach (var o in PlayerLoop.Objects.Where(o => o.activeInHierarchy))
            Console.WriteLine(string.Join("; ", new[] { o.name }.Concat(o.GetComponents<Component>().Select(c => c.ToString()).Where(s => s != ""))));
        if (GUILayout.Controls.Count > 0) Console.WriteLine("GUI: " + string.Join(" | ", GUILayout.Controls));
    }
}
