/*
 * Check refreshes two board hints. First, it flood-fills groups of same-code blocks across
 * six-neighbour adjacency and gives every block in a group a preview icon chosen by the group's
 * size. Second, it gives an effect to each special block that touches another special block.
 * _checkedSlots, keyed by slot name, is shared by the scan and the recursive fill, so each slot
 * joins at most one group per call.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BlockPreviewIconController : Singleton<BlockPreviewIconController>
{
    List<TileSlot> _clusteringSlots = new List<TileSlot>();
    Dictionary<string, TileSlot> _checkedSlots = new Dictionary<string, TileSlot>();

    MapDataManager _mapDataManager;

    public void Check()
    {
        _mapDataManager = Singleton<MapDataManager>.Instance;
        CheckSpecialBlockPreview();
        CheckSpecialBlockAdjacency();
    }

    /// <summary>
    /// A slot with code "0" or an empty code never starts a group. Sizes are tested with
    /// MathUtil.IsRange(5, 6) for ROCKET and IsRange(7, 9) for TNT. Ten or more gives "u" plus the
    /// second character of the first slot's code, so a group of twelve "b3" blocks gets "u3". Any
    /// other size resets the icon to "0".
    /// </summary>
    private void CheckSpecialBlockPreview()
    {
        
        _checkedSlots.Clear();

        List<TileSlot> catchSlots = _mapDataManager._mapTileSlot1D;

        for(int i = 0;i<catchSlots.Count;i++)
        {
            TileSlot slot = catchSlots[i];

            if (_checkedSlots.ContainsKey(slot.name))
                continue;

            if (slot.code == "0" || string.IsNullOrEmpty(slot.code))
                continue;

            _checkedSlots[slot.name] = slot;
            _clusteringSlots.Clear();
            checkTheSlot(slot);

            int clusteringCount = _clusteringSlots.Count;

            if (MathUtil.IsRange(5,6,clusteringCount))
            {
                ChangeToPreviewBlock(GameDefine.ROCKET);
            }
            else if(MathUtil.IsRange(7, 9, clusteringCount))
            {
                ChangeToPreviewBlock(GameDefine.TNT);
            }
            else if(clusteringCount >= 10)
            {
                ChangeToPreviewBlock("u"+_clusteringSlots[0].code[1]);
            }
            else
            {
                ChangeToPreviewBlock("0");
            }

        }

    }

    /// <summary>
    /// Recursive depth-first fill that adds neighbours with an equal code. Marking a slot before
    /// visiting its neighbours stops cycles, and recursion depth grows with group size.
    /// </summary>
    private void checkTheSlot(TileSlot slot)
    {
        _clusteringSlots.Add(slot);
        _checkedSlots[slot.name] = slot;
  
        List<TileSlot> catchSlots = _mapDataManager.GetAroundSixSlots(slot.col, slot.row);
        for (int i = 0;i< catchSlots.Count; i++)
        {
            TileSlot targetSlot = catchSlots[i];

            if (_checkedSlots.ContainsKey(targetSlot.name))
                continue;

            if(targetSlot.code == slot.code)
            {
                checkTheSlot(targetSlot);
            }
        }
    }


    private void ChangeToPreviewBlock(string code)
    {
        for(int i = 0;i<_clusteringSlots.Count;i++)
        {
            TileSlot slot = _clusteringSlots[i];

            if (slot.IsEmpty())
                continue;

            slot.getBlock().ChangePreviewIcon(code);
        }
    }

    List<TileSlot> _checkedSpecialBlocks = new List<TileSlot>();

    /// <summary>
    /// Neighbours already in _checkedSpecialBlocks are filtered out, so each block's effect is
    /// added at most once per call. Each special block marks its special neighbours, so two
    /// touching special blocks mark each other and a lone one gets no effect. Every unmarked slot
    /// has the effect removed, and the list is cleared for the next call.
    /// </summary>
    public void CheckSpecialBlockAdjacency()
    {
        EffectFactory effectFactory = Singleton<EffectFactory>.Instance;

        List<TileSlot> catchSlots = _mapDataManager._mapTileSlot1D;
        foreach (var s in catchSlots)
        {
            Block b = s.getBlock();

            if(b != null)
            {
                if(b is SpecialBlock)
                {
                    var around = _mapDataManager.GetAroundSixSlots(s.col, s.row);

                    var specialBlockList = around.Where(t => t.getBlock() != null && t.getBlock() is SpecialBlock && !_checkedSpecialBlocks.Contains(t)).ToList();

                    if(around.Count > 0)
                    {
                        foreach(var t in specialBlockList)
                        {
                            _checkedSpecialBlocks.AddUnique(t);
                            t.AddAdjacencySpecialBlockEffect();

                        }
                    }

                }
            }
        }


        foreach (var s in catchSlots)
        {
            if (!_checkedSpecialBlocks.Contains(s) )
            {
                s.RemoveAdjacencySpecialBlockEffect();
            }
        }
        _checkedSpecialBlocks.Clear();

    }
}
