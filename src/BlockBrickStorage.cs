/*
 * Holds lists of brick prefabs for each position type in a ScriptableObject asset and spawns a new
 * instance chosen by position and hit points.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "Model/createModel/BlockBrickPrefabStorage")]
public class BlockBrickStorage : ScriptableObject
{
    [SerializeField]
    List<GameObject> midBrickPrefabs = new List<GameObject>();
    [SerializeField]
    List<GameObject> onlyBrickPrefabs = new List<GameObject>();
    [SerializeField]
    List<GameObject> leftBrickPrefab = new List<GameObject>();
    [SerializeField]
    List<GameObject> rightBrickPrefab = new List<GameObject>();

    


    /// <summary>
    /// Picks the list for posType, then instantiates the prefab at index hp-1, so hp 1 gives
    /// element 0 and hp 3 gives element 2; hp below 1 or past the end of the list throws.
    /// </summary>
    public GameObject GetObject(BRICK_POS_TYPE posType, int hp)
    {
        List<GameObject> list = null;
        switch (posType)
        {
            case BRICK_POS_TYPE.ONLY:
                list = onlyBrickPrefabs;
                break;                
            case BRICK_POS_TYPE.MID:
                list = midBrickPrefabs;
                break;
            case BRICK_POS_TYPE.LEFT:
                list = leftBrickPrefab;
                break;                
            case BRICK_POS_TYPE.RIGHT:
                list = rightBrickPrefab;
                break;
        }
        return Instantiate(list[hp-1]);
    }

}
