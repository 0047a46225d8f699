/*
 * A multi-tile sofa goal sized from its code: width, height and type come from fixed character
 * positions. It scales and centres itself over its area, and once uncovered it damages and locks
 * each slot, counts the goal and flies an effect to the goal display.
 */
using System;
using System.Text;
using UnityEngine;
using DG.Tweening;
using UniRx;

public class TileHideSofa : TileHideGoal
{
    private int _w;
    private int _h;
    private char _type;
    public override void OnFromPool()
    {
        base.OnFromPool();
        this.transform.localScale = new Vector3(1f, 1f, 1f);
        ChangeLayer("Tile", 2);
    }

    public override void OnAttchedTile(TileSlot slot)
    {
      // Set from the size read in SetOriginalCode, so that call must come before attaching.
      ColRange = _w;
      RowRange = _h;

      base.OnAttchedTile(slot);

      ReplacePos();
    }

    public override void SetOriginalCode(string code)
    {
        base.SetOriginalCode(code);
        Resize();
        // The type character picks the effect trigger in GetTrigger.
        _type = code[3];
    }

    private void Resize()
    {
        var w = int.Parse(originalCode[5].ToString());
        var h = int.Parse(originalCode[6].ToString());
        float w_half = 2;
        float h_half = 2;

        // Square sizes scale by w/2 and h/2, others by w/4 and h/2: 2×2 gives (1,1), 4×2 gives
        // (1,1), 2×4 gives (0.5,2).
        if (w != h)
        {
            w_half = 4f;
            h_half = 2f;
        }

        var r_x = w / w_half;
        var r_y = h / h_half;

        this.transform.localScale = new Vector3(r_x, r_y, 1f);

        _w = w;
        _h = h;
    }

  public override void ReplacePos()
  {
    // Moves the sofa from the anchor tile to the middle of its area; a 2×2 sofa shifts by +0.5 on
    // x and −0.5 on y.
    var add_x = _w / 2f - 0.5f;
    var add_y = _h / -2f + 0.5f;

    var x = add_x + this.transform.position.x;
    var y = add_y + this.transform.position.y;

    transform.position = new Vector2(x, y);
  }
    

  protected override void Collecting()
  {
        foreach (var t in _connectedAllSlots)
        {
            t.DisConnectTileModeGoalTile();
            t.OnDamageBy(this);
            t.LockByTime(1f);
        }

        // Emptied so that a second CheckAllCoverBroken finds no slots to process.
        _connectedAllSlots.Clear();
        Singleton<IngameDataStorage>.Instance.CollectGoal(_specData.goal_code, false);
        MoveToGoal();
    }
    
    private void MoveToGoal()
    {
        // The tile goes back to the pool first, and the delayed callbacks use these locals instead
        // of its fields.
        Singleton<TileFactory>.Instance.ReturnTile(this);
        
        var moveEffect = Singleton<EffectFactory>.Instance.GetEffectByName("FX_Sofa");
        var effector = moveEffect.GetComponent<Effector>();        
		var showIceBreakEffectInterval = 0.467f;
		var goalCode = _specData.goal_code;
		var w = _w;
		var tileCode = code;

        moveEffect.transform.SetParent(_connectedSlot.transform);
        moveEffect.transform.position = this.transform.position;
        effector.Play(GetTrigger());

        // After 0.467 s the effect moves to a higher sorting layer, shrinks to 1/w and flies for 1
        // s to the goal item's position; a 2-wide sofa ends at scale 0.5.
        Observable.Timer(TimeSpan.FromSeconds(showIceBreakEffectInterval))
            .Subscribe(_ => {

                ChangeEffectLayer(moveEffect);
                var targetScale = 1f / (float)w;
                var targetPos = UIIngameTopGoalItem.goalItemPos[goalCode];
                moveEffect.transform.DORotate(new Vector3(0, 0, 0), 0);
                moveEffect.transform.DOScale(new Vector3(targetScale, targetScale, 1f), 1f);
                moveEffect.transform.DOMove(targetPos, 1f)
                    .OnComplete(() => {
                        Singleton<DropController>.Instance.RemoveCollectingEffect(moveEffect.gameObject);
                        Singleton<EffectFactory>.Instance.ReturnEffect(moveEffect.gameObject);
                        moveEffect.transform.localScale = new Vector3(1f, 1f, 1f);
                        var data = new GoalCollectingData();
                        data.code = goalCode;
                        data.decreaseCount = -1;
                        // decreaseCount -1 is sent as the display update once the effect lands.
                        SignalManager<GoalCollectingData>.Notify(SignalTypes.UPDATE_GOAL_BLOCK_DISPLAY, data);
                    });

                if(tileCode == GameDefine.TILE_HIDE_SOFA_CODE2 ) {
                    DOTween.Sequence()
                        .Append(moveEffect.transform.DORotate(new Vector3(0, 0, -90), 1f));
                }
                
                // Registered while in flight and removed in the move's completion callback.
                Singleton<DropController>.Instance.AddCollectingEffect(moveEffect.gameObject); 
            });
            
    }

    private void ChangeEffectLayer(Transform effect)
    {
        var sg = effect.GetComponent<PCSortingGroup>();
        sg.SortingLayer = "Effect4";
        sg.Apply();
    }
    
    private string GetTrigger()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("Sofa");
        // Type '1' gives SofaA_Y followed by w, so width 2 gives SofaA_Y2; any other type gives
        // SofaB_G followed by w/2, so width 4 gives SofaB_G2.
        if (_type == '1')
        {
            sb.Append("A_Y");
            sb.Append(_w.ToString());

        }
        else
        {
            sb.Append("B_G");
            var num = _w / 2;
            sb.Append(num.ToString());
        }
        return sb.ToString();
    }
}
