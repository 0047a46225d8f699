/*
 * Adds a third set of renderers, each set to the given rocket block's icon.
 */
using UnityEngine;

public class TntRocketMergeEffectBlockChangeIcon : MixBlockChangeIcons
{
    [SerializeField]
    SpriteRenderer[] rocketSpritesRenderes;

    public void SetRocketIcons(Block blockRocket)
    {
        Sprite icon1 = blockRocket.GetIcon();

        for (int i = 0; i < rocketSpritesRenderes.Length; i++)
        {
            rocketSpritesRenderes[i].sprite = icon1;
        }
    }
}
