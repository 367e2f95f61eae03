/*
 * Destroys its own GameObject once accumulated frame time passes time seconds.
 */
using UnityEngine;

public class selfDestruct : MonoBehaviour
{
    public float time = 3f;
    private float timer;

    public void Update()
    {
        timer += Time.deltaTime;

        // With timeScale zero, deltaTime stays zero and this never fires.
        if (timer > time)
        {
            Destroy(this.gameObject);
        }
    }
}
