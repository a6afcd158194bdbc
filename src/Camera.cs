/*
 * Follow camera that eases each LateUpdate toward the target object, offset by cameraVec (x
 * subtracted, y and z added), and stops rising once the target height would reach yMax.
 */
using UnityEngine;
using UniRx.Triggers;
using UniRx;

public class Camera : MonoBehaviour
{
    [SerializeField] private GameObject obj;
    [SerializeField] private float yMax;
    [SerializeField] private Vector3 cameraVec;
    [SerializeField] private float cameraSpeed;

    void Start()
    {
    }

    void LateUpdate()
    {
        float targetY = obj.transform.position.y + cameraVec.y;
        if (yMax <= targetY)
        {
            // Aiming at the current height instead of clamping means the camera holds wherever it
            // was when the limit was crossed.
            targetY = transform.position.y;
        }
        // The lerp factor is cameraSpeed times deltaTime, so a speed of 5 at 60 fps closes about
        // 8% of the remaining gap each frame.
        transform.position = Vector3.Lerp(transform.position, new Vector3(obj.transform.position.x - cameraVec.x, targetY, obj.transform.position.z + cameraVec.z), cameraSpeed * Time.deltaTime);
    }
}
