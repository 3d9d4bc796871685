/*
 * Spawns and launches coins. ShotCoin plays the flick animation, spawns a coin under the spawn
 * point and gives it velocity, then notifies the player, game and camera singletons and starts the
 * launch sounds. Update stores this object's viewport position in testVec.
 */
using UnityEngine;

public class GameController : MonoBehaviour
{
    public static GameController _instance;
    public CoinManager coinPrefab;

    public Transform coinInitialPosition;

    public Transform testTr;
    public Vector3 testVec;


    public Animator handAnimator;

    void Update()
    {
        testVec = Camera.main.WorldToViewportPoint(transform.position);      
    }

    private void Awake()
    {
        _instance = this;
    }
    public void ShotCoin(Vector3 velocity)
    {
        handAnimator.SetBool("Flick",true);
        // The coin must exist before AddVelocity, and GameManager.CoinShot below then spends one
        // of the round's coins.
        CoinManager coinSpawned = Instantiate(coinPrefab, coinInitialPosition.position, Quaternion.identity,coinInitialPosition);
        coinSpawned.AddVelocity(velocity);

        PlayerController._instance.Shooting();
        GameManager._instance.CoinShot();
        CameraController._instance.StartToFollowShotCoin(coinSpawned.transform);

        SoundManager._instance.Play("CoinFlick");
        SoundManager._instance.Play("CoinSpin");
    }
}
