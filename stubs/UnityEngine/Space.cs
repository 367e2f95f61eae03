// Stand-in for Unity's space and physics API (UnityEngine): vectors, transforms, meshes, colliders,
// raycasts by triangles, overlap tests by world bounds and a 60-degree perspective camera.
// Rotations are Euler angles in degrees, applied about Z, then X, then Y, as in Unity.
using System;

namespace UnityEngine;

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

    // Keeps the world position.
    public Transform parent
    {
        get => parentTransform;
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
    Vector3[] vertexArray, normalArray;
    public int[] triangles;

    public Vector3[] vertices
    {
        get => (Vector3[])vertexArray.Clone();
        set => vertexArray = value;
    }

    public Vector3[] normals
    {
        get => (Vector3[])normalArray.Clone();
        set => normalArray = value;
    }

    public void RecalculateNormals()
    {
        normalArray = new Vector3[vertexArray.Length];
        for (int i = 0; i < triangles.Length; i++)
        {
            int first = i - i % 3;
            Vector3 a = vertexArray[triangles[first]];
            normalArray[triangles[i]] += Vector3.Cross(vertexArray[triangles[first + 1]] - a, vertexArray[triangles[first + 2]] - a);
        }
        for (int i = 0; i < normalArray.Length; i++)
            normalArray[i] = normalArray[i].normalized;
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

    public Bounds bounds
    {
        get
        {
            Bounds b = new Bounds { min = transform.TransformPoint(shape.vertices[0]) };
            b.max = b.min;
            foreach (Vector3 v in shape.vertices)
                for (int k = 0; k < 3; k++)
                {
                    b.min[k] = Math.Min(b.min[k], transform.TransformPoint(v)[k]);
                    b.max[k] = Math.Max(b.max[k], transform.TransformPoint(v)[k]);
                }
            return b;
        }
    }

    // The nearest triangle that the ray crosses within maxDistance.
    public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
    {
        hitInfo = new RaycastHit { distance = maxDistance };
        int[] t = shape.triangles;
        for (int i = 0; enabled && gameObject.activeSelf && !destroyed && i < t.Length; i += 3)
        {
            Vector3 a = transform.TransformPoint(shape.vertices[t[i]]);
            Vector3 edge1 = transform.TransformPoint(shape.vertices[t[i + 1]]) - a, edge2 = transform.TransformPoint(shape.vertices[t[i + 2]]) - a;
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
            Vector3 nearest = position;
            for (int k = 0; k < 3; k++)
                nearest[k] = Mathf.Clamp(position[k], c.bounds.min[k], c.bounds.max[k]);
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
        return new Ray(transform.position, transform.TransformDirection(direction));
    }
}
