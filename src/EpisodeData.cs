/*
 * Asset for one episode: its numbers, decoration slots, tutorial code, background and blueprint
 * images, and prologue and epilogue cutscenes. UpdateProgressData copies saved slot picks onto the
 * slots so each knows its chosen item.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "EpisodeData ScriptableObject")]
public class EpisodeData : ScriptableObject
{
    public int episodeNo;

    public int episodeSubNo;

    //남겨야함.
    public List<DecorationItemSlot> listDecorationSlots;

    public int tutorialCode;

    public Sprite spriteMainBG;

    public Sprite blutprintImg;

    public CutsceneDataContainer cutscenePrologue;

    public CutsceneDataContainer cutsceneEpilogue;

    public void Add(DecorationItemSlot item)
    {
        if (listDecorationSlots == null)
        {
            listDecorationSlots = new List<DecorationItemSlot>();
        }

        listDecorationSlots.Add(item);
    }

    public void UpdateProgressData(List<int> selectedSlotItems)
    {
        if (listDecorationSlots.Count < selectedSlotItems.Count)
        {
            // This only logs; saved entries past the last slot are skipped.
            Debug.LogErrorFormat("{0}, {1} episode count error", listDecorationSlots.Count, selectedSlotItems.Count);
        }
        for (int i = 0; i < selectedSlotItems.Count && i < listDecorationSlots.Count; i++)
        {
            // Saved values are one more than the item index, so a saved 3 selects item 2, and the
            // initial -1 becomes -2, which still reads as nothing picked.
            UpdateProgressSlotData(i, selectedSlotItems[i] - 1);
        }
    }

    public void UpdateProgressSlotData(int nSlotIdx, int nSelectedIdx)
    {
        // nSlotIdx must lie inside listDecorationSlots.
        listDecorationSlots[nSlotIdx].SelectDecorationItem(nSelectedIdx);
    }
}
