/*
 * Serializable option entry: a numeric option id paired with its value stored as text.
 */
using UnityEngine;

[System.Serializable]
public class OptionInfo
{
    public int oid;

    public string option_value;
}
