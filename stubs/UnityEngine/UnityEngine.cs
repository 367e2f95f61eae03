// Stand-in for the Unity engine's scripting API (UnityEngine), only the members that the scripts,
// the Standard Assets replacements, the example and the tests call. No renderer, audio or physics
// motion: what a player would see or hear is written as a line to Engine.log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

// The host's part, not Unity's: the scene, its frames and the printed effects.
public static class Engine
{
    public static List<GameObject> objects = new List<GameObject>();
    public static List<string> log = new List<string>();
    internal static List<Coroutine> coroutines = new List<Coroutine>();

    public static void Say(string line) => log.Add(line);

    public static GameObject Find(string name) => objects.Find(o => o.name == name);

    public static void Load(int level)
    {
        objects.Clear();
        coroutines.Clear();
        Application.loading = -1;
        Application.levels[level]();
        Say("level " + level + " loaded");
    }

    static bool Alive(MonoBehaviour m) => !m.destroyed && !m.gameObject.destroyed && m.gameObject.activeSelf;

    // One frame with the input that the host set: Start once, Update, then the coroutines.
    public static void Frame()
    {
        Coroutine[] running = coroutines.ToArray();
        List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        foreach (GameObject o in objects.ToArray())
            if (o.activeSelf)
                behaviours.AddRange(o.components.OfType<MonoBehaviour>().Where(m => m.enabled));
        foreach (string method in new[] { "Start", "Update" })
            foreach (MonoBehaviour m in behaviours)
                if (m.enabled && Alive(m) && (method == "Update" || !m.started))
                {
                    m.started = true;
                    m.GetType().GetMethod(method, Type.EmptyTypes)?.Invoke(m, null);
                }
        foreach (Coroutine c in running)
            if (!Alive(c.owner))
                c.done = true;
            else if (!c.done && (c.inner == null || c.inner.done) && Time.time >= c.until - 0.0001f)
                c.Step();
        coroutines.RemoveAll(c => c.done);
        Time.time += Time.deltaTime;
        Input.mouseButtonDown = false;
        Input.buttonsDown.Clear();
        if (Application.loading >= 0)
            Load(Application.loading);
    }
}

public class Object
{
    public string name;
    internal bool destroyed;

    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
    {
        GameObject source = (GameObject)original;
        GameObject copy = new GameObject(source.name) { layer = source.layer };
        copy.transform.localPosition = position;
        copy.transform.localEulerAngles = rotation.eulerAngles;
        foreach (Component c in source.components)
        {
            Component clone = (Component)c.MemberwiseClone();
            clone.gameObject = copy;
            copy.components.Add(clone);
        }
        // References to the original object and its components point at the copy's, as in Unity.
        foreach (Component clone in copy.components)
            for (Type t = clone.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(clone);
                    if (value == source)
                        f.SetValue(clone, copy);
                    else if (value is Component k && k.gameObject == source)
                        f.SetValue(clone, copy.components[source.components.IndexOf(k)]);
                }
        Engine.Say("made " + copy.name + " at " + position);
        return copy;
    }

    public static void Destroy(Object obj)
    {
        obj.destroyed = true;
        Component component = obj as Component;
        if (component != null)
            component.gameObject.components.Remove(component);
        else
            Engine.objects.Remove((GameObject)obj);
        Engine.Say("destroyed " + obj.name + (component != null ? "'s " + component.GetType().Name : ""));
    }
}

public class GameObject : Object
{
    public Transform transform;
    public int layer;
    public string tag;
    public bool activeSelf { get; private set; } = true;
    internal List<Component> components = new List<Component>();

    public GameObject(string name)
    {
        this.name = name;
        transform = new Transform { gameObject = this, name = name };
        Engine.objects.Add(this);
    }

    // Stands in for CreatePrimitive(PrimitiveType.Cube) scaled to size: Unity's 24-vertex cube mesh,
    // 4 vertices a face, shared by its MeshFilter and MeshCollider, and a renderer.
    public static GameObject CreateCube(string name, Vector3 size)
    {
        GameObject cube = new GameObject(name);
        List<Vector3> vertices = new List<Vector3>();
        List<int> triangles = new List<int>();
        for (int face = 0; face < 6; face++)
        {
            int first = vertices.Count, a = face / 2;
            triangles.AddRange(new[] { first, first + 1, first + 2, first, first + 2, first + 3 });
            for (int k = 0; k < 4; k++)
            {
                Vector3 corner = size * 0.5f;
                corner[a] *= face % 2 * 2 - 1;
                corner[(a + 1) % 3] *= k < 2 ? -1 : 1;
                corner[(a + 2) % 3] *= k % 3 == 0 ? -1 : 1;
                vertices.Add(corner);
            }
        }
        Mesh mesh = new Mesh { vertices = vertices.ToArray(), triangles = triangles.ToArray() };
        mesh.RecalculateNormals();
        cube.AddComponent<MeshFilter>().mesh = mesh;
        cube.AddComponent<MeshCollider>().sharedMesh = mesh;
        cube.AddComponent<Renderer>().material = new Material();
        return cube;
    }

