/*
 * Handles the special-block step of the level flow. execute clears both lists and records the
 * tapped slot from the observer data as already checked. MakeMixBlock then spreads through
 * neighbouring slots that hold special blocks, sorts the rocket, TNT and UFO blocks it finds, and
 * picks one combined code by a fixed priority. When a code is found, each collected block is
 * tweened onto the tapped slot, and only after the last tween finishes are the slots cleared and
 * CreateMixBlock called. The selected slot and both lists are shared state, so execute must run
 * before MakeMixBlock.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
  
using System.Linq;
using UnityEngine;
using UniRx;
using UnityEngine.UI;

public class SpecialBlockTrigger : MonoBehaviour, IController, IFlowController
{
    /// <summary>
    /// Reported through logicSequence to mark this controller as the special-block stage of the
    /// flow.
    /// </summary>
    LOGIC_SEQUENCE _logicSequence = LOGIC_SEQUENCE.SPECIAL_BLOCK;
    public LOGIC_SEQUENCE logicSequence { get { return _logicSequence; } }


    private TileSlot _selectSlot;
    private List<TileSlot> _collectSpSlots = new List<TileSlot>();
    /// <summary>
    /// Slots already visited by the search; execute seeds it with the tapped slot so the recursion
    /// never adds that slot twice.
    /// </summary>
    private List<TileSlot> _checkedSlots = new List<TileSlot>();

    public void Init()
    {

    }

    public void LevelStart()
    {

    }



    public void LevelFinish()
    {

    }

    public void execute(ObserverData data)
    {
        _collectSpSlots.Clear();
        _checkedSlots.Clear();
        this._selectSlot = data.getParams(0) as TileSlot;
        _checkedSlots.Add(this._selectSlot);
    }

    private void CollectTheSpecialSlots(TileSlot slot)
    {
        // The starting slot is added whether or not it holds a special block; its neighbours are
        // added and searched only when their block is a SpecialBlock.
        _collectSpSlots.Add(slot);
        var aroundTileSlots = Singleton<MapDataManager>.Instance.GetAroundSixSlots(slot.col, slot.row);
        for (var i = 0; i < aroundTileSlots.Count; i++)
        {
            var aroundSlot = aroundTileSlots[i];
            if (!_checkedSlots.Contains(aroundSlot))
            {
                _checkedSlots.Add(aroundSlot);
                if (aroundSlot.getBlock() != null && aroundSlot.getBlock() is SpecialBlock)
                {
                    CollectTheSpecialSlots(aroundSlot);
                }
            }
        }
    }

    private bool MakeMixBlock(TileSlot selectSlot)
    {
        CollectTheSpecialSlots(_selectSlot);
        List<Block> rocketBlocks = new List<Block>();
        List<Block> tntBlocks = new List<Block>();
        List<Block> ufoBlocks = new List<Block>();
        List<TileSlot> rectTileSlots = new List<TileSlot>();
        var blockFactory = Singleton<BlockFactory>.Instance;
        string mixBlockCode = string.Empty;
        for (int i = 0; i < _collectSpSlots.Count; i++)
        {
            var slot = _collectSpSlots[i];
            var targetBlock = slot.getBlock();
            if (targetBlock != null)
            {
                if(targetBlock.code == GameDefine.ROCKET)
                {
                    rocketBlocks.Add(targetBlock);
                    rectTileSlots.Add(slot);
                }
                else if (targetBlock.code == GameDefine.TNT)
                {
                    tntBlocks.Add(targetBlock);
                    rectTileSlots.Add(slot);
                }
                else if (GameDefine.UFO_CODES.Contains(targetBlock.code))
                {
                    ufoBlocks.Add(targetBlock);
                    rectTileSlots.Add(slot);
                }
                
            }
        }
        // UFO x2
        if (ufoBlocks.Count() >= 2)
        {
            // The checks run in a fixed order and the first match wins, so one UFO, two TNTs and a
            // rocket give the UFO-TNT code. A single special block leaves the code empty and
            // returns false. Slots whose block matches none of the three kinds stay in the
            // collected list and are still moved and removed by the merge.
            mixBlockCode = GameDefine.UFOX2;
        }
        // UFO x Tnt
        else if (ufoBlocks.Count() > 0 && tntBlocks.Count() > 0)
        {
            mixBlockCode = GameDefine.UFO_TNT;
        }
        // UFO x Rocket
        else if (ufoBlocks.Count() > 0 && rocketBlocks.Count() > 0)
        {
            mixBlockCode = GameDefine.UFO_Rocket;
        }
        // TNT x 2
        else if (tntBlocks.Count() >= 2)
        {
            mixBlockCode = GameDefine.TNTX2;
        }
        // TNT x Rocket
        else if (rocketBlocks.Count() > 0 && tntBlocks.Count() > 0)
        {
            mixBlockCode = GameDefine.TNT_Rocket;
        }
        // Rocket x 2
        else if (rocketBlocks.Count() >= 2)
        {
            mixBlockCode = GameDefine.RocketX2;
        }


        if (!string.IsNullOrEmpty(mixBlockCode))
        {
            MergeMoveSpecialBlocks(mixBlockCode);
            return true;
        }
        return false;
    }


    void MergeMoveSpecialBlocks(string mixBlockCode)
    {
        int count = 0;
        List<string> mergeBlockCodes = new List<string>();

        foreach (var slot in _collectSpSlots)
        {
            var block = slot.getBlock();
            block.transform.SetParent(Singleton<BlockBoard>.Instance.transform);
            // Every callback shares the captured count, so the disconnect and creation run once,
            // after whichever tween finishes last.
            block.transform.DOMove(_selectSlot.transform.position, 0.2f).OnComplete(()=> {
                count++;
                if (count == _collectSpSlots.Count)
                {
                    this.DisconnectSpecialBlocks();
                    this.CreateMixBlock(mixBlockCode, mergeBlockCodes);
                }
            });
            // The codes are gathered in this loop, before any 0.2-second tween completes, so the
            // completion callback sees the full list.
            mergeBlockCodes.Add(block.code);
        }
    }

    void DisconnectSpecialBlocks()
    {
        foreach (var slot in _collectSpSlots)
        {
            // For each collected slot, the adjacency effect is removed before the block is
            // destroyed and disconnected.
            slot.RemoveAdjacencySpecialBlockEffect();
            slot.DestroyBlock();
            slot.disconnectBlock();
        }
    }

    void CreateMixBlock(string mixBlockCode, List<string> mergeBlockCodes)
    {
    }
}
