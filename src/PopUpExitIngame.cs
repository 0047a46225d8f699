/*
 * Exit confirmation popup. GameExit closes it with OnClose as the closed action, which plays the
 * board's disappear effect; the effect's COMPLETE event then ends the level through
 * GameManager.levelFinish.
 */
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
        var mapDisappearEffect = Singleton<BlockBoard>.Instance.GetComponent<MapAppearAndDisAppearEffect>();

        //Signal 패턴으로 하기위해 함수참조는 변수로 잡아둠
        EventDispatcher.ListenerDelegate callBack = null;

        // The delegate is held in a variable so the lambda can remove itself before calling
        // levelFinish. A later COMPLETE from the same effect then no longer reaches it.
        callBack = (type) =>
        {
            mapDisappearEffect.RemoveEventListener(EventDispatcher.COMPLETE, callBack);

            Singleton<GameManager>.Instance.levelFinish();
        };

        // The listener is attached before LevelFinish starts the effect, so a COMPLETE raised
        // during that call is still caught.
        mapDisappearEffect.AddEventListener(EventDispatcher.COMPLETE, callBack);
        mapDisappearEffect.LevelFinish();
    }
}
