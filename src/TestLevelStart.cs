using DG.Tweening;
using NorlaNex;
using NorlaNex.Popup;
using UniRx;
using UnityEngine;

/// <summary>
/// Popup with no members of its own; all its behaviour comes from PopUpForIngame.
/// </summary>
public class TestLevelStart : PopUpForIngame
{
}
