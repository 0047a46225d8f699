/*
 * Enables or disables the serialized SpriteMask through On and Off.
 */
using UnityEngine;

public class SpriteMaskControl : MonoBehaviour
{
    [SerializeField]
    SpriteMask mask;

    void Awake()
    {
    }

    public void On()
    {
        mask.enabled = true;
    }

    public void Off()
    {
        mask.enabled = false;
    }
}
