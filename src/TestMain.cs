/*
 * Destroys its own GameObject during Awake, so this object never stays loaded.
 */
using UnityEngine;

public class TestMain : MonoBehaviour
{
    void Awake()
    {
        Destroy(this.gameObject);
    }

}
