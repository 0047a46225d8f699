/*
 * Shows one speaking character and its speech balloon for a cutscene line. SetInfo fills the name,
 * localized text, side and portrait, then scales the balloon and the character in, one after the
 * other. Only when both tweens finish does IsAbleToMoveNext report true, which callers use to
 * block skipping during the intro. PlayCloseAnimation scales both back to the scales captured in
 * Awake, then deactivates the object and invokes the callback.
 */
using System;

using DG.Tweening;


using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using UnityEngine.Events;

using NorlaNex;
using NorlaNex.Pooling;
public class UICharacterSpeaking : UIObjectWithEffectBase
{
    [SerializeField]
    RectTransform messageBG;

    [SerializeField]
    Text speakerName;
    [SerializeField]
    Text messageText;
    [SerializeField]
    Image characterImage;

    [SerializeField]
    Transform tweenTextBaloon;
    [SerializeField]
    Transform tweenCharacter;

    Sequence inSequence = null;
    Vector3 defaultTextBaloonScale;
    Vector3 defaultCharacterScale;

    readonly Vector3 characterLeftPos = new Vector3(-700.0f, 0.0f);

    [SerializeField]
    SpriteAtlas characterAtlas = default(SpriteAtlas);

    bool isAbleToSkip = false;

    override public void Awake()
    {
        // The scales are read before base.Awake runs, so the close animation always returns to the
        // scene's initial scales, not to the scale the open tween reaches.
        defaultTextBaloonScale = tweenTextBaloon.localScale;
        defaultCharacterScale = tweenCharacter.localScale;
        base.Awake();
    }

    public void SetInfo(CutsceneScript info)
    {
        // Cleared before the new intro starts, so a line cannot be skipped until its intro tween
        // completes.
        isAbleToSkip = false;
        gameObject.SetActive(true);

        speakerName.text = info.characterName;
        messageText.text = LocalizationText.GetText(info.textKey);

        // With pos 2, the balloon is left unrotated and the character sits at x = +700. Any other
        // value mirrors the balloon 180 degrees around Y and puts the character at x = -700.
        if (info.pos == 2)
        {
            messageBG.rotation = Quaternion.identity;
            characterImage.rectTransform.localPosition = characterLeftPos * -1.0f;
        }
        else
        {
            messageBG.rotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
            characterImage.rectTransform.localPosition = characterLeftPos;
        }

        // The sprite name is "character_" plus the type's ToString. If the atlas has no such
        // sprite, the previous portrait and its size are kept.
        Sprite typeFace = characterAtlas.GetSprite(string.Format("character_{0}", info.type.ToString()));
        if (typeFace != null)
        {
            characterImage.sprite = typeFace;
            characterImage.SetNativeSize();
        }

        // Append makes the character scale start only after the balloon's 0.2 second scale ends,
        // so the line becomes skippable about 0.4 seconds after SetInfo.
        inSequence = DOTween.Sequence();
        {
            inSequence.Append(tweenTextBaloon.DOScale(Vector3.one, 0.2f));
            inSequence.Append(tweenCharacter.DOScale(1.0f, 0.2f)
            .OnComplete(() =>
            {
                isAbleToSkip = true;
            }));
        }
    }

    override public void UIOpen()
    {
        base.UIOpen();
    }

    override public void PlayOpenAnimation(Action endAnimation)
    {

    }

    override public void PlayCloseAnimation(Action endAnimation)
    {
        // The running intro is killed first so that it cannot keep scaling toward one while the
        // close tween shrinks the same transforms.
        if (inSequence != null && inSequence.IsPlaying())
        {
            inSequence.Kill();
        }

        Sequence seq = DOTween.Sequence();
        {
            seq.Append(tweenTextBaloon.DOScale(defaultTextBaloonScale, 0.2f));
            seq.Append(tweenCharacter.DOScale(defaultCharacterScale, 0.2f)
            .OnComplete(() =>
            {
                // The callback runs only after the object is deactivated. It fires about 0.4
                // seconds after the close starts.
                gameObject.SetActive(false);

                if (endAnimation != null)
                {
                    endAnimation();
                }
            }));
        }
    }

    public bool IsAbleToMoveNext()
    {
        return isAbleToSkip;
    }

    override public void UIClose()
    {
        base.UIClose();
        // Reset after base.UIClose so that a closed panel never reports itself as ready to
        // advance.
        isAbleToSkip = false;
    }
}
