using UnityEngine;

/// <summary>
/// Tag read by CoinManager to choose an impact sound.
/// </summary>
public class NameHolderScript : MonoBehaviour
{
    public EnvObjectNames myName;
}
