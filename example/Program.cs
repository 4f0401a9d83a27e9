// The example host, the mod's start: builds the game scene (GameScene.cs) into the engine stand-in,
// runs frames and takes the player's input as lines on standard input (../shared/scene.md, README.md).
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public class Host
{
    /// <summary>
    /// This writer receives show's output, Debug.Log and command errors; exceptions from behaviours
    /// go to the separate errors writer.
    /// </summary>
    readonly TextWriter output;

    public Host(string[] args, TextWriter output, TextWriter errors)
    {
        this.output = output;
        int port = 7778;
        bool multiplayer = false;
        // Engine state is cleared before arguments are read and the scene is built, so each Host
        // starts from frame 0 with empty registries and input.
        Engine.Reset();
        for (int i = 0; i < args.Length; i++)
        {
            // Each flag that takes a value reads the next argument and skips it by incrementing i;
            // unknown arguments are ignored.
            if (args[i] == "--server-port") port = int.Parse(args[++i]);
            else if (args[i] == "--random") UnityEngine.Random.InitState(int.Parse(args[++i]));
            else if (args[i] == "--multiplayer") multiplayer = true;
        }
        Engine.Log = output.WriteLine;
        // An exception prints as its type name, its message and only the first line of its stack
        // trace.
        Engine.Error = e => errors.WriteLine($"error: {e.GetType().Name}: {e.Message} {e.StackTrace?.Split('\n')[0].Trim()}");
        GameScene.Build(port, multiplayer);
    }

    public static void Main(string[] args)
    {
        var host = new Host(args, Console.Out, Console.Error);
        // Lines are read until standard input closes. An exception from one command is printed
        // with that line, and the next line still runs.
        for (string line; (line = Console.ReadLine()) != null;)
        {
            try { host.Run(line); }
            catch (Exception e) { Console.Error.WriteLine($"error: {line}: {e.Message}"); }
        }
    }

    /// <summary>Runs one command line; see README.md for the commands.</summary>
    public void Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines whose first word starts with # do nothing and run no frame.
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        string Rest(int from) => string.Join(" ", words.Skip(from));
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        // Commands that only set input break out of the switch to run one frame at the end, so
        // that frame sees the input and then clears it. The other commands return without a frame.
        // For example, key Shift+R adds Shift and R to Input.Keys for one frame.
        switch (words[0])
        {
            case "frames":
                for (int i = 0; i < int.Parse(words[1]); i++) Engine.Frame();
                return;
            case "wait":
                // Frames run every 20 ms of wall-clock time until the seconds pass, so the number
                // of frames, and the game time gained, depends on how fast each frame runs.
                for (var until = DateTime.Now.AddSeconds(Number(1)); DateTime.Now < until; Thread.Sleep(20)) Engine.Frame();
                return;
            case "key":
                Input.Keys.UnionWith(Rest(1).Split('+'));
                break;
            case "mouse":
                Input.ClickedButtons.Add(int.Parse(words[1]));
                break;
            case "scroll":
                Input.Axes["Mouse ScrollWheel"] = Number(1);
                // A third word makes the scroll happen with mouse button 0 held.
                if (words.Length > 2) Input.HeldButtons.Add(0);
                break;
            case "drag":
                Input.Axes["Mouse X"] = Number(1);
                Input.Axes["Mouse Y"] = Number(2);
                Input.HeldButtons.Add(0);
                break;
            case "type":
                var target = Find(words[1]);
                // A Text is preferred over an InputField. The rest of the line is rejoined with
                // single spaces, so runs of spaces collapse.
                if (target?.GetComponent<Text>() is Text text) text.text = Rest(2);
                else if (target?.GetComponent<InputField>() is InputField field) field.text = Rest(2);
                else output.WriteLine("error: no Text or InputField on " + words[1]);
                return;
            case "click":
                // The method is looked up as public and parameterless, on the first behaviour of
                // the object or its descendants that has one.
                var behaviour = Find(words[1])?.GetComponentsInChildren<MonoBehaviour>().FirstOrDefault(b => b.GetType().GetMethod(words[2], Type.EmptyTypes) != null);
                if (behaviour == null) output.WriteLine($"error: no method {words[2]} on {words[1]}");
                else
                {
                    // An exception inside the method arrives wrapped; it is unwrapped so it is
                    // logged like one thrown by a frame message.
                    try { behaviour.GetType().GetMethod(words[2], Type.EmptyTypes).Invoke(behaviour, null); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                }
                return;
            case "choose":
                Find(words[1]).GetComponent<Dropdown>().value = int.Parse(words[2]);
                return;
            case "move":
                Find(words[1]).transform.position = new Vector3(Number(2), Number(3), Number(4));
                return;
            case "render":
                var camera = Find(words[1]).GetComponent<Camera>();
                // The PGM at the third word is passed to the camera's Render, and the result is
                // written as a text PGM to the fourth word's path.
                WritePgm(words[3], camera.Render(ReadPgm(words[2])));
                return;
            case "show":
                Show(words[1]);
                return;
            default:
                output.WriteLine("error: unknown command " + words[0]);
                return;
        }
        Engine.Frame();
    }

    /// <summary>A scene object by name, active ones first.</summary>
    static GameObject Find(string name)
        => Engine.SceneObjects.Where(g => g.name == name).OrderBy(g => !g.activeInHierarchy).FirstOrDefault();

    void Show(string name)
    {
        var go = Find(name);
        // When no object has the name but UnityEngine has a type of that name, such as
        // RenderSettings, that type's public static fields are listed instead; an object with the
        // name takes precedence.
        var settings = typeof(Engine).Assembly.GetType("UnityEngine." + name);
        if (go == null && settings != null)
        {
            foreach (var f in settings.GetFields(BindingFlags.Static | BindingFlags.Public)) output.WriteLine($"{name}.{f.Name} = {Format(f.GetValue(null))}");
            return;
        }
        if (go == null)
        {
            output.WriteLine("error: no object " + name);
            return;
        }
        output.WriteLine($"{go.name}: active {go.activeInHierarchy}, position {go.transform.position}, rotation {go.transform.eulerAngles}");
        foreach (Transform child in go.transform)
        {
            var id = child.GetComponent<ObjectID>();
            output.WriteLine($"  child {child.name} {child.position}" + (id != null ? " GOID " + id.GOID : ""));
        }
        // Only components on the object itself are listed, not its children's. The Transform is
        // left out, since its position and rotation are printed above.
        foreach (var c in go.GetComponentsInChildren<Component>().Where(c => c.gameObject == go && !(c is Transform)))
        {
            string type = c.GetType().Name;
            if (c is Behaviour b) output.WriteLine($"{type}.enabled = {b.enabled}");
            foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                output.WriteLine($"{type}.{f.Name} = {Format(f.GetValue(c))}");
            if (c is Terrain terrain)
            {
                var data = terrain.terrainData;
                output.WriteLine($"Terrain.size = {data.size}");
                // Heights are printed one heightmap row per line, with four decimals.
                var heights = data.GetHeights(0, 0, data.heightmapWidth, data.heightmapHeight);
                for (int y = 0; y < heights.GetLength(0); y++)
                    output.WriteLine("  " + string.Join(" ", Enumerable.Range(0, heights.GetLength(1)).Select(x => heights[y, x].ToString("0.0000", CultureInfo.InvariantCulture))));
            }
        }
    }

    /// <summary>
    /// A destroyed Unity object tests false and prints null. Strings come before IEnumerable, so
    /// they are not printed character by character. Floats show up to three decimals, so 1.0 prints
    /// as 1. Collections are formatted item by item.
    /// </summary>
    static string Format(object value) => value switch
    {
        null => "null",
        UnityEngine.Object o => o ? o.name ?? o.GetType().Name : "null",
        string s => s,
        float f => f.ToString("0.###", CultureInfo.InvariantCulture),
        IEnumerable list => "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]",
        _ => value.ToString(),
    };

    /// <summary>A grey PGM image, P2 or P5.</summary>
    static Texture2D ReadPgm(string path)
    {
        var bytes = File.ReadAllBytes(path);
        int position = 0;
        string Token()
        {
            // Whitespace and # comments, which run to the end of the line, are skipped before each
            // token.
            while (char.IsWhiteSpace((char)bytes[position]) || bytes[position] == '#')
                if (bytes[position] == '#') while (bytes[position] != '\n') position++; else position++;
            int start = position;
            while (!char.IsWhiteSpace((char)bytes[position])) position++;
            return System.Text.Encoding.ASCII.GetString(bytes, start, position - start);
        }
        string magic = Token();
        int width = int.Parse(Token()), height = int.Parse(Token());
        float max = float.Parse(Token());
        // This skips the single whitespace byte after the maximum value, where P5's binary pixels
        // begin.
        position++;
        var texture = new Texture2D(width, height);
        // The image's first row is the top; a texture's row 0 is the bottom.
        for (int row = 0; row < height; row++)
            for (int x = 0; x < width; x++)
            {
                // P5 reads one raw byte per pixel and P2 one decimal token. Dividing by the
                // maximum gives 0 to 1, so with a maximum of 255 a value of 51 becomes 0.2.
                float g = (magic == "P5" ? bytes[position++] : int.Parse(Token())) / max;
                texture.SetPixel(x, height - 1 - row, new Color(g, g, g));
            }
        return texture;
    }

    static void WritePgm(string path, Texture image)
    {
        // Rows are written from the texture's top row down. Each grey value is clamped to 0..1 and
        // scaled to 0..255, so 0.5 gives 127.5, which Math.Round rounds to the even 128.
        var rows = Enumerable.Range(0, image.height).Reverse()
            .Select(y => string.Join(" ", Enumerable.Range(0, image.width).Select(x => (int)Math.Round(Mathf.Clamp(image.GetPixel(x, y).grayscale, 0, 1) * 255))));
        File.WriteAllText(path, $"P2\n{image.width} {image.height}\n255\n" + string.Join("\n", rows) + "\n");
    }
}
