/*
 * Drives one in-game item button. On level start it binds to the user's item entry, locks or
 * unlocks itself by level, and shows either a count or a plus icon. A state field moves between
 * LOCK, USE and BUY. UpdateCount sets USE or BUY from the count, and SelectItem reads the state to
 * send a tap to HardItemManager's Buy or SelectItem before dispatching SELECT. LevelStart must run
 * before any tap so that itemInfo is set.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using UniRx;

public class UIHardItem : EventDispatcher
{
    [SerializeField] private int _iid;
    public int iid
    {
        get { return _iid; }
    }


    #region LOCK
    [Header("LOCK")]
        [SerializeField] private GameObject lockCoverObject;
        [SerializeField] private Text txtUnLockLevel;
    
        #region Effect
        [Header("Effect")]
        [SerializeField] public GameObject selectedEffect;
        #endregion
    #endregion
    
    #region Item Count
    [Header("Item Count")]
        [SerializeField] private GameObject countObject;
            [SerializeField] private Text txtCount;
            [SerializeField] private Image iconPlus;
            [SerializeField] private Image iconFree;
    #endregion
    
    public ItemInfo itemInfo;
    [SerializeField] private Button button;
    
    /// <summary>
    /// Starts as USE in Awake and is overwritten by SetUnLockLevel and UpdateCount on each
    /// LevelStart.
    /// </summary>
    protected INGAME_HARD_ITEM_UI_STATE _currentState;
    public bool isTutorialLevel;
    
    void Awake ()
    {
        _currentState = INGAME_HARD_ITEM_UI_STATE.USE;
    }

    public void LevelStart()
    {
        SetItemData();
        SetUnLockLevel();

        AddItemCountObserver();
        UpdateCount();
    }

    protected virtual void SetItemData()
    {
        // iid is one-based while the list is zero-based, so iid 1 reads element 0; an iid of 0 or
        // one past the list end throws.
        itemInfo = DataManager.UserInfo.myInfo.myItemList[iid - 1];
    }
    
    private void SetUnLockLevel()
    {
        lockCoverObject.SetActive(false);
            
        // A gid of 6 or more keeps the item usable; a lower gid locks it and shows the cover, and
        // UpdateCount then keeps the count hidden.
        if (Singleton<IngameDataStorage>.Instance.loadedLevelData.gid >= 6)
        {
            lockCoverObject.SetActive(false);
            _currentState = INGAME_HARD_ITEM_UI_STATE.USE;
        }
        else
        {
            _currentState = INGAME_HARD_ITEM_UI_STATE.LOCK;
            lockCoverObject.SetActive(true);
        }
    }

    private void SetFreeIcon()
    {
        if (isTutorialLevel)
        {
            iconFree.gameObject.SetActive(true);
        }
        else
        {
            iconFree.gameObject.SetActive(false);
        }
    }
    
    private void AddItemCountObserver()
    {
        // The subscription is tied to this component's lifetime through AddTo, so later count
        // changes re-run UpdateCount.
        itemInfo.itemCountObserver.Subscribe(count =>
        {
            UpdateCount();
        }).AddTo(this);
        
        itemInfo.UpdateCount(itemInfo.item_cnt);
    }
    
    public void UpdateCount()
    {
        // Only the else branch writes a new state, so a locked item stays LOCK here; locked or
        // tutorial items hide the whole count object.
        if(_currentState == INGAME_HARD_ITEM_UI_STATE.LOCK ||
           isTutorialLevel == true)
        {
            countObject.SetActive(false);
        }
        else
        {
            if (itemInfo.item_cnt <= 0)
            {
                // Counts at or below zero are clamped to 0 and switch the item to BUY, so the next
                // tap buys instead of using.
                itemInfo.item_cnt = 0;
                txtCount.gameObject.SetActive(false);
                iconPlus.gameObject.SetActive(true);
                _currentState = INGAME_HARD_ITEM_UI_STATE.BUY;
            }
            else
            {
                txtCount.gameObject.SetActive(true);
                iconPlus.gameObject.SetActive(false);
                txtCount.text = itemInfo.item_cnt.ToString();
                _currentState = INGAME_HARD_ITEM_UI_STATE.USE;
            }

        }
    }
    
    private bool IsTutorialLevel()
    {
        return false;
    }


    public void SelectItem()
    {
        if (CanSelect())
        {
            if (_currentState == INGAME_HARD_ITEM_UI_STATE.BUY)
            {
                
                // Buy gets the raw id, while the USE branch passes this component itself.
                Singleton<HardItemManager>.Instance.Buy(_iid);
            }
            else if (_currentState == INGAME_HARD_ITEM_UI_STATE.USE)
            {
                Singleton<HardItemManager>.Instance.SelectItem(this);
            }

            // Fires whenever CanSelect passed, after Buy or SelectItem has run.
            DispatchEvent(SELECT);
        }
    }

    bool CanSelect()
    {
        var inputController = Singleton<GameManager>.Instance.getController<InputController>();
        // Taps are refused while locked, during the finale or Android back-button input states, or
        // before the current turn is complete.
        if (_currentState == INGAME_HARD_ITEM_UI_STATE.LOCK ||
            inputController.CurrentState == INPUT_STATE.FINALE)
        {
            return false;
        }

        if (TurnCompleteController.IS_TURN_COMPLETE == false ||
            inputController.CurrentState == INPUT_STATE.ANDROID_BACK_BUTTON)
        {
            return false;
        }

        return true;
    }
}
