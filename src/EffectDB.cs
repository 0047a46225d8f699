/*
 * Asset holding a list of effect prefabs for other code to use.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "Model/createModel/EffectDB")]
public class EffectDB : ScriptableObject
{
    public List<GameObject> effectPrefabList;
}
