using UnityEngine;

/// <summary>
/// Moves and zooms the main camera; while a shot coin is followed, the camera's x stays on it.
/// </summary>
public class CameraController : MonoBehaviour
{
    public static CameraController _instance;

    private Camera myCamera;
    private Transform coinToFollow;

    private void Awake()
    {
        _instance = this;
        myCamera = GetComponent<Camera>();
    }

    private void Update()
    {
        if (coinToFollow != null)
        {
            ChangeCameraXPos(coinToFollow.position.x);
        }
    }

    public void ChangeCameraSize(float size)
    {
        myCamera.orthographicSize = size;
    }

    public void ChangeCameraXPos(float xPos)
    {
        transform.position = new Vector3(xPos, transform.position.y, transform.position.z);
    }

    public void StartToFollowShotCoin(Transform coin)
    {
        coinToFollow = coin;
    }

    public void StopFollowingCoin()
    {
        coinToFollow = null;
    }
}
