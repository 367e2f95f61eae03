// Stand-in for the Unity engine's API (UnityEngine): only what the scripts, the example and the tests
// call. No renderer, audio or physics motion: what a player would see or hear is a line in Engine.log.
// Rotations are Euler angles, applied about Z, then X, then Y, as in Unity.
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
        List<MonoBehaviour> behaviours = objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        foreach (string method in new[] { "Start", "Update" })
            foreach (MonoBehaviour m in behaviours)
                if (m.enabled && Alive(m) && (method == "Update" || !m.started))
                {
                    m.started = true;
                    m.GetType().GetMethod(method, Type.EmptyTypes)?.Invoke(m, null);
                }
        foreach (Coroutine c in running)
            if (!c.done && (c.inner == null || c.inner.done) && Time.time >= c.until - 0.0001f)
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

    /// <summary>
    /// Only a GameObject can be copied here, with shallow copies of its own components, no
    /// children, no parent and the source's name; Unity copies any Object with its whole hierarchy
    /// and adds "(Clone)" to the name.
    /// </summary>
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
            // Public references to the original object point at the copy, as in Unity.
            foreach (FieldInfo f in clone.GetType().GetFields())
                if (f.GetValue(clone) == source)
                    f.SetValue(clone, copy);
        }
        Engine.Say("made " + copy.name + " at " + position);
        return copy;
    }

    /// <summary>
    /// Takes effect at once and leaves children in the scene; Unity destroys at the end of the
    /// frame and takes a GameObject's children with it.
    /// </summary>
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

    // CreatePrimitive(PrimitiveType.Cube) at that size: 24 vertices, 4 a face, one mesh for filter and collider.
    public static GameObject CreateCube(string name, Vector3 size)
    {
        GameObject cube = new GameObject(name);
        Vector3[] vertices = new Vector3[24];
        for (int i = 0; i < 24; i++)
        {
            int axis = i / 8, k = i % 4;
            vertices[i] = size * 0.5f;
            vertices[i][axis] *= i / 4 % 2 * 2 - 1;
            vertices[i][(axis + 1) % 3] *= k < 2 ? -1 : 1;
            vertices[i][(axis + 2) % 3] *= k % 3 == 0 ? -1 : 1;
        }
        int[] triangles = Enumerable.Range(0, 36).Select(i => i / 6 * 4 + new[] { 0, 1, 2, 0, 2, 3 }[i % 6]).ToArray();
        Mesh mesh = new Mesh { vertices = vertices, triangles = triangles };
        mesh.RecalculateNormals();
        cube.AddComponent<MeshFilter>().mesh = mesh;
        cube.AddComponent<MeshCollider>().sharedMesh = mesh;
        cube.AddComponent<Renderer>().material = new Material();
        return cube;
    }

    /// <summary>
    /// Only this object's flag changes, so scripts and colliders on its children keep working; in
    /// Unity a hidden parent deactivates its children too.
    /// </summary>
    public void SetActive(bool value)
    {
        activeSelf = value;
        Engine.Say(name + (value ? " shown" : " hidden"));
    }

    public Renderer renderer => GetComponent<Renderer>();
    public Collider collider => GetComponent<Collider>();
    public Rigidbody rigidbody => GetComponent<Rigidbody>();
    public T GetComponent<T>() where T : Component => (T)components.Find(c => c is T);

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
        Coroutine coroutine = new Coroutine { routine = routine };
        coroutine.Step();
        if (!coroutine.done)
            Engine.coroutines.Add(coroutine);
        return coroutine;
    }
}

// Runs to its first yield when started, then waits a frame, its seconds or the coroutine it yields.
public class Coroutine
{
    /// <summary>
    /// Has no owner, so it keeps stepping after its behaviour is destroyed or its object hidden;
    /// Unity stops such coroutines.
    /// </summary>
    internal IEnumerator routine;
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

/// <summary>
/// Yielded, it waits for the next frame here, as null does; Unity resumes it at the end of the same
/// frame.
/// </summary>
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
    /// <summary>
    /// Fixed here, and Time.time moves by exactly this much each Engine.Frame; Unity measures real
    /// frame times.
    /// </summary>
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

