/*
 * Asset tying a cutscene id to its ordered script lines and a flag saying whether it may be
 * skipped.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(menuName = "CutsceneData ScriptableObject")]
public class CutsceneDataContainer : ScriptableObject
{
    public int cutsceneID;

    public CutsceneScript[] cutsceneScripts;

    public bool isAbleToSkip;
}
