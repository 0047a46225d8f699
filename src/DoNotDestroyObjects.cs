/*
 * Keeps this object alive across scene loads from Awake on.
 */
using UnityEngine;

public class DoNotDestroyObjects : MonoBehaviour
{

    private void Awake()
    {
        DontDestroyOnLoad(this);
    }
}
