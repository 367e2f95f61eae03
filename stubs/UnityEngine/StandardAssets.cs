// Replacements for Unity's Standard Assets scripts MouseLook, FPSInputController and CharacterMotor.
using UnityEngine;

// Turns its object about Y by "Mouse X", or about X by "Mouse Y" when vertical is set.
public class MouseLook : MonoBehaviour
{
    public float sensitivityX = 15;
    public float sensitivityY = 15;
    public bool vertical;

    public void Update()
    {
        Vector3 angles = transform.localEulerAngles;
        if (vertical)
            angles.x -= Input.GetAxis("Mouse Y") * sensitivityY;
        else
            angles.y += Input.GetAxis("Mouse X") * sensitivityX;
        transform.localEulerAngles = angles;
    }
}

// Hands (Horizontal, 0, Vertical) to the CharacterMotor beside it as the wanted move.
public class FPSInputController : MonoBehaviour
{
    public void Update()
    {
        gameObject.GetComponent<CharacterMotor>().inputMoveDirection = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
    }
}

// Moves its object by the wanted move, at walking speed, along its own facing.
public class CharacterMotor : MonoBehaviour
{
    public Vector3 inputMoveDirection;
    public float speed = 6;

    /// <summary>
    /// Unlike the Standard Assets motor: no gravity, no collisions, no CharacterController.
    /// </summary>
    public void Update()
    {
        transform.Translate(inputMoveDirection * speed * Time.deltaTime);
    }
}
