/*
 * Holds fixed settings shared across the game: a cache file name and compression flag for each
 * kind of saved data, slot display count, tutorial sorting offset, life limits, and the string
 * keys for music, UI sounds and in-game effect sounds. Every member is const except
 * CanvasScaleFactor, the one value here that can change while the game runs.
 */
using UnityEngine;

/// <summary>
/// Has no instance fields, so it is only read through its type name and never needs to be
/// constructed.
/// </summary>
public struct DefineValues
{
    #region UserInfo
    /// <summary>
    /// Each cache file name is paired with a compression flag just below it; all four flags are
    /// false.
    /// </summary>
    public const string DEF_UserInfoCacheFileName = "cacheUserInfo.dat";
    /// <summary>
    /// As const values, these are copied into callers when they are compiled, so changing one means
    /// rebuilding the code that reads it.
    /// </summary>
    public const bool UserInfoCompression = false;
    #endregion

    #region Level
    public const string DEF_LevelDataCacheFileName = "cacheLevelData.dat";
    public const bool LevelDataCompression = false;
    #endregion

    #region GameInfo
    public const string DEF_GameInfoCacheFileName = "cacheGameInfo.dat";
    public const bool GameInfoCompression = false;
    #endregion

    #region EpisodeProgress
    public const string DEF_EpisodeProgressCacheFileName = "cacheEpisodeProgress.dat";
    public const bool EpisodeProgressCompression = false;
    #endregion

    public const int SlotItemShowingNum = 3;
    public const int TutorialSortingOrderPlus = 50;
    /// <summary>
    /// MAX_LIFE and LIFE_GENERATION_TIME are plain integers with no unit stated here; code that
    /// uses them has to agree on what they measure.
    /// </summary>
    public const int MAX_LIFE = 5;
    public const int LIFE_GENERATION_TIME = 1800;

    #region Sounds
    /// <summary>
    /// Sounds are referenced by string key rather than by asset reference, so each value must match
    /// its clip name exactly, character for character.
    /// </summary>
    public const string BGM_Title = "BGM_Title";
    public const string BGM_Ingame = "BGM_Ingame";
    public const string BGM_PopUp_Level_Start = "pm_in_start_popup_jingle";
    public const string BGM_PopUp_Level_Fail = "pm_in_popup_fail_jingle";
    public const string BGM_PopUp_Level_Clear = "pm_in_popup_clear_jingle";
    public const string BGM_OutOfMove = "pm_in_out_of_move_jingle";

    public const string SFX_PopupOpen = "PopupOpen";
    public const string SFX_PopupClose = "PopupClose"; 
    public const string SFX_Click = "UIClick";

    #region Ingame
    public const string SFX_SWAP = "pm_sfx_in_block_switch";
    public const string SFX_SWAP_MISS = "pm_sfx_in_block_mismatch";
    public const string SFX_BLOCK_DROP = "pm_sfx_in_block_drop";

    public const string SFX_SPECIAL_BLOCK_CREATION = "pm_sfx_in_block_common_creation";
    public const string SFX_SPECIAL_BLOCK_RECREATION = "pm_sfx_in_blcok_common_recreation";
    
    public const string SFX_BOOMERANG = "pm_sfx_in_boomerang_shoot";
    public const string SFX_BOOMERANG_ROCKET = "pm_sfx_in_boomerang_rocket_shoot";
    public const string SFX_BOOMERANGX2 = "pm_sfx_in_boomerang_doble_shoot";

    public const string SFX_ROCKET = "pm_sfx_in_rocket_shoot";
    public const string SFX_ROCKETX2 = "pm_sfx_in_rocket_double_shoot";
    public const string SFX_ROCKET_TNT= "pm_sfx_in_rocket_tnt_shoot";
    
    public const string SFX_TNT = "pm_sfx_in_tnt_shoot";
    public const string SFX_TNT_SECOND = "pm_sfx_in_tnt_shoot_2";
    public const string SFX_TNTX2 = "pm_sfx_in_tnt_double_shoot";
    public const string SFX_TNT_BOOMERANG = "pm_sfx_in_tnt_boomerang_shoot";

    public const string SFX_WILD_LOOP = "pm_sfx_in_wild_loop";
    public const string SFX_WILD = "pm_sfx_in_wild_shoot";
    public const string SFX_WILDX2 = "pm_sfx_in_wild_double_shoot";

    public const string SFX_MATCH = "pm_sfx_in_block_match";

    public const string SFX_COLLECT_FLAMINGO = "pm_sfx_ob_bring_duck";

    public const string SFX_WOOD = "pm_sfx_ob_wood_block";
    public const string SFX_ROPE = "pm_sfx_ob_rope";
    public const string SFX_SPASH_TILE = "pm_sfx_ob_floor_tile";
    #endregion
    #endregion

    /// <summary>
    /// Static rather than const, so it starts at 1 and any code may overwrite it at runtime.
    /// </summary>
    public static float CanvasScaleFactor = 1;
}
