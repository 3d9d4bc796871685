/*
 * Tags an environment object with the name that CoinManager maps to a contact sound.
 */
using UnityEngine;

public class NameHolderScript : MonoBehaviour
{
    public EnvObjectNames myName;
}

public enum EnvObjectNames
{
    Balloon =0,
    Bottle =1,
    File =2,
    Glass =3,
    Lamp =4,
    Ruler =5,
    Stepler =6,
    Table =7,
    Tennis =8,
    Star =9,
    Floor =10
}
