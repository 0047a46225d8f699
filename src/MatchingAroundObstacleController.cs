/*
 * Applies a hit to the tiles next to a match. It gathers the four-direction neighbours of every
 * matched slot into one list without duplicates, then calls OnMatchingAround once on each.
 */
using System.Collections.Generic;

public class MatchingAroundObstacleController : Singleton<MatchingAroundObstacleController>
{
    /// <summary>
    /// Reused between calls; Check clears it first so neighbours from an earlier match are not hit
    /// again.
    /// </summary>
    List<TileSlot> aroundTiles = new List<TileSlot>();

    public void Check(List<TileSlot> matchingSlots)
    {
        Clear();
        CollectAroundObstacles(matchingSlots);
        AttackAroundObtacle();
    }

    private void Clear()
    {
        aroundTiles.Clear();
    }

    private void CollectAroundObstacles(List<TileSlot> matchingSlots)
    {
        MapDataManager mapDatamanager = Singleton<MapDataManager>.Instance;

        foreach(TileSlot tile in matchingSlots)
        {
            foreach(TileSlot aroundSlot in mapDatamanager.getTileSlot4Dir(tile))
            {
                CollectionUtil.AddUnique<TileSlot>(aroundTiles, aroundSlot);
            }
        }
    }

    private void AttackAroundObtacle()
    {
        for(int i=0; i<aroundTiles.Count; i++)
        {
            aroundTiles[i].OnMatchingAround();
        }
    }
}