    /// <summary>
    /// Ignores the button number, unlike Unity, which tracks each mouse button apart.
    /// </summary>
    public static bool GetMouseButtonDown(int button) => mouseButtonDown;
    public static bool GetButtonDown(string buttonName) => buttonsDown.Contains(buttonName);
    /// <summary>
    /// An axis never set gives 0 here, where Unity throws for an axis missing from its input
    /// settings; values are raw, with no smoothing.
    /// </summary>
    public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
}

public static class Screen
{
    public static int width = 800, height = 600;
    static bool locked;

    public static bool lockCursor
    {
        get => locked;
        set => Engine.Say((locked = value) ? "cursor locked" : "cursor freed");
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
    /// <summary>
    /// isPlaying changes only through Play and Stop, so it stays true after a clip would end; in
    /// Unity it is read-only and follows playback.
    /// </summary>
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
    float[] keys;

    public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
        new AnimationCurve { keys = new[] { timeStart, valueStart, timeEnd, valueEnd } };

    public float Evaluate(float time) => keys[1] + (keys[3] - keys[1]) * Mathf.Clamp((time - keys[0]) / (keys[2] - keys[0]), 0, 1);
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
    public static Vector3 zero => new Vector3();

    public float this[int i]
    {
        get => i == 0 ? x : i == 1 ? y : z;
        set => _ = i == 0 ? x = value : i == 1 ? y = value : z = value;
    }

    public float sqrMagnitude => x * x + y * y + z * z;
    public float magnitude => (float)Math.Sqrt(sqrMagnitude);
    public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : zero;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

    internal static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    internal static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

    public override string ToString() => FormattableString.Invariant($"({x:F1}, {y:F1}, {z:F1})");
}

// Holds Euler angles only: the scripts pass identity to Instantiate.
public struct Quaternion
{
    public Vector3 eulerAngles;
    public static Quaternion identity => new Quaternion();
}

public struct Ray
{
    public Vector3 origin, direction;

    public Ray(Vector3 origin, Vector3 direction) => (this.origin, this.direction) = (origin, direction.normalized);
}

public struct RaycastHit
{
    public Vector3 point;
    public Collider collider;
    public int triangleIndex;
    internal float distance;
}

public struct Bounds
{
    public Vector3 min, max;
    public Vector3 size => max - min;
}

public class Transform : Component
{
    public Vector3 localPosition, localEulerAngles;
    Transform parentTransform;

    public Transform parent
    {
        get => parentTransform;
        // Keeps only the world position: local angles stay, so the world rotation changes under a
        // turned parent, where Unity keeps world rotation too.
        set
        {
            Vector3 world = position;
            parentTransform = value;
            position = world;
        }
    }

    public Vector3 position
    {
        get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
        set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
    }

    static Vector3 Turn(Vector3 v, int axis, float degrees)
    {
        double radians = degrees * Math.PI / 180;
        float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians), a = v[(axis + 1) % 3], b = v[(axis + 2) % 3];
        v[(axis + 1) % 3] = a * cos - b * sin;
        v[(axis + 2) % 3] = b * cos + a * sin;
        return v;
    }

    public Vector3 TransformDirection(Vector3 d)
    {
        Vector3 e = localEulerAngles;
        d = Turn(Turn(Turn(d, 2, e.z), 0, e.x), 1, e.y);
        return parentTransform == null ? d : parentTransform.TransformDirection(d);
    }

    public Vector3 InverseTransformDirection(Vector3 d)
    {
        Vector3 e = localEulerAngles;
        d = parentTransform == null ? d : parentTransform.InverseTransformDirection(d);
        return Turn(Turn(Turn(d, 1, -e.y), 0, -e.x), 2, -e.z);
    }

    public Vector3 TransformPoint(Vector3 point) => position + TransformDirection(point);
    public Vector3 InverseTransformPoint(Vector3 point) => InverseTransformDirection(point - position);
    public void Translate(Vector3 translation) => position += TransformDirection(translation);

    public void LookAt(Transform target)
    {
        Vector3 d = target.position - position;
        d = parentTransform == null ? d : parentTransform.InverseTransformDirection(d);
        localEulerAngles = new Vector3(-(float)Math.Asin(d.y / d.magnitude), (float)Math.Atan2(d.x, d.z), 0) * (float)(180 / Math.PI);
    }
}

public class Mesh : Object
{
    public Vector3[] vertices, normals;
    public int[] triangles;

