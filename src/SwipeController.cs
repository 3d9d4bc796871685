using UnityEngine;

/// <summary>
/// Turns a swipe into a flick: only while the game is in play and the player aims, a press and then a
/// release of the mouse button hand the drag, times the power, to GameManager.VelocityToApply.
/// </summary>
public class SwipeController : MonoBehaviour
{
    [SerializeField] private float power = 0.01f;

    private Vector3 pressPosition;
    private bool isPressed;

    private void Update()
    {
        if (GameManager.MyGameState != GameState.GamePlay || PlayerController.MyState != PlayerState.Aiming)
        {
            isPressed = false;
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            pressPosition = Input.mousePosition;
            isPressed = true;
        }
        if (Input.GetMouseButtonUp(0) && isPressed)
        {
            isPressed = false;
            GameManager._instance.VelocityToApply((Input.mousePosition - pressPosition) * power);
        }
    }
}
