/*
 * Each frame, turns go to face the main camera, then zeroes whichever local Euler angles are
 * locked, for example keeping the object upright.
 */
using UnityEngine;

public class billboard : MonoBehaviour {

	public bool lockX;
	public bool lockY;
	public bool lockZ;



	public void Update () {
		go.transform.LookAt(Camera.main.transform);
		Vector3 angles;
		if (lockX)
		{
		angles = go.transform.localEulerAngles;
		angles.x = 0;
		go.transform.localEulerAngles = angles;
		}
		if (lockY)
		{
		angles = go.transform.localEulerAngles;
		angles.y = 0;
		go.transform.localEulerAngles = angles;
		}
		if (lockZ)
		{
		angles = go.transform.localEulerAngles;
		angles.z = 0;
		go.transform.localEulerAngles = angles;
		}
	}

	public GameObject go;

}
