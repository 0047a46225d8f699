/*
 * Hammer item slot type with no members of its own; all its behaviour comes from UIHardItem.
 */
using UnityEngine;

public class UIHammer : UIHardItem
{
}
