using System.Collections.Generic;

/// <summary>
/// Game constants.
///
/// Code scheme (level data, BlockSpecDB codes, goal keys). Codes are case-sensitive.
///
/// Slots in block_data:  ""  empty slot, "0" no slot (blocking), "bla" locked slot.
///
/// Blocks (BlockFactory.GetBlock; every code is 2+ characters except R, T, B):
///   b1 .. b7      general blocks; the colour digit is character [1] ("b" + colour).
///   br            BLOCK_RANDOM: a random general block. In block_data the slot is filled so that
///                 it makes no line of 3 and no 2x2; in drop_block_data it is skipped; a queued
///                 "br" in the spawner takes one weighted pick from drop_rate.
///   R             ROCKET. Level code: R + direction ('0' COL, '1' ROW, 'r' random) + colour
///                 (a general code, or 'r' for a random one): "R0b3", "R1b5", "Rrr", "R0r".
///   T             TNT. Level code: T + colour: "Tb2", "Tr".
///   B             BOOMERANG. Level code: B + colour: "Bb4", "Br".
///                 R, T and B are reserved first characters: no other code starts with them.
///   u0            UFO, as made by a 5-line match (no colour of its own).
///   u1 .. u7      UFO of one colour ("u" + the colour digit of a general code).
///                 UFO_CODES holds u0 .. u7.
///   mrr mtt mbb   mixes: rocket x2, TNT x2, boomerang x2,
///   mrt mtb mrb   TNT + rocket, TNT + boomerang, rocket + boomerang,
///   mur mub mut   UFO + rocket, UFO + boomerang, UFO + TNT,
///   muu           UFO x2.
///   fl            flamingo, the bring-down item (spawned by the spawner, goal key in bring-down).
///   ch            cherry (sits under a pudding).
///   ocu           cushion.
///   oto           toaster (oto + any characters, e.g. "otoa"); goal key "otob".
///   opu + HP      pudding cover, e.g. "opu6" (HP 1..6); goal key "opu1".
///   oro + HP      rope cover, e.g. "oro4" (HP 1..4); goal key "oro1".
///   oac + HP      acrylic cover, e.g. "oac2".
///                 (Covers go in block_cover_data, over a block of block_data.)
///   obr + HP      red brick, e.g. "obr3".
///   obg + HP      gray brick, e.g. "obg3".
///   ow  [+ HP]    wood: "ow" is 1 HP, "ow3" 3 HP; goal key "ow". No other code starts with "ow".
///   (HP is one digit, the code's last character.)
///
/// Tiles (TileFactory.GetTileByName; in tile and tile_cover_data as "col_row_code"):
///   tsp           (tile) splash tile (sprites tsp, tsp2, tsp3, tsp4) and the splash goal key.
///   ti + HP       (tile_cover_data) ice cover, e.g. "ti2"; TILE_HIDE_COVER_CODE is "ti1".
///                 No other 3-character tile code starts with "ti".
///   tsf1, tsf2    (tile) sofa A and sofa B, hidden goals. Level code: sofa code + any character
///                 (not '_') + width digit + height digit, e.g. "tsf1-42" (4 wide, 2 high);
///                 goal keys "tsf1g", "tsf2g".
///   tpi, twa      (tile) pipe, water: plain codes.
///
/// Game modes (LevelData.game_mode): 1 tile, 2 splash, 3 bring-down.
/// Board: 9 x 9 cells, one unit apart; cell (0,0) at the board origin, rows go up.
/// </summary>
public static class GameDefine
{
    // Special blocks: one character each (BlockFactory compares the first character).
    public const string ROCKET = "R";
    public const string TNT = "T";
    public const string BOOMERANG = "B";
    public const string UFO = "u0";
    public static readonly List<string> UFO_CODES = new List<string> { "u0", "u1", "u2", "u3", "u4", "u5", "u6", "u7" };

    // Mix blocks
    public const string RocketX2 = "mrr";
    public const string TNTX2 = "mtt";
    public const string BOOMERANG_X2 = "mbb";
    public const string TNT_Rocket = "mrt";
    public const string TNTBoomerang = "mtb";
    public const string RocketBoomerang = "mrb";
    public const string UFO_Rocket = "mur";
    public const string UFO_Boomerang = "mub";
    public const string UFO_TNT = "mut";
    public const string UFOX2 = "muu";

    // Other blocks
    public const string BLOCK_RANDOM = "br";
    public const string BLOCK_FLAMINGO = "fl";
    public const string BLOCK_CUSHION = "ocu";
    public const string BLOCK_PUDDING_DEFAULT_CODE = "opu";
    public const string BLOCK_TOASTER_DEFAULT_CODE = "oto";
    public const string BLOCK_ROPE_DEFAULT_CODE = "oro";
    public const string BLOCK_BRICK_RED_DEFAULT_CODE = "obr";
    public const string BLOCK_BRICK_GRAY_DEFAULT_CODE = "obg";
    public const string BLOCK_ACRYLIC_DEFAULT_CODE = "oac";
    public const string BLOCK_WOOD_DEFAULT_CODE = "ow";

    // Tiles
    public const string TILE_SPLASH_CODE = "tsp";
    public const string TILE_COVER_ICE = "ti";
    public const string TILE_HIDE_COVER_CODE = "ti1";
    public const string TILE_HIDE_SOFA_CODE1 = "tsf1";
    public const string TILE_HIDE_SOFA_CODE2 = "tsf2";

    // Layers and pools
    public const string BLOCK_COLLECT_MOVE_LAYER = "Effect4";
    public const string BLOCK_POOL_NAME = "BlockPool";
    public const string EFFECT_POOL_NAME = "EffectPool";

    // Board
    public const int MAX_COL = 9;
    public const int MAX_ROW = 9;
    public const int CURRENT_MIN_COL = 0;
    public const int CURRENT_MAX_COL = MAX_COL - 1;
    public const int CURRENT_MIN_ROW = 0;
    public const int CURRENT_MAX_ROW = MAX_ROW - 1;
    public const float TILE_COL_INTERVAL = 1f;
    public const float TILE_ROW_INTERVAL = 1f;
    // Blocks closer than this collide.
    public const float BLOCK_DROP_DISTANCE = 1f;
    public const float DROP_SPEED = 10f;

    // Game modes
    public const int TILE_MODE = 1;
    public const int SPLASH_MODE = 2;
    public const int BRING_DOWN_MODE = 3;

    // Hard item ids (1-based)
    public const int HAMMER_IID = 1;
    public const int BOMB_IID = 2;

    public const int MATCHING_SCORE = 20;

    // Timings, in seconds
    public const float SWAP_DURATION = 0.2f;
    public const float ROCKET_INTERVAL = 0.05f;
    public const float ROCKET_LOCK_TIME = 0.5f;
    public const float TNT_LOCK_TIME = 1f;
    public const float TNT_ROCKET_LOCK_TIME = 0.8f;
    public const float WILD_LINE_EFFECT_DURATION = 0.4f;
    public const float WILD_SHOOT_EFFECT_DURATION = 0.5f;

    public const float COLLECTING_MAX_SCALE = 1.3f;

    public static string GetGameModeString(int gameMode)
    {
        switch (gameMode)
        {
            case TILE_MODE: return "TILE";
            case SPLASH_MODE: return "SPLASH";
            case BRING_DOWN_MODE: return "BRING_DOWN";
        }
        return gameMode.ToString();
    }
}
