/*
 * Logs each child's Image sprite name and local position, sorted by sprite name, so a layout can
 * be read off.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GetEpisodeObjectInfo : MonoBehaviour
{
    public void ShowInfo()
    {
        var tr = transform;
        var spritePositions = new SortedDictionary<string, Vector3>();
        for(var i=0;i< tr.childCount; i++)
        {
            var child = tr.GetChild(i);
            // Each child needs an Image with a sprite, and two children sharing a sprite name make
            // Add throw.
            spritePositions.Add(child.GetComponent<Image>().sprite.name, child.localPosition);
        }

        foreach(var key in spritePositions.Keys)
        {
            Debug.LogFormat("{0} {1}", key, spritePositions[key]);
        }
    }
}
