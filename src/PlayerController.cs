/*
 * Singleton holding whether the player is aiming or shooting. StartGame and StartAiming set Aiming
 * and Shooting sets Shooting; the static MyState works through _instance and so needs Awake to
 * have run.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public static PlayerController _instance;

    public PlayerState myState;

    public static PlayerState MyState
    {
        get { return _instance.myState; }
        set{ 
            
            _instance.myState = value;
            }
    }

    private void Awake()
    {
        _instance = this;
    }

    public void StartGame()
    {
        StartAiming();
    }

    public void StartAiming()
    {
        MyState = PlayerState.Aiming;
    }

    public void Shooting()
    {
        MyState = PlayerState.Shooting;
    }
}

public enum PlayerState
{
    Aiming =0,
    Shooting =1
}
