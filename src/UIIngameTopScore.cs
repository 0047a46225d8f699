/*
 * Score bar for the level. The slider runs from 0 to 1.2 times the third star threshold, and a
 * medal is placed under each of the three thresholds. The bar follows the total score and turns on
 * the trophy icon for the highest threshold reached. Each trophy change is also copied into the
 * global home-story store.
 */
using UniRx;
using RalvizoUtil;
using UnityEngine;
using UnityEngine.UI;

public class UIIngameTopScore : MonoBehaviour
{
    [SerializeField] private Slider scoreSlider;
    [SerializeField] private Text txtScore;
    [SerializeField] private GameObject[] medalIcons;
    [SerializeField] private GameObject[] TrophyIcons;
    private int _score1;
    private int _score2;
    private int _score3;
    private int _currentScore;

    private IngameDataStorage _ids;
    private int _currentTrophy;
    
    public void LevelStart()
    {
        _ids = Singleton<IngameDataStorage>.Instance;
        _score1 = _ids.loadedLevelData.star_point_1;
        _score2 = _ids.loadedLevelData.star_point_2;
        _score3 = _ids.loadedLevelData.star_point_3;

        scoreSlider.minValue = 0;
        // Thresholds 1000, 2000 and 3000 give a maximum of 3600, so the top threshold sits short
        // of the bar's end.
        scoreSlider.maxValue = (float)_score3 * 1.2f;
        Singleton<ScoreManager>.Instance.totalScore.Subscribe(score => { UpdateDisplay(score); }).AddTo(this);

        ReplaceMedalIcons();
        UpdateTrophy();
    }

    private void ReplaceMedalIcons()
    {
        float slider_width = scoreSlider.GetComponent<RectTransform>().rect.width;
        float slider_range = scoreSlider.maxValue;

        // Each medal's x is its threshold's fraction of the slider range, times the slider width.
        // With width 600 and the values above, the medals land at about 166.7, 333.3 and 500.
        float p1 = (float)_score1 / slider_range;
        float p2 = (float)_score2 / slider_range;
        float p3 = (float)_score3 / slider_range;

        var medal_pos = medalIcons[0].GetComponent<RectTransform>().anchoredPosition;
        medal_pos.x = slider_width * p1;
        medalIcons[0].GetComponent<RectTransform>().anchoredPosition = medal_pos;
        medal_pos.x = slider_width * p2;
        medalIcons[1].GetComponent<RectTransform>().anchoredPosition = medal_pos;
        medal_pos.x = slider_width * p3;
        medalIcons[2].GetComponent<RectTransform>().anchoredPosition = medal_pos;
    }

    private void UpdateDisplay(int score)
    {
        _currentScore = score;

        txtScore.text = StringUtil.FormatNumber(score);
        scoreSlider.value = score;
        UpdateTrophy();
    }

    private void UpdateTrophy()
    {
        // All trophies are hidden first so that at most one shows. Below the first threshold none
        // shows, and CurrentTrophy keeps its previous value.
        for (int i = 0; i < TrophyIcons.Length; i++)
            TrophyIcons[i].SetActive(false);
        
        // Thresholds are tested from highest to lowest: a score of 2500 with 1000/2000/3000 shows
        // trophy 2.
        if (_currentScore >= _score3)
        {
            TrophyIcons[2].SetActive(true);
            CurrentTrophy = 3;
        }
        else if (_currentScore >= _score2)
        {
            TrophyIcons[1].SetActive(true);
            CurrentTrophy = 2;
        }
        else if (_currentScore >= _score1)
        {
            TrophyIcons[0].SetActive(true);
            CurrentTrophy = 1;
        }
    }

    public int CurrentTrophy
    {
        get { return _currentTrophy;}
        set
        {
            _currentTrophy = value;
            // Every set also records the value as the last level's trophy in the global store.
            Singleton<HomeStoryGlobalDataStorage>.Instance.lastLevelTrophy = value;
        }
    }
    
}
