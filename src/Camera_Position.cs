using UnityEngine;

/// <summary>
/// Copies the target's position every frame; CameraPosition must be set or Update throws.
/// </summary>
public class Camera_Position : MonoBehaviour
{
    public Transform CameraPosition;

    // Update is called once per frame
    void Update()
    {
        transform.position = CameraPosition.position;
    }
}
