/*
 * Dresses a pipe tile with two pooled effects parented at its origin: a default pipe effect and an
 * entrance effect set to the given vertical position.
 */
using UnityEngine;

public class TilePipe : Tile
{
    public void SetVerticalPosition(TILE_PIPE_POS pos)
    {
        CreateDefaultEffect();
        CreateEntranceEffect(pos);
    }

    private void CreateDefaultEffect()
    {
        GameObjectUtil.SetParentWithZeroPos(Singleton<EffectFactory>.Instance.GetEffectByName("FX_Pipe").transform, transform);
    }

    private void CreateEntranceEffect(TILE_PIPE_POS pos)
    {
        var entrance = Singleton<EffectFactory>.Instance.GetEffectByName("FX_PipeB");
        GameObjectUtil.SetParentWithZeroPos(entrance.transform, this.transform);
        entrance.GetComponent<PipeEntranceOnOff>().SetType(pos);
    }
}
