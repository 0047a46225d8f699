/*
 * Marker component; Tutorial_FirstSlot looks one up with FindObjectOfType when building its steps.
 */
using UnityEngine;

public class TutorialObjectTag : MonoBehaviour
{
    public Enum_TutorialCode targetTutorialCode;
}
