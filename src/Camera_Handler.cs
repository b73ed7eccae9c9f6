/*
 * Mouse-look camera that follows the player. Each frame the mouse deltas add to yaw and pitch. The
 * camera takes both, while CameraOrientation takes only the yaw, and the camera eases toward an
 * offset behind the player. Start locks and hides the cursor.
 */
using UnityEngine;

public class Camera_Handler : MonoBehaviour
{
     public float sensX;
    public float sensY;
    public Vector3 cameraOffset; // Offset para posicionar a câmera atrás do jogador

    public Transform CameraOrientation;
    public Transform player;

    float rotateX;
    float rotateY;
    void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    void Update()
    {
        float mouseX = Input.GetAxisRaw("Mouse X") * Time.deltaTime * sensX;
        float mouseY = Input.GetAxisRaw("Mouse Y") * Time.deltaTime * sensY;

        rotateY += mouseX;
        rotateX -= mouseY;

        // Pitch stays within ±90 degrees so the view cannot flip over.
        rotateX = Mathf.Clamp(rotateX, -90f, 90f);

        // Rotate the camera
        transform.rotation = Quaternion.Euler(rotateX, rotateY, 0);
        CameraOrientation.rotation = Quaternion.Euler(0, rotateY, 0);

        // Posicionar a câmera atrás do jogador
        Vector3 targetPosition = player.position + player.TransformDirection(cameraOffset);
        // Moving a fraction of the distance each frame gives a smooth follow rather than a hard
        // snap.
        transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * 5f);
    }
}
