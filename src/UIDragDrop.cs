/*
 * Lets the user drag an item onto a UIDropArea. SetPosition moves and rotates the item by the drop
 * area's screen quadrant and remembers that spot. The drag handlers then move the item by the
 * pointer travel and query the area on each move. A successful release fires onDropSuccess, and
 * the item always returns to the remembered spot.
 */
using System;

using UnityEngine;

public class UIDragDrop : MonoBehaviour
{
    [SerializeField]
    UIDropArea targetDropArea;

    [SerializeField]
    GameObject drapAreaPointer;

    [SerializeField]
    RectTransform iconImage;
    [SerializeField]
    RectTransform infoObject;

    RectTransform dragDropRectTransform;

    Vector3 realtimeDragPosition;
    Vector3 dragBeginPosition;

    Vector3 dragDeltaBeginPosition;
    Vector3 dragDeltaPosition;

    public Action onDropSuccess;

    const float slotPositionX = 500f;
    const float slotPositionY = 450f;

    void Awake()
    {
        drapAreaPointer.SetActive(true);
        dragDropRectTransform = GetComponent<RectTransform>();
    }

    public void SetPosition()
    {
        // Offsets are added to the current anchored positions, so every call shifts the item again
        // before the start spot is stored.
        int quadrant = ScreenSize.GetWhereAmIOnScreen(targetDropArea.transform.position);
        CalcPosition(quadrant);

        dragBeginPosition = dragDropRectTransform.anchoredPosition;
    }

    void CalcPosition(int quadrant)
    {
        // Quadrant 0 (lower left) gives +500 x, -450 y and -135°; 1 (lower right) gives -450 y and
        // -225°; 3 (upper left) gives +500 x and -45°; 2 and any other value keep the layout as
        // is.
        switch (quadrant)
        {

            case 0: //좌하
                dragDropRectTransform.anchoredPosition = new Vector2(dragDropRectTransform.anchoredPosition.x + slotPositionX, 
                                                                 dragDropRectTransform.anchoredPosition.y - slotPositionY);
                infoObject.anchoredPosition = new Vector2(infoObject.anchoredPosition.x + slotPositionX,
                                                                 infoObject.anchoredPosition.y - slotPositionY);
                dragDropRectTransform.transform.rotation = Quaternion.Euler(0f, 0f, -135f);
                break;
            case 1: //우하
                dragDropRectTransform.anchoredPosition = new Vector2(dragDropRectTransform.anchoredPosition.x,
                                                                 dragDropRectTransform.anchoredPosition.y - slotPositionY);
                infoObject.anchoredPosition = new Vector2(infoObject.anchoredPosition.x,
                                                                 infoObject.anchoredPosition.y - slotPositionY);
                dragDropRectTransform.transform.rotation = Quaternion.Euler(0f, 0f, -225f);

                break;

            case 3: //좌상
                dragDropRectTransform.anchoredPosition = new Vector2(dragDropRectTransform.anchoredPosition.x + slotPositionX,
                                                                 dragDropRectTransform.anchoredPosition.y);
                infoObject.anchoredPosition = new Vector2(infoObject.anchoredPosition.x + slotPositionX,
                                                                 infoObject.anchoredPosition.y);
                dragDropRectTransform.transform.rotation = Quaternion.Euler(0f, 0f, -45f);

                break;

            case 2: //우상 원본
            default:
                break;
        }

        // The icon gets the identity world rotation, so it stays upright whatever rotation its
        // parent received.
        iconImage.transform.rotation = Quaternion.identity;
    }

    public void OnDragBegin()
    {
        Debug.Log("OnDragBegin");
        // Dividing by the canvas scale factor turns screen pixels into canvas units, so the delta
        // matches anchoredPosition.
        dragDeltaBeginPosition = Input.mousePosition / DefineValues.CanvasScaleFactor;

        drapAreaPointer.SetActive(false);
    }

    public void OnDrag()
    {
        realtimeDragPosition = Input.mousePosition / DefineValues.CanvasScaleFactor;
        dragDeltaPosition = realtimeDragPosition - dragDeltaBeginPosition;

        // The position is the start spot plus the pointer travel, so the grab offset is kept.
        dragDropRectTransform.anchoredPosition = dragBeginPosition + dragDeltaPosition;

        // The call plays or stops the drop area's highlight effect as the item moves in or out.
        bool result = targetDropArea.AmIInDropArea(dragDropRectTransform.anchoredPosition);
    }

    public void OnDragEnd()
    {
        Debug.Log("Drag end");

        // The area compares anchored positions directly, so the check is meaningful only when item
        // and area share one parent space.
        bool result = targetDropArea.AmIInDropArea(dragDropRectTransform.anchoredPosition);

        //Drop 성공시
        if (result)
        {
            Debug.Log("영역 안에 들어옴");

            if (onDropSuccess != null)
            {
                onDropSuccess();
            }

            targetDropArea.DropSuccess();
        }

        // Runs after a successful drop and a failed one alike.
        dragDropRectTransform.anchoredPosition = dragBeginPosition;

        drapAreaPointer.SetActive(true);
    }

}
