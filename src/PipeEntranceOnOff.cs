/*
 * Shows pipe entrances for a pipe piece. Both entrances are turned off first; then TOP shows the
 * top entrance, BOT the bottom one and ONLY both, while any other value leaves both hidden.
 */
using UnityEngine;

public class PipeEntranceOnOff : MonoBehaviour
{
    [SerializeField]
    private GameObject topEntrance;

    [SerializeField]
    private GameObject botEntrance;

    public void SetType(TILE_PIPE_POS pos)
    {
        topEntrance.gameObject.SetActive(false);
        botEntrance.gameObject.SetActive(false);
        switch (pos)
        {
            case TILE_PIPE_POS.TOP:
                topEntrance.gameObject.SetActive(true);
                break;
            case TILE_PIPE_POS.ONLY:
                topEntrance.gameObject.SetActive(true);
                botEntrance.gameObject.SetActive(true);
                break;
            case TILE_PIPE_POS.BOT:
                botEntrance.gameObject.SetActive(true);
                break;
        }
    }



}
