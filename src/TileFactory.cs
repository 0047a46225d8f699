/*
 * Spawns tiles from the pool named TilePool and despawns them back into it. Each tile code is
 * first reduced to the spec code whose prefab is used, while the tile keeps its full original
 * code.
 */
using PathologicalGames;
using System;
using UnityEngine;

public class TileFactory : Singleton<TileFactory>
{
	[SerializeField]
	private BlockSpecDB blockSpecDB;
	public Tile GetTileByName(string code)
	{
		string altCode = GetCode(code);
		var spec = blockSpecDB.getBlockSpec(altCode);
		string prefabName = spec.prefab.name;
		Tile tile = PoolManager.Pools["TilePool"].Spawn(prefabName).GetComponent<Tile>();
		tile.OnFromPool();
		tile.SetData(spec);
        tile.SetOriginalCode(code);

		return tile;
	}

	private string GetCode(string code)
	{
		// If the code is over three characters, its first four are matched against the two sofa
		// codes. If it is exactly three, its first two are matched against the ice cover code.
		// Anything else is returned unchanged.
		if (code.Length > 3)
		{
			var prefixOf4 = code.Substring(0, 4);
			if (prefixOf4.Equals(GameDefine.TILE_HIDE_SOFA_CODE1))
			{
				return GameDefine.TILE_HIDE_SOFA_CODE1;
			}
			if (prefixOf4.Equals(GameDefine.TILE_HIDE_SOFA_CODE2))
			{
				return GameDefine.TILE_HIDE_SOFA_CODE2;
			}
		}
		else if (code.Length > 2)
		{
			var prefixOf2 = code.Substring(0, 2);
			if (prefixOf2.Equals(GameDefine.TILE_COVER_ICE))
			{
				return GameDefine.TILE_COVER_ICE;
			}
		}

		return code;
	}

	public void ReturnTile(Tile tile)
	{
        tile.OnReturnToPool();
        PoolManager.Pools["TilePool"].Despawn(tile.transform);
    }
}
