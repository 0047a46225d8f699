/*
 * Subclasses of the episode, game info and user containers that add no members and build through
 * the base constructors, so they keep the same cache names.
 */
using UnityEngine;

[System.Serializable]
public class MockServerEpisodeProgressContainer : EpisodeProgressContainer
{
    public MockServerEpisodeProgressContainer() : base() { }
}

[System.Serializable]
public class MockServerGameInfoContainer : GameInfoContainer
{
    public MockServerGameInfoContainer() : base() { }
}

[System.Serializable]
public class MockServerUserInfoContainer : UserInfoContainer
{
    public MockServerUserInfoContainer() : base() { }
}
