/*
 * Top-level in-game HUD. It passes level start, level finish and the intro animation to both the
 * top and bottom controllers, always top first. It hides the cheat button on Start, and ShowCheat
 * turns on the cheat panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIIngameMain : MonoBehaviour
{
    [SerializeField] private UIIngameTopController _uiTopController;
    [SerializeField] private UIIngameBottomController _uiBottomController;

    [SerializeField] private Button _btnCheat;
    [SerializeField] private IngameCheat _cheat;
    private void Start()
    {
        _btnCheat.gameObject.SetActive(false);
    }

    public void LevelStart()
    {
        _uiTopController.LevelStart();
        _uiBottomController.LevelStart();
    }

    public void LevelFinish()
    {
        _uiTopController.LevelFinish();
        _uiBottomController.LevelFinish();
    }

    public void ShowAni()
    {
        _uiTopController.ShowTween();
        _uiBottomController.ShowTween();
    }

    public void ShowCheat()
    {
        _cheat.gameObject.SetActive(true);
    }
}