    public void SetActive(bool value)
    {
        activeSelf = value;
        Engine.Say(name + (value ? " shown" : " hidden"));
    }

    public Renderer renderer => GetComponent<Renderer>();
    public Collider collider => GetComponent<Collider>();
    public Rigidbody rigidbody => GetComponent<Rigidbody>();

    public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

    public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this, name = name };
        components.Add(component);
        return component;
    }
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public Camera camera => gameObject.GetComponent<Camera>();
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool started;

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        Coroutine coroutine = new Coroutine { routine = routine, owner = this };
        coroutine.Step();
        if (!coroutine.done)
            Engine.coroutines.Add(coroutine);
        return coroutine;
    }
}

// Runs to its first yield when started, then waits a frame, its seconds or the coroutine it yields.
public class Coroutine
{
    internal IEnumerator routine;
    internal MonoBehaviour owner;
    internal Coroutine inner;
    internal float until;
    internal bool done;

    internal void Step()
    {
        done = !routine.MoveNext();
        inner = routine.Current as Coroutine;
        until = routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
    }
}

public class WaitForEndOfFrame
{
}

public class WaitForSeconds
{
    internal float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public static class Time
{
    public static float deltaTime = 0.02f;
    public static float time;
}

public static class Application
{
    public static Action[] levels;
    internal static int loading = -1;

    // Takes effect at the end of the frame.
    public static void LoadLevel(int index) => loading = index;
}

public static class Input
{
    public static bool mouseButtonDown;
    public static Vector3 mousePosition;
    public static Dictionary<string, float> axes = new Dictionary<string, float>();
    public static HashSet<string> buttonsDown = new HashSet<string>();

    public static bool GetMouseButtonDown(int button) => button == 0 && mouseButtonDown;

    public static bool GetButtonDown(string buttonName) => buttonsDown.Contains(buttonName);

    public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
}

public static class Screen
{
    public static int width = 800, height = 600;
    static bool locked;

    public static bool lockCursor
    {
        get => locked;
        set
        {
            if (value != locked)
                Engine.Say(value ? "cursor locked" : "cursor freed");
            locked = value;
        }
    }
}

public static class Debug
{
    public static void DrawLine(Vector3 start, Vector3 end) => Engine.Say("debug line " + start + " to " + end);
}

public static class Mathf
{
    public static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(max, value));

    public static float Pow(float f, float p) => (float)Math.Pow(f, p);

    public static int RoundToInt(float f) => (int)Math.Round(f);
}

public static class Random
{
    static System.Random random = new System.Random();

    public static int Range(int min, int max) => random.Next(min, max);

    public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
}

public class Renderer : Component
{
    public Material material;
}

public class Material : Object
{
    public Dictionary<string, float> values = new Dictionary<string, float>();

    public void SetFloat(string propertyName, float value) => values[propertyName] = value;
}

public class Rigidbody : Component
{
    public bool isKinematic, useGravity;
}

public class Animator : Behaviour
{
    public void Play(string stateName) => Engine.Say(name + " plays " + stateName);
}

public class AudioClip : Object
{
}

public class TextAsset : Object
{
}

public class AudioSource : Behaviour
{
    public AudioClip clip;
    public float pitch = 1;
    public bool loop, isPlaying;

    public void PlayOneShot(AudioClip clip) => Engine.Say(name + " plays " + clip.name);

    public void Play()
    {
        isPlaying = true;
        Engine.Say(name + " plays " + clip.name + (loop ? " looping" : ""));
    }

    public void Stop()
    {
        isPlaying = false;
        Engine.Say(name + " stops");
    }
}

public static class AudioListener
{
    static float level = 1;

    public static float volume
    {
        get => level;
        set => Engine.Say("volume " + (level = value));
    }
}

// A straight line between two keys, held flat outside them.
public class AnimationCurve
{
    float timeStart, valueStart, timeEnd, valueEnd;

    public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
        new AnimationCurve { timeStart = timeStart, valueStart = valueStart, timeEnd = timeEnd, valueEnd = valueEnd };

    public float Evaluate(float time) => valueStart + (valueEnd - valueStart) * Mathf.Clamp((time - timeStart) / (timeEnd - timeStart), 0, 1);
}
