using UnityEngine;

/// <summary>
/// Walks the player from the movement axes along the camera's yaw (Camera_Handler's
/// CameraOrientation); Combat_Handler reads isMoving to roll encounters.
/// </summary>
public class MovePlayer : MonoBehaviour
{
    public float speed = 5f;
    public Transform orientation;
    public bool isMoving;

    void Update()
    {
        float horizontal = Input.GetAxisRaw("Horizontal");
        float vertical = Input.GetAxisRaw("Vertical");
        isMoving = horizontal != 0 || vertical != 0;
        transform.position += (orientation.forward * vertical + orientation.right * horizontal) * (speed * Time.deltaTime);
    }
}
