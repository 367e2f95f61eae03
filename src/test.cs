using UnityEngine;

/// <summary>
/// Uses the camera on this same object for the mouse ray.
/// </summary>
public class test : MonoBehaviour {

public void Update () {
     // The Raycast function will throw a ray from a point in space,
     // in a direction and return true or false if it hits something
     // within a specified distance


     // First we need to store the information about what we hit, so
     // we'll declare a RaycastHit variable and send it to the function
     RaycastHit hit;


     // If we do hit something then process
     // the information we recieved.
     // The stuff below will draw debug lines around
     // the triangle where the raycast hit.
     if(Physics.Raycast (camera.ScreenPointToRay(Input.mousePosition), out hit)) {
        // Only mesh colliders give a meaningful triangleIndex; any other hit is skipped.
        MeshCollider col = hit.collider as MeshCollider;

        if (col == null || col.sharedMesh == null)
            return;

        Mesh mesh = col.sharedMesh;
        Vector3[] vertices = mesh.vertices;
        int[] triangles = mesh.triangles;

        // Each triangle takes three consecutive entries in triangles, so hit triangle t uses
        // entries 3t to 3t+2.
        Vector3 p0 = vertices[ triangles[hit.triangleIndex * 3 + 0] ];
        Vector3 p1 = vertices[ triangles[hit.triangleIndex * 3 + 1] ];
        Vector3 p2 = vertices[ triangles[hit.triangleIndex * 3 + 2] ];
        Transform hitTransform = hit.collider.transform;
        // The vertices are in the collider's local space; Debug.DrawLine needs world positions.
        p0 = hitTransform.TransformPoint(p0);
        p1 = hitTransform.TransformPoint(p1);
        p2 = hitTransform.TransformPoint(p2);

        Debug.DrawLine(p0, p1);
        Debug.DrawLine(p1, p2);
        Debug.DrawLine(p2, p0);
    }

}
}
