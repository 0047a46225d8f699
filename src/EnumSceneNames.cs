/// <summary>
/// Scenes, loaded by name (ToString()), so each value is spelled as its scene.
/// </summary>
public enum EnumSceneNames
{
    None = 0,
    _0_Init,
    _1_Login,
    _2_Lobby,
    Ingame_LandScape,
}
