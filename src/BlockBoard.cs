/*
 * Holds the board's shaker, seeded in Awake with the board's local position, and reparents tiles
 * onto the board.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlockBoard : Singleton<BlockBoard>{

    [SerializeField] public BoardShaker boardShaker;

    void Awake()
    {
        this.boardShaker.InitPos(this.transform.localPosition);
    }

    public void addTile(TileSlot tile)
    {
        tile.transform.transform.SetParent(this.transform);
    }
}
