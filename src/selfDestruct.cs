using System;
using UnityEngine;

[Serializable]
public class selfDestruct : MonoBehaviour
{
    public float time = 3f;
    private float timer;

    public virtual void Update()
    {
        timer += Time.deltaTime;

        if (timer > time)
        {
            Destroy(this.gameObject);
        }
    }
}
