/*
 * Turns centre-screen clicks into interactions. Hits on layers 12, 13 and 14 call into Plate to
 * use the plate, win, or play the locked-door sound. A hit on layer 11 digs, but only once the
 * static canDigg flag is set, which Plate.TakeSpork does. DiggSphere swaps nearby layer-8 rubble
 * for a cubified prefab and carves layer-11 walls by pushing the vertices inside the sphere out to
 * its surface. Start needs a Plate component on plateStructure, or every later interaction call
 * fails.
 */
using UnityEngine;

public class DiggererCubes : MonoBehaviour
{
    //Cube whole-level dissasembly experiment - nice but too much clutter
    public GameObject littleCube;
    public GameObject cubifiedBigCube;
    public GameObject dustCloudPrefab;
    public GameObject plateStructure;
    private Plate plate;
    private RaycastHit hit;
    /// <summary>
    /// Layers 11 through 14; layer 11 is the one left to the dig branch.
    /// </summary>
    private int diggLayerMask = 1 << 14 | 1 << 11 | 1 << 13 | 1 << 12;
    public float diggRange = 5f;
    public float diggSize = 4f;
    private int currentDiggObjectIndex;
    /// <summary>
    /// Static, so the flag is shared by every instance and can be flipped from Plate without a
    /// reference.
    /// </summary>
    public static bool canDigg = false;

    public void DiggSphere(Vector3 position, float size)
    {
        //gets a bunch of rubble from somewhere and digs it out. makes it into simple geometry.
        Collider[] hitCollidersRubble = Physics.OverlapSphere(position, size, 1 << 8);
        // Rubble is gathered by the sphere regardless of which layer the ray hit.
        for (int i = 0; i < hitCollidersRubble.Length; i++)
        {
            CubifySimple(hitCollidersRubble[i].gameObject);
        }

        //creates holes in the walls and deletes some walls
        Collider[] hitColliders = Physics.OverlapSphere(position, size, 1 << 11);
        int counter = 0;
        Mesh mesh;
        Vector3 vert = Vector3.zero;
        Vector3[] meshVertices = null;
        Vector3[] meshNormals = null;

        for (int i = 0; i < hitColliders.Length; i++)
        {
            counter = 0;
            // Each layer-11 collider must carry a MeshFilter and a MeshCollider. Reading .mesh
            // gives this object its own mesh instance, so the carving does not touch the shared
            // asset.
            mesh = hitColliders[i].gameObject.GetComponent<MeshFilter>().mesh;
            // The arrays are edited as copies and must be written back to the mesh afterwards.
            meshVertices = mesh.vertices;
            meshNormals = mesh.normals;
            for (int u = 0; u < meshVertices.Length; u++)
            {
                // Vertices are moved into world space so their distance can be compared with the
                // world-space hit point.
                vert = hitColliders[i].transform.TransformPoint(meshVertices[u]); // lets go!

                if ((vert - position).sqrMagnitude < size * size)
                {
                    counter++;
                    // Projects the vertex radially onto the sphere's surface; with the centre at
                    // the origin and size 4, a vertex at (1,0,0) moves to (4,0,0).
                    vert = position + (vert - position).normalized * size;

                    // Points the normal toward the sphere centre; RecalculateNormals below
                    // recomputes the normals of walls that survive.
                    meshNormals[u] = hitColliders[i].transform.TransformDirection((position - vert).normalized);

                    // Converted back to local space before being stored in the mesh.
                    meshVertices[u] = hitColliders[i].transform.InverseTransformPoint(vert);
                }
            }
            mesh.vertices = meshVertices;
            mesh.normals = meshNormals;

            // Removes a wall when exactly 24 of its vertices fell inside the sphere; for a
            // 24-vertex box mesh, that means the whole wall was inside.
            if (counter == 24)
            {
                Destroy(hitColliders[i].gameObject);
            }
            else
            {
            mesh.RecalculateNormals();

            // Reassigning the carved mesh keeps collisions and later raycasts in step with the
            // visible hole.
            hitColliders[i].gameObject.GetComponent<MeshCollider>().sharedMesh = mesh; //WALLZ NOT SOLIDZ
            }
        }
    }

    /// <summary>
    /// Parents the prefab to the rubble so it moves with it. Removing the renderer and collider
    /// hides the original and keeps later sphere queries from finding it again.
    /// </summary>
    public void CubifySimple(GameObject go)
    {
        GameObject instcube = Instantiate(cubifiedBigCube, go.transform.position, Quaternion.identity) as GameObject;
        instcube.transform.parent = go.transform;

        Destroy(go.renderer);
        Destroy(go.collider);
    }

    public void Cubify(GameObject go)
    {
        // Starts at the minimum corner of a bounds box centred on the transform, offset by half a
        // unit so each unit cube sits centred in its cell.
        Vector3 nextPosition = go.transform.position - go.collider.bounds.size * 0.5f + new Vector3(0.5f, 0.5f, 0.5f);

        // Sizes are rounded, so a 2.4-unit side gives 2 cubes; a 2x1x3 bounds gives 6 cubes.
        int xAxis = Mathf.RoundToInt(go.collider.bounds.size.x);
        int yAxis = Mathf.RoundToInt(go.collider.bounds.size.y);
        int zAxis = Mathf.RoundToInt(go.collider.bounds.size.z);

        GameObject block = null;
        for (int x = 0; x < xAxis; x++)
        {

            for (int y = 0; y < yAxis; y++)
            {

                for (int z = 0; z < zAxis; z++)
                {
                    block = Instantiate(littleCube, nextPosition, Quaternion.identity) as GameObject;
                    block.transform.parent = go.transform;

                    nextPosition.z++;
                }
                // Rewinds z after each column and y after each layer so the next row starts at the
                // minimum corner again.
                nextPosition.z -= zAxis;
                nextPosition.y++;

            }
            nextPosition.y -= yAxis;
            nextPosition.x++;
        }

        Destroy(go.renderer);
        Destroy(go.collider);
    }

    public void Start()
    {
        plate = plateStructure.GetComponent<Plate>();
    }

    public void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
        // Every click locks the cursor, whichever branch follows.
        Screen.lockCursor = true;

            if (Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0)), out hit, diggRange, diggLayerMask))
            {
                 if (hit.collider.gameObject.layer == 12)
                 {
                    plate.UsePlate();

                 }
                else if (hit.collider.gameObject.layer == 13)
                 {
                    // WinGame is a coroutine, so it is started on Plate's behaviour to run there.
                    plate.StartCoroutine(plate.WinGame());
                }

                else if (hit.collider.gameObject.layer == 14)
                {
                    plate.PlaySoundDoorLocked();
                }
                else
                {
                    // Layer-11 hits only dig after the spork has been taken.
                    if (canDigg)
                    {
                        plate.PlaySoundDig();
                        DiggSphere(hit.point, diggSize);
                        Instantiate(dustCloudPrefab, hit.point, Quaternion.identity);
                    }
                }
            }
        }
    }
}
