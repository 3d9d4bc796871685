/*
 * Raises its Inspector-assigned event when SuccessfullyTriggered is called, as CoinManager does on
 * a pot.
 */
using UnityEngine;
using UnityEngine.Events;

public class TriggerReaction : MonoBehaviour
{
    public UnityEvent OnTriggered;

    public void SuccessfullyTriggered()
    {
        if(OnTriggered != null)
        {
            OnTriggered.Invoke();
        }
    }
}