    public void RecalculateNormals()
    {
        normals = new Vector3[vertices.Length];
        for (int i = 0; i < triangles.Length; i++)
        {
            int first = i - i % 3;
            Vector3 a = vertices[triangles[first]];
            normals[triangles[i]] += Vector3.Cross(vertices[triangles[first + 1]] - a, vertices[triangles[first + 2]] - a);
        }
        normals = Array.ConvertAll(normals, normal => normal.normalized);
    }
}

public class MeshFilter : Component
{
    public Mesh mesh;
}

public class Collider : Component
{
    public bool enabled = true;
    internal Mesh shape;

    Vector3[] worldVertices => Array.ConvertAll(shape.vertices, transform.TransformPoint);

    public Bounds bounds
    {
        get
        {
            Vector3[] world = worldVertices;
            return new Bounds { min = new Vector3(world.Min(v => v.x), world.Min(v => v.y), world.Min(v => v.z)), max = new Vector3(world.Max(v => v.x), world.Max(v => v.y), world.Max(v => v.z)) };
        }
    }

    // The nearest triangle that the ray crosses within maxDistance.
    public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
    {
        hitInfo = new RaycastHit { distance = maxDistance };
        int[] t = shape.triangles;
        Vector3[] world = worldVertices;
        // A triangle is hit from either side here; Unity's physics queries skip mesh back faces by
        // default.
        for (int i = 0; enabled && gameObject.activeSelf && i < t.Length; i += 3)
        {
            Vector3 a = world[t[i]], edge1 = world[t[i + 1]] - a, edge2 = world[t[i + 2]] - a;
            Vector3 p = Vector3.Cross(ray.direction, edge2), s = ray.origin - a, q = Vector3.Cross(s, edge1);
            float det = Vector3.Dot(edge1, p), u = Vector3.Dot(s, p) / det, w = Vector3.Dot(ray.direction, q) / det, d = Vector3.Dot(edge2, q) / det;
            if (u >= 0 && w >= 0 && u + w <= 1 && d >= 0 && d <= hitInfo.distance)
                hitInfo = new RaycastHit { point = ray.origin + ray.direction * d, collider = this, triangleIndex = i / 3, distance = d };
        }
        return hitInfo.collider != null;
    }
}

public class MeshCollider : Collider
{
    public Mesh sharedMesh
    {
        get => shape;
        set => shape = value;
    }
}

public static class Physics
{
    /// <summary>
    /// The default mask takes every layer; Unity's default leaves out the Ignore Raycast layer.
    /// </summary>
    public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.MaxValue, -1);

    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
    {
        hitInfo = new RaycastHit { distance = distance };
        foreach (Collider c in Colliders(layerMask))
            if (c.Raycast(ray, out RaycastHit hit, hitInfo.distance))
                hitInfo = hit;
        return hitInfo.collider != null;
    }

    public static Collider[] OverlapSphere(Vector3 position, float radius) => OverlapSphere(position, radius, -1);

    public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
        Array.FindAll(Colliders(layerMask), c =>
        {
            Bounds b = c.bounds;
            Vector3 nearest = position;
            for (int k = 0; k < 3; k++)
                nearest[k] = Mathf.Clamp(position[k], b.min[k], b.max[k]);
            return (nearest - position).sqrMagnitude <= radius * radius;
        });

    // Enabled colliders of active objects on the mask's layers.
    static Collider[] Colliders(int layerMask) =>
        Engine.objects.FindAll(o => (layerMask & 1 << o.layer) != 0 && o.activeSelf && o.collider != null && o.collider.enabled).ConvertAll(o => o.collider).ToArray();
}

public class Camera : Behaviour
{
    public static Camera main => Engine.objects.Find(o => o.tag == "MainCamera" && o.activeSelf)?.GetComponent<Camera>();

    public Ray ScreenPointToRay(Vector3 position)
    {
        float scale = (float)Math.Tan(Math.PI / 6) / (Screen.height / 2f);
        Vector3 direction = new Vector3((position.x - Screen.width / 2f) * scale, (position.y - Screen.height / 2f) * scale, 1);
        // The ray starts at the camera itself, with a fixed 60-degree vertical view; Unity starts
        // it on the near clipping plane and uses the camera's field of view.
        return new Ray(transform.position, transform.TransformDirection(direction));
    }
}
