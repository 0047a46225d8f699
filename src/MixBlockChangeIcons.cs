/*
 * Copies each block's icon onto its own set of renderers: block1's icon onto every block1Icons
 * renderer and block2's onto every block2Icons renderer.
 */
using UnityEngine;

public class MixBlockChangeIcons : MonoBehaviour
{
    [SerializeField]
    SpriteRenderer[] block1Icons;
    [SerializeField]
    SpriteRenderer[] block2Icons;

    public void SetIcons(Block block1, Block block2)
    {
        Sprite icon1 = block1.GetIcon();
        Sprite icon2 = block2.GetIcon();

        for (int i = 0; i < block1Icons.Length; i++)
        {
            block1Icons[i].sprite = icon1;
        }

        for (int i = 0; i < block2Icons.Length; i++)
        {
            block2Icons[i].sprite = icon2;
        }
    }
}
