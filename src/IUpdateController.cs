/// <summary>
/// A controller that GameManager updates every frame.
/// </summary>
public interface IUpdateController
{
    void OnUpdate();
}
