// The start: plays Unity's part as host of the game's scripts (boot, frames, typed commands on standard input).
using System;
using System.Globalization;
using Scenes;
using UnityEngine;

internal static class Program
{
    private static int Main()
    {
        Host.Reset();
        GameScenes.Register();
        Host.LoadFirstScene(GameScenes.MainScene);
        Host.Frame();
        string line;
        // The loop stops at the end of input, when the game asks to quit, or when a command
        // returns false; the exit code is 0 in each case.
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # count as comments and run no frame.
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            if (!Run(line))
            {
                break;
            }
        }
        return 0;
    }

    // One command; false ends the program.
    private static bool Run(string line)
    {
        // Only the first space separates the command from its argument, so "slide Volume Slider
        // 0.5" gives the command "slide" and the rest "Volume Slider 0.5".
        int space = line.IndexOf(' ');
        string command = space < 0 ? line : line.Substring(0, space);
        string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
        switch (command)
        {
            case "click":
                return Report(rest.Length > 0 && Host.Click(rest), "clicked " + rest, "no active object to click: " + rest, true);
            case "press":
                return Report(rest.Length > 0 && Host.Press(rest), "pressed " + rest, "unknown action: " + rest, true);
            case "key":
                return Report(Host.Key(rest), "key " + rest, "unknown key: " + rest, true);
            case "slide":
                // The last word is the value and everything before it is the name, so names may
                // hold spaces. The invariant culture means the decimal point is always a dot, as
                // in 0.5.
                return Report(SplitLast(rest, out string slideName, out string slideValue) &&
                              float.TryParse(slideValue, NumberStyles.Float, CultureInfo.InvariantCulture, out float value) &&
                              Host.Slide(slideName, value), "slid " + rest, "cannot slide: " + rest, true);
            case "choose":
                return Report(SplitLast(rest, out string chooseName, out string chooseIndex) &&
                              int.TryParse(chooseIndex, NumberStyles.Integer, CultureInfo.InvariantCulture, out int index) &&
                              Host.Choose(chooseName, index), "chose " + rest, "cannot choose: " + rest, true);
            case "type":
                // Here the first word is the name and everything after it is the typed text, so
                // the text may hold spaces but the name may not.
                string typeName = rest.Split(' ')[0];
                string typed = rest.Substring(typeName.Length).Trim();
                return Report(typeName.Length > 0 && Host.Type(typeName, typed), "typed " + rest, "cannot type: " + rest, true);
            case "wait":
                // A missing, unreadable or negative number only prints an error; the program keeps
                // reading commands.
                if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) || seconds < 0f)
                {
                    Console.WriteLine("error: wait needs a number of seconds");
                    return true;
                }
                Host.Wait(seconds);
                Console.WriteLine("waited " + rest);
                return !Host.QuitRequested;
            case "screen":
                Console.WriteLine(Host.Describe());
                return true;
            case "quit":
                return false;
            default:
                Console.WriteLine("error: unknown command: " + command);
                return true;
        }
    }

    // Prints the outcome; input is delivered in the frame that follows, as Unity reads it.
    private static bool Report(bool ok, string done, string failed, bool runFrame)
    {
        // A failed command runs no frame, so the game state stays as it was.
        if (ok && runFrame)
        {
            Host.Frame();
        }
        Console.WriteLine(ok ? done : "error: " + failed);
        return !Host.QuitRequested;
    }

    /// <summary>
    /// With no space, both outputs are empty and the result is false. A lone value such as "0.5" is
    /// rejected, because its name is empty.
    /// </summary>
    private static bool SplitLast(string text, out string name, out string last)
    {
        int space = text.LastIndexOf(' ');
        name = space < 0 ? "" : text.Substring(0, space).Trim();
        last = space < 0 ? "" : text.Substring(space + 1);
        return name.Length > 0;
    }
}
