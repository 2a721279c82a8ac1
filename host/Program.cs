/*
 * Plays the engine's host from the console. Main reads the --seed and --prefs pairs, opens the
 * prefs file and routes the engine's log through Print. It hooks Scenes.Build in as the scene
 * builder, loads "Store" and then feeds each input line to Command. After every command,
 * EndCommand reports only what changed since the last report: folded log repeats, panels that came
 * or went, and texts with new values. The static fields below carry that state from one report to
 * the next. PlayerPrefs is saved once, on quit or when input ends.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: a console program playing the engine's part. It builds the "Store" scene, then reads
/// one command a line, runs fixed frames of 1/30 s and prints the engine's log, the URLs opened,
/// scene loads and the on-screen texts that changed.
/// </summary>
public static class Program
{
    /// <summary>
    /// The last text printed for each SpriteText. It is keyed by the component, not its name, so
    /// two texts with the same name are tracked apart.
    /// </summary>
    static readonly Dictionary<SpriteText, string> shown = new Dictionary<SpriteText, string>();
    /// <summary>
    /// The panels that were active at the last EndCommand; the next one diffs against this list.
    /// </summary>
    static List<GameObject> panelsShown = new List<GameObject>();
    /// <summary>
    /// Print's folding state: the last line written and how many identical lines have followed it.
    /// </summary>
    static string lastLine;
    static int repeats;

    public static int Main(string[] args)
    {
        string prefs = null;
        // Arguments are read in pairs, so a single trailing argument fails the i + 1 test and is
        // ignored. An unknown flag stops the program with exit code 2.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--seed") UnityEngine.Random.seed = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
            else if (args[i] == "--prefs") prefs = args[i + 1];
            else { Console.Error.WriteLine("usage: host [--seed N] [--prefs FILE]"); return 2; }
        }
        PlayerPrefs.Open(prefs);
        // Both hooks are set before the first Load and Frame, so building the Store scene and its
        // first log lines go through them.
        Engine.Output = Print;
        Engine.SceneBuilder = Scenes.Build;
        Engine.Load("Store");
        Engine.Frame();
        // panelsShown and shown start empty, so this first report lists every active panel and
        // every non-empty text as the starting picture.
        EndCommand();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without being echoed, so a script
            // file can carry notes.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            bool go = true;
            // RemoveEmptyEntries lets words be separated by several spaces. A missing argument
            // (for example "wait" alone reading words[1]) or a bad number is caught here and
            // printed, and the loop goes on.
            try { go = Command(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine("(" + e.Message + ")"); }
            // This runs even after a failed command or "quit", so the last changes are printed
            // before the loop ends.
            EndCommand();
            if (!go) break;
        }
        PlayerPrefs.Save();
        return 0;
    }

    /// <summary>Runs one typed command; false on quit.</summary>
    public static bool Command(string[] words)
    {
        // The touch point for the gestures; on a 480x800 screen it is (240, 400, 0).
        Vector3 centre = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        // The first two words are joined, so "touch down" matches even with extra words after it.
        // A one-word command falls through to the second switch.
        switch (words[0] + (words.Length > 1 ? " " + words[1] : string.Empty))
        {
            case "touch down":
                Input.touching = true;
                Input.mousePosition = centre;
                Engine.Frame();
                return true;
            case "touch up":
                Input.touching = false;
                Engine.Frame();
                return true;
            // If no finger is down yet, it presses at the centre for one frame first. It then
            // moves 100 up in the next frame and leaves the finger down.
            case "slide up":
                if (!Input.touching)
                {
                    Input.touching = true;
                    Input.mousePosition = centre;
                    Engine.Frame();
                }
                Input.mousePosition += new Vector3(0, 100, 0);
                Engine.Frame();
                return true;
            // A press at the centre, two 100-pixel steps (200 in all) over two frames, then a
            // release frame. The position is put back to the centre only after the release has
            // been seen.
            case "swipe left":
            case "swipe right":
                float step = words[1] == "left" ? -100 : 100;
                Input.touching = true;
                Input.mousePosition = centre;
                Engine.Frame();
                for (int i = 0; i < 2; i++)
                {
                    Input.mousePosition += new Vector3(step, 0, 0);
                    Engine.Frame();
                }
                Input.touching = false;
                Engine.Frame();
                Input.mousePosition = centre;
                return true;
            case "key escape":
                Input.PressKey(KeyCode.Escape);
                Engine.Frame();
                return true;
        }
        switch (words[0])
        {
            case "wait":
                Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                return true;
            case "send":
                // With fewer than an object and a method it breaks to the help line below.
                if (words.Length < 3) break;
                GameObject target = GameObject.Find(words[1]);
                if (target == null) Console.WriteLine("(no active object named " + words[1] + ")");
                else target.SendMessage(words[2], words.Length > 3 ? words[3] : null);
                Engine.Frame();
                return true;
            case "tilt":
                // Only the x tilt is set; y and z go back to zero on every tilt command.
                Input.acceleration = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), 0, 0);
                Engine.Frame();
                return true;
            case "slider":
                // The first slider in scene order among active objects.
                UISlider slider = Live<UISlider>().FirstOrDefault();
                if (slider == null) Console.WriteLine("(no slider on screen)");
                else slider.SlideTo(float.Parse(words[1], CultureInfo.InvariantCulture));
                Engine.Frame();
                return true;
            case "show":
                foreach (SpriteText text in Texts().Where(t => t.Text.Length > 0))
                    Console.WriteLine("  " + text.name + ": " + text.Text);
                Console.WriteLine("  on screen: " + string.Join(", ", Scenes.Panels.Where(p => p != null && p.activeInHierarchy).Select(p => p.name)));
                CarControl car = GlobalGameData.CurrentCarObject;
                // The road view is printed only in the Game scene while a current car exists.
                if (Engine.LoadedScene == "Game" && car != null) Road(car);
                foreach (KeyValuePair<Texture, Rect> draw in GUI.Drawn)
                    Console.WriteLine("  gui " + draw.Key.name + " " + draw.Value);
                return true;
            case "quit":
                return false;
        }
        // An unknown command prints this help line but returns true, so the loop keeps going.
        Console.WriteLine("(commands: wait S, send OBJECT METHOD [ARG], touch down|up, slide up, swipe left|right, tilt X, key escape, slider V, show, quit)");
        return true;
    }

    /// <summary>The run as the screen shows it: the bars, the car, and what is on the road near it.</summary>
    static void Road(CarControl car)
    {
        // The road runs along x: z is printed as the side and y as the height, and Speed.x is the
        // forward speed.
        Vector3 at = car.transform.position;
        Console.WriteLine("  bars: HP " + car.HP + "/" + car.HPMax + (car.IsHaveMP ? ", MP " + car.MP + "/" + car.MPMax : string.Empty));
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  car {0}: side {1:0.00}, height {2:0.00}, speed {3:0.0}{4}",
            car.name, at.z, at.y, car.Speed.x, car.IsDead ? ", wrecked" : string.Empty));
        foreach (BoxCollider box in Live<BoxCollider>())
        {
            float ahead = box.transform.position.x - at.x;
            string tag = box.gameObject.tag;
            // Only boxes from 1 behind to 12 ahead of the car are shown. Untagged boxes, the
            // player's cars, shells and laser beams are skipped.
            if (ahead < -1 || ahead > 12 || tag == "Untagged" || tag == "Player" || tag == "Bullet" || tag == "Laser") continue;
            // The +0.0;-0.0 format always shows a sign: with the car at x 10 and a box at 15, it
            // prints "+5.0 ahead". The height is added only above 0.2.
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  road: {0} {1:+0.0;-0.0} ahead, side {2:0.00}{3}",
                tag, ahead, box.transform.position.z, box.transform.position.y > 0.2f ? string.Format(CultureInfo.InvariantCulture, ", up {0:0.0}", box.transform.position.y) : string.Empty));
        }
    }

    /// <summary>The texts on screen: active, and drawn (renderer on).</summary>
    public static IEnumerable<SpriteText> Texts()
    {
        // A text without a renderer counts as drawn.
        return Live<SpriteText>().Where(t => t.renderer == null || t.renderer.enabled);
    }

    /// <summary>The components of a type on active scene objects, in scene order.</summary>
    public static IEnumerable<T> Live<T>() where T : Component
    {
        // Only the first component of the type on each object is taken. ToList fixes the set now,
        // so later frames do not change what a caller is iterating.
        return Engine.All().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).Where(c => c != null).ToList();
    }

    /// <summary>Prints the log, folding a line repeated frame after frame into one with a count.</summary>
    static void Print(string line)
    {
        // A line equal to the previous one is only counted.
        if (line == lastLine) { repeats++; return; }
        Flush();
        Console.WriteLine(line);
        lastLine = line;
    }

    static void Flush()
    {
        // A line that came 4 times in a row prints once, followed by "(the line above 3 more
        // times)".
        if (repeats > 0) Console.WriteLine("  (the line above " + repeats + " more times)");
        repeats = 0;
        // Clearing lastLine means the same line is printed again, not folded, after the next
        // command starts.
        lastLine = null;
    }

    static void EndCommand()
    {
        Flush();
        List<GameObject> panels = Scenes.Panels.Where(p => p != null && p.activeInHierarchy).ToList();
        foreach (GameObject panel in panels.Except(panelsShown)) Console.WriteLine("  [+" + panel.name + "]");
        // The Contains check drops panels of a previous scene, since Build replaces Scenes.Panels
        // on each load; a scene change therefore does not list all the old panels as hidden.
        foreach (GameObject panel in panelsShown.Except(panels).Where(p => p != null && Scenes.Panels.Contains(p))) Console.WriteLine("  [-" + panel.name + "]");
        panelsShown = panels;
        foreach (SpriteText text in Texts())
        {
            // before stays null for a text never seen. A new empty text is recorded without
            // printing, while a text that turns empty is printed. Texts that leave the screen keep
            // their old entry.
            if (shown.TryGetValue(text, out string before) && before == text.Text) continue;
            if (before != null || text.Text.Length > 0) Console.WriteLine("  " + text.name + ": " + text.Text);
            shown[text] = text.Text;
        }
    }
}
