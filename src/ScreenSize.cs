/*
 * Static helpers that size and split the screen using Screen.safeArea. ScreenCenter is half the
 * safe area's width and height, without the safe area's x or y offset added. GetWhereAmIOnScreen
 * compares a position against that center to pick one of four ImagePosition quadrants, and returns
 * the quadrant as its int value.
 */
using UnityEngine;

public class ScreenSize : MonoBehaviour
{
    public static float ScreenWidth
    {
        get
        {
            return Screen.safeArea.width;   //이게 모델마다 달라짐 ㅠㅠ
        }
    }

    public static float ScreenHeight
    {
        get
        {
            return Screen.safeArea.height; //이게 모델마다 달라짐 ㅠㅠ
        }
    }

    public static Vector2 ScreenCenter
    {
        get
        {
            return new Vector2(Screen.safeArea.width * 0.5f, Screen.safeArea.height * 0.5f);
        }
    }

    /// <summary>
    /// Ties go right and down. With a 1080×1920 safe area the center is (540, 960), so (540, 960)
    /// gives RIGHT_DOWN and (100, 1500) gives LEFT_UP.
    /// </summary>
    public static int GetWhereAmIOnScreen(Vector2 targetObjectPos)
    {
        int position;

        if (ScreenCenter.x <= targetObjectPos.x)//오른쪽에 있다.
        {
            if (ScreenCenter.y >= targetObjectPos.y)//아래에 있다.
            {
                position = (int)ImagePosition.RIGHT_DOWN;
            }
            else
            {
                position = (int)ImagePosition.RIGHT_UP;
            }

        }
        else
        {
            if (ScreenCenter.y >= targetObjectPos.y)//아래에 있다.
            {
                position = (int)ImagePosition.LEFT_DOWN;
            }
            else
            {
                position = (int)ImagePosition.LEFT_UP;
            }
        }

        return position;

    }
}
