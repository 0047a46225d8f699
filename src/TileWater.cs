/*
 * Declares a Tile subclass with no members of its own.
 */
using UnityEngine;

public class TileWater : Tile {
}
