/// <summary>
/// An in-game controller that GameManager initialises and tells of level start and finish.
/// </summary>
public interface IController
{
    void Init();
    void LevelStart();
    void LevelFinish();
}
