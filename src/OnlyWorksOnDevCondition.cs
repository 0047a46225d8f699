/*
 * Destroys its own GameObject in Awake, so nothing attached to it persists.
 */
using UnityEngine;

public class OnlyWorksOnDevCondition : MonoBehaviour
{
    void Awake()
    {
        Destroy(this.gameObject);

    }

}
