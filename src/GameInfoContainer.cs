/*
 * Cached game settings: a server version number and on/off switches for music and sound effects.
 */
using UnityEngine;
using NorlaNex;

[System.Serializable]
public class GameInfoContainer : DataContainerBase
{
    public int server_version;
    public bool Option_BGM;
    public bool Option_SFX;

    public GameInfoContainer() : base(false, "cacheGameInfo.dat") { }


}
