/*
 * Places dig prefabs where a centre-screen ray meets the diggable layer. On a left click, Update
 * casts the ray and hands the hit point to Digg. Digg logs the placement in diggLog, spawns the
 * chosen prefab under meshesParent, and then scans the mesh vertices of nearby colliders. Start
 * must run before Digg because it creates diggLog.
 */
using UnityEngine;

[System.Serializable]
public class DiggInstructions
{
    public Vector3 position;
    public Quaternion rotation;
    public int diggObjectIndex;
}

/// <summary>
/// Only reacts to clicks and sphere queries, and keeps a log of every placement it makes.
/// </summary>
public class DiggererControl : MonoBehaviour
{
    //Mesh digging experiment - couldnt find the way to make it;
    public GameObject[] diggObjects;
    public Transform meshesParent;
    /// <summary>
    /// Holds one DiggInstructions per Digg call, in call order.
    /// </summary>
    private UnityScript.Lang.Array diggLog;
    private RaycastHit hit;
    /// <summary>
    /// Bit 8 set, so the ray can hit layer 8 only.
    /// </summary>
    private int diggLayerMask = 1 << 8;
    public float diggRange = 5f;
    /// <summary>
    /// Only read here, so it stays 0 and the first prefab is always the one placed.
    /// </summary>
    private int currentDiggObjectIndex;

    public void Digg(Vector3 position, Quaternion rotation, int diggObjectIndex)
    {
        DiggInstructions newInstructions = new DiggInstructions();

        newInstructions.position = position;
        newInstructions.rotation = rotation;
        newInstructions.diggObjectIndex = diggObjectIndex;

        diggLog.Push(newInstructions);

        GameObject newObject = Instantiate(diggObjects[diggObjectIndex], position, rotation) as GameObject;
        newObject.transform.parent = meshesParent;

        // The diagonal of the new object's bounds sets the search radius; for example, a 1x1x1 box
        // gives about 1.73.
        float diggSize = newObject.collider.bounds.size.magnitude;

        Collider[] hitColliders = Physics.OverlapSphere(position, diggSize);

        Mesh mesh;
        Vector3 vert;
        for (int i = 0; i < hitColliders.Length; i++)
        {
            // Colliders without a MeshFilter have no vertices to inspect.
            if (hitColliders[i].gameObject.GetComponent<MeshFilter>() == null)
            {
                continue;
            }
            mesh = hitColliders[i].gameObject.GetComponent<MeshFilter>().mesh;

            for (int u = 0; u < mesh.vertices.Length; u++)
            {
                vert = mesh.vertices[u] - position;
                if (vert.sqrMagnitude > diggSize * diggSize)
                {

                }
            }
        }
    }

    public void Start()
    {
        diggLog = new UnityScript.Lang.Array();
    }

    public void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // The ray goes through the screen centre, not the mouse position, and stops at
            // diggRange.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0)), out hit, diggRange, diggLayerMask))
            {
                Digg(hit.point, Quaternion.identity, currentDiggObjectIndex);
            }
        }
    }
}
