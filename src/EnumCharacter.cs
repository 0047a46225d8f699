/// <summary>
/// Cutscene speaker (CutsceneScript.type). The values come from the cutscene data; ToString() of
/// an unnamed value is its number, so the portrait sprite is "character_{n}".
/// </summary>
public enum EnumCharacter
{
}
