using UnityEngine;

/// <summary>
/// Shakes the main camera for 0.2 s. The offset of each frame is taken back the next frame, so the
/// camera's own movement is kept.
/// </summary>
public class CameraShake : MonoBehaviour
{
    const float SHAKE_TIME = 0.2f;
    const float SHAKE_RANGE = 0.1f;

    float restTime;
    Vector3 offset;

    public static void Shake()
    {
        Camera camera = Camera.main;
        if (camera == null)
        {
            return;
        }
        CameraShake shake = camera.GetComponent<CameraShake>();
        if (shake == null)
        {
            shake = camera.gameObject.AddComponent<CameraShake>();
        }
        shake.restTime = SHAKE_TIME;
    }

    void LateUpdate()
    {
        transform.position -= offset;
        offset = Vector3.zero;
        if (restTime > 0)
        {
            restTime -= Time.deltaTime;
            offset = new Vector3(Random.Range(-SHAKE_RANGE, SHAKE_RANGE), Random.Range(-SHAKE_RANGE, SHAKE_RANGE), 0);
            transform.position += offset;
        }
    }
}
