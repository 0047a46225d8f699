using DG.Tweening;
using NorlaNex;
using NorlaNex.Popup;
using UnityEngine;

public class PopUpExitIngame : PopUpForIngame
{
    public void GameExit()
    {
        this.OnPopupClosedAction = (OnClose);

        Close();
    }

    void OnClose()
    {
        PlayDisappearBoardEffect();
    }

    private void PlayDisappearBoardEffect()
    {
        var appear = Singleton<BlockBoard>.Instance.GetComponent<MapAppearAndDisAppearEffect>();

        //Signal 패턴으로 하기위해 함수참조는 변수로 잡아둠
        EventDispatcher.ListenerDelegate callBack = null;

        callBack = (type) =>
        {
            appear.RemoveEventListener(EventDispatcher.COMPLETE, callBack);

            Singleton<GameManager>.Instance.levelFinish();
        };

        appear.AddEventListener(EventDispatcher.COMPLETE, callBack);
        appear.LevelFinish();
    }
}
