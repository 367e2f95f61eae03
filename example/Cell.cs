// The start, in the engine's place: builds the cell as level 0, then runs frames from typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Cell
{
    /// <summary>
    /// One frame runs before any command is read, so every enabled script's Start has run and the
    /// start screen is set up. That frame's log is printed whole. Later output comes from Run, one
    /// command per line, until the console input ends.
    /// </summary>
    public static void Main()
    {
        Application.levels = new Action[] { Build };
        Engine.Load(0);
        Engine.Frame();
        Engine.log.ForEach(Console.WriteLine);
        for (string line; (line = Console.ReadLine()) != null;)
            Run(line).ForEach(Console.WriteLine);
    }

    static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);

    /// <summary>
    /// When made is given (as Cube passes a ready cube), that object is placed instead of a new
    /// one. The parent is set before localPosition, so position is local to the parent: V(0, 0, 2)
    /// under the hud camera at (0, 100, 0) ends at (0, 100, 2) in the world.
    /// </summary>
    static GameObject Add(string name, Vector3 position, Transform parent = null, GameObject made = null)
    {
        made = made ?? new GameObject(name);
        made.transform.parent = parent;
        made.transform.localPosition = position;
        return made;
    }

    /// <summary>
    /// The layer is what Physics masks select by, so it decides which raycasts and overlaps can
    /// reach the cube.
    /// </summary>
    static GameObject Cube(string name, Vector3 position, Vector3 size, int layer, Transform parent = null)
    {
        GameObject cube = Add(name, position, parent, GameObject.CreateCube(name, size));
        cube.layer = layer;
        return cube;
    }

    /// <summary>
    /// Engine.Frame, Camera.main and Physics skip inactive objects, so prefabs and later-shown
    /// buttons can be built here without acting; each call also logs a "hidden" line into the first
    /// frame's output.
    /// </summary>
    static GameObject Hidden(GameObject prefab)
    {
        prefab.SetActive(false);
        return prefab;
    }

    public static void Build()
    {
        GameObject hud = Add("hud camera", V(0, 100, 0));
        Plate plate = Add("plate structure", V(0, 0.5f, -1)).AddComponent<Plate>();
        plate.hudCam = hud.AddComponent<Camera>();
        plate.startButton = Cube("start button", V(0, 0, 2), V(1, 0.5f, 0.1f), 0, hud.transform).collider;
        plate.winButton = Hidden(Cube("win button", V(0, 0, 2), V(1, 0.5f, 0.1f), 0, hud.transform));
        plate.winText = Hidden(Add("win text", default, hud.transform));
        plate.blackScreen = Add("black screen", default, hud.transform);
        // The black screen's material starts with _Timer at 1, the value the win test reads after
        // the exit; "show black screen" prints it.
        plate.blackScreen.AddComponent<Renderer>().material = new Material { values = { ["_Timer"] = 1 } };
        plate.audioSourceDig = plate.gameObject.AddComponent<AudioSource>();
        plate.audioSourceDoor = plate.gameObject.AddComponent<AudioSource>();
        // Each public AudioClip field of Plate gets a clip named after the field, so a played
        // sound logs as "plate structure plays soundExit"; soundDig is an array, so this loop
        // skips it and the next line gives it a clip.
        foreach (var field in typeof(Plate).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
            field.SetValue(plate, new AudioClip { name = field.Name });
        plate.soundDig = new[] { new AudioClip { name = "soundDig" } };
        plate.curveShove = AnimationCurve.Linear(0, 0, 0.8f, 1);
        plate.blackThing = Add("hatch", V(0, -0.5f, 0), plate.transform);
        plate.plate = Cube("plate", default, V(0.6f, 0.1f, 0.6f), 12, plate.transform);
        // The plate's collider starts off; the start test shows it enabled once the intro has run.
        plate.plate.collider.enabled = false;
        plate.plate.AddComponent<Rigidbody>().isKinematic = true;
        plate.gunk = Add("gunk", default, plate.plate.transform);
        plate.sporkInGunk = Add("spork in gunk", default, plate.plate.transform);
        plate.stepsWalker = Add("steps walker", V(10, 0, 0));
        plate.stepsWalkerAudio = plate.stepsWalker.AddComponent<AudioSource>();
        plate.stepsWalkerAudio.clip = new AudioClip { name = "footsteps" };
        plate.waypoints = new[] { Add("waypoint 1", V(10, 0, -3)).transform, Add("waypoint 2", V(10, 0, 3)).transform };

        plate.player = Add("player", V(0, 1, 0));
        GameObject view = Add("player camera", V(0, 0.5f, 0), plate.player.transform);
        view.tag = "MainCamera";
        view.AddComponent<Camera>();
        view.AddComponent<test>();
        plate.sporkStructure = Hidden(Add("spork structure", default, view.transform));
        plate.sporkActual = Add("spork", default, plate.sporkStructure.transform);
        plate.sporkActual.AddComponent<Animator>();
        view.AddComponent<MouseLook>().vertical = true;
        // All four player controls start disabled; the tests show a click on the start button
        // enabling them, so nothing moves before then.
        foreach (Behaviour controlOff in new Behaviour[] { view.GetComponent<MouseLook>(), plate.player.AddComponent<MouseLook>(), plate.player.AddComponent<FPSInputController>(), plate.player.AddComponent<CharacterMotor>() })
            controlOff.enabled = false;
        DiggererCubes cubes = plate.player.AddComponent<DiggererCubes>();
        cubes.plateStructure = plate.gameObject;
        cubes.littleCube = Hidden(Cube("little cube", default, V(1, 1, 1), 0));
        cubes.cubifiedBigCube = Hidden(Cube("cubified big cube", default, V(1, 1, 1), 0));
        cubes.dustCloudPrefab = Hidden(Add("dust cloud", default));
        cubes.dustCloudPrefab.AddComponent<billboard>().go = cubes.dustCloudPrefab;
        cubes.dustCloudPrefab.AddComponent<selfDestruct>();
        DiggererControl control = plate.player.AddComponent<DiggererControl>();
        control.meshesParent = Add("dig meshes", default).transform;
        control.diggObjects = new[] { Hidden(Cube("dig object", default, V(0.5f, 0.5f, 0.5f), 0)) };
        Cube("wall", V(-3, 1.5f, 4), V(1, 3, 8), 11);
        Cube("small wall", V(0, 1.5f, 3), V(2, 2, 1), 11);
        Cube("exit", V(0, 1.5f, 5), V(2, 2, 1), 13);
        Cube("door", V(3, 1.5f, 1), V(0.2f, 3, 1.5f), 14);
        Cube("rubble", V(-1.5f, 0.5f, 3.5f), V(1, 1, 1), 8);
    }

    // Runs one command's frames; returns what they did, a line repeated within it once.
    public static List<string> Run(string command)
    {
        Engine.log.Clear();
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        List<float> numbers = new List<float>();
        int end = words.Length;
        // Up to two trailing numbers are taken from the end backwards, and the command word always
        // stays; "aim" and "show" take none, so a name ending in a number stays whole. "axis
        // Vertical 1 1" gives the name Vertical and the numbers 1, 1; "show waypoint 2" keeps the
        // name "waypoint 2".
        while (end > 1 && numbers.Count < 2 && words[0] is not ("aim" or "show") && float.TryParse(words[end - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out float number))
        {
            numbers.Insert(0, number);
            end--;
        }
        string name = string.Join(" ", words.Skip(1).Take(end - 1));
        // Null when the name is empty or no object has it.
        GameObject target = Engine.Find(name);
        switch (words.FirstOrDefault())
        {
            case "click":
                // Without two numbers the click lands mid-screen, (400, 300) at 800 by 600, where
                // the camera's ray goes straight ahead.
                Input.mousePosition = numbers.Count == 2 ? V(numbers[0], numbers[1], 0) : V(Screen.width / 2, Screen.height / 2, 0);
                Input.mouseButtonDown = true;
                Frames(0);
                break;
            case "axis" when numbers.Count > 0 && name != "":
                // The axis keeps its value for all the frames and is zeroed after, but the button
                // of the same name counts as pressed in the first frame only, since Engine.Frame
                // clears buttonsDown; "axis Vertical 1 1" walks for 50 frames.
                Input.axes[name] = numbers[0];
                Input.buttonsDown.Add(name);
                Frames(numbers.Count > 1 ? numbers[1] : 0);
                Input.axes[name] = 0;
                break;
            case "wait" when numbers.Count == 1:
                Frames(numbers[0]);
                break;
            // Turns the player about Y and its camera about X, as the mouse would.
            case "aim" when target != null:
                Transform view = Camera.main.transform;
                view.LookAt(target.transform);
                // LookAt works in the player's frame, so the camera's yaw is relative to the
                // player's current yaw; moving it onto the player and zeroing it on the camera
                // leaves the world aim unchanged.
                view.parent.localEulerAngles += V(0, view.localEulerAngles.y, 0);
                view.localEulerAngles = V(view.localEulerAngles.x, 0, 0);
                break;
            case "show" when target != null:
                // Material values such as _Timer are appended only when the object has a Renderer;
                // without one the ?? adds nothing.
                Engine.Say(name + ": position " + target.transform.position + ", rotation " + target.transform.localEulerAngles + (target.activeSelf ? ", active" : ", inactive")
                    + string.Concat(target.renderer?.material.values.Select(v => ", " + v.Key + " " + v.Value) ?? new string[0]));
                break;
            default:
                // Also reached when a case's condition fails, as for "wait" without a number or
                // "aim" at a missing name; a name given but not found is reported in place of the
                // command.
                Engine.Say(name == "" || target != null ? "unknown command: " + command : "no object named " + name);
                break;
        }
        // Distinct keeps each line at its first appearance, so the order is that of first
        // occurrence.
        return Engine.log.Distinct().ToList();
    }

    static void Frames(float seconds)
    {
        // Seconds become whole frames of deltaTime, at least one: "wait 10" at 0.02 runs 500
        // frames, while "wait 0.001" and Frames(0) run 1.
        for (int i = 0; i < Math.Max(1, Math.Round(seconds / Time.deltaTime)); i++)
            Engine.Frame();
    }
}
