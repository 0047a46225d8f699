/*
 * Tutorial UI component that dispatches events; its only member is an empty constructor.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class UITutorial : EventDispatcher
{
    public UITutorial()
    {
    }
}
