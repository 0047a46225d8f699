/*
 * Turns mouse input into board actions. In ITEM state a press hands the slot under the pointer to
 * HardItemManager, and in FINALE state a press skips the finale. Otherwise, presses store selected
 * slots, and a drag past a threshold or a release over an orthogonal neighbour swaps the two
 * blocks. LevelStart must run first: it locks input, builds the press and release streams that the
 * drag stream depends on, registers the matching-fail listener and creates the touch highlight. A
 * swap reconnects block data at once, tweens the blocks and then sends both slots to matching.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;
using NorlaNex.Popup;
using System;
using Random = UnityEngine.Random;

public class InputController : MonoBehaviour, IController 
{
	[SerializeField] private FinaleController finaleController;
	[SerializeField] private HintController hintController;
	public INPUT_STATE CurrentState;
	public TURN_STARTER TurnStarter;

	private IObservable<long> _mouseDownObserver;
	private IObservable<Unit> _mouseUpObserver;
	private float ResolutionWidth;
	private float ResolutionHeight;
	private float slideDetectWidthByPixel;
	private float slideDetectHeightByPixel;
	private float DesiredWidth = 1920;
	private float DesiredHeight = 1080;
	private float DesiredSlideDetectDistance = 100;
	private Transform _touchEffect;
	private Block _lastSelectedBlock;
	private Block _selectedBlock;
	private TileSlot _firstTile;
	private TileSlot _secondTile;
	private IDisposable _touchMoveDetect;
	private TileSlot _firstSlotOnMove;

	/// <summary>
	/// Holds at most two slots: the first press, and the latest press that landed next to it.
	/// </summary>
	List<TileSlot> _downSelectedTiles = new List<TileSlot>(2);

	private void Awake()
	{		
		Vector3 mousePosition = Input.mousePosition;
		RaycastHit2D hit = Physics2D.Raycast((Vector2)Camera.main.ScreenToWorldPoint(mousePosition), Vector2.zero);

		ResolutionWidth = Screen.width;
		ResolutionHeight = Screen.height;

		// Scales 100 px on a 1920-wide design to the real screen and halves it. For example, on a
		// 960 px screen: 100 / (1920 / 960) * 0.5 = 25 px.
		slideDetectWidthByPixel = DesiredSlideDetectDistance / (DesiredWidth / ResolutionWidth) * 0.5f;
		slideDetectHeightByPixel = DesiredSlideDetectDistance / (DesiredHeight / ResolutionHeight) * 0.5f;
	}

	public void Init()
	{

	}

	public void LevelStart()
	{
		// Input starts locked, and a later ChangeState call has to unlock it.
		CurrentState = INPUT_STATE.LOCK;
		StartMouseDownObserver();
		// Must follow StartMouseDownObserver, because the drag stream is built from the press and
		// release streams created there.
		OnTouchMoveDetect();
		AddSignals();		
		CreateTouchEffect();
	}

	private void CreateTouchEffect()
	{
		Transform touchEffect = EffectFactory.Instance.GetEffectByName("FX_BlockTouch");
		touchEffect.gameObject.SetActive(false);
		var tileSlot = MapDataManager.Instance.getTileSlot(0, 0);
		touchEffect.SetParentWithZeroPos(BlockBoard.Instance.transform);
		_touchEffect = touchEffect;
	}

	private void AddSignals()
	{
		SignalManager<List<TileSlot>>.AddListener(MatchingController.MATCHING_FAIL, OnMatchingFail);
	}

	void OnMatchingFail(List<TileSlot> swappedSlots)
	{
		// Reads exactly two slots, then swaps their blocks back in data before tweening them back
		// to their positions.
		TileSlot firstTile = swappedSlots[0];
		TileSlot secondTile = swappedSlots[1];
		Block fBlock = firstTile.getBlock();
		Block sBlock = secondTile.getBlock();
		firstTile.disconnectBlock();
		secondTile.disconnectBlock();
		firstTile.connectBlock(sBlock);
		secondTile.connectBlock(fBlock);

		sBlock.transform.DOMove(firstTile.transform.position, GameDefine.SWAP_DURATION);
		sBlock.ChangeLayer("Block", 2);
		fBlock.transform.DOMove(secondTile.transform.position, GameDefine.SWAP_DURATION).OnComplete(() =>
		{
			sBlock.ChangeLayer("Block", 0);
			// Touches stay blocked until the revert tween ends, because TouchEnable needs this
			// flag.
			TurnCompleteController.IS_TURN_COMPLETE = true;
		});


		var seq = DOTween.Sequence();
		seq.Append(sBlock.transform.DOScale(new Vector3(1.2f, 1.2f, 1.0f), GameDefine.SWAP_DURATION * 0.5f));
		seq.Append(sBlock.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), GameDefine.SWAP_DURATION * 0.5f));
		seq.Play();

		PlaySwapFailEffect(fBlock);
		AudioController.Play("pm_sfx_in_block_mismatch");
		// Restarts the hint timer that PlaySwapTween stopped.
		hintController.StartTimer();
	}

	private void PlaySwapFailEffect(Block keyBlock)
	{
		Transform effect = EffectFactory.Instance.GetEffectByName("FX_BlockSwapmis");		
        effect.transform.SetParent(keyBlock.transform);
        effect.transform.localPosition = new Vector2(0, 0);

		Observable.Timer(TimeSpan.FromSeconds(GameDefine.SWAP_DURATION)).Subscribe(_ => {
			EffectFactory.Instance.ReturnEffect(effect.gameObject);
		});
	}

	public void LevelFinish()
	{
		SignalManager<List<TileSlot>>.RemoveListener(MatchingController.MATCHING_FAIL, OnMatchingFail);
	}

	private void OnEnable()
	{
		CurrentState = INPUT_STATE.LOCK;
	}


	public void ChangeState(INPUT_STATE state)
	{
		CurrentState = state;
		if(state == INPUT_STATE.ITEM)
		{
			HideTouchEffect();
		}
	}

	private bool TouchEnable()
	{
		// A press or release counts only after the previous turn has completed and while input is
		// not locked.
		return TurnCompleteController.IS_TURN_COMPLETE && CurrentState != INPUT_STATE.LOCK;
	}

	private void StartMouseDownObserver()
	{
		// Release and press use the same filters. Release ticks come from this component's update
		// stream, while press ticks come from the global update stream.
		_mouseUpObserver = this.UpdateAsObservable().
													   Where(_ => Input.GetMouseButtonUp(0)).
													   Where(__ => PopupManager.Instance.GetActivePopup() == null).
													   Where(__ => TouchEnable());


		_mouseDownObserver = Observable.EveryUpdate().
												  Where(_ => Input.GetMouseButtonDown(0)).
												  Where(__ => PopupManager.Instance.GetActivePopup() == null).
												  Where(__ => TouchEnable());													  


		_mouseDownObserver.Subscribe(_ => 
		{

			// The state is read at press time, so a ChangeState call takes effect on the next
			// click.
			if (CurrentState == INPUT_STATE.ITEM)
			{
				var tileSlot = GetTileSlotFromRayCast();
				HardItemInput(tileSlot);
			}
			else if (CurrentState == INPUT_STATE.FINALE)
			{
				finaleController.SkipFinale();
			}
			else
			{
				var tileSlot = GetTileSlotFromRayCast();
				if (IsSelectableTile(tileSlot))
				{
					SaveDownSelectedTiles(tileSlot);
				}
			}
		}).AddTo(this.gameObject);

		_mouseUpObserver.Subscribe(__ => 
		{
			// Acts only after two presses are stored. It pairs the first stored slot with the slot
			// under the pointer, and CheckSelectedTiles ignores the pair unless they are distinct
			// orthogonal neighbours.
			if (_downSelectedTiles.Count > 1)
			{
				var tile = GetTileSlotFromRayCast();
				if (GameObjectUtil.ISNull(tile)) return;

				TileSlot firstTile = _downSelectedTiles[0];
				CheckSelectedTiles(firstTile, tile);
			}
		}).AddTo(this.gameObject);
	}

	private bool IsSelectableTile(TileSlot tile)
	{
		// Rejects empty slots and blocks that still have a cover. It accepts matching blocks, UFO
		// blocks and blocks that can drop.
		if (GameObjectUtil.ISNull(tile)) return false;
		if (GameObjectUtil.ISNull(tile.getBlock())) return false;

		Block block = tile.getBlock();

		// 커버가 남아있는지
		if (GameObjectUtil.ISNotNull(block.GetBlockCover())) return false;
		
		// UFO 블록, 매칭 대상 블록인지
		return block.IsMatchingBlock || block is BlockUFO|| block.IsDropEnableBlock;
	}
	
	private void ShowTouchEffect(TileSlot slot)
	{
		HideTouchEffect();
		Block block = slot.getBlock();
		// HideTouchEffect later resets only the scale, so the raised layer stays until something
		// else changes it.
		block.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);
		block.ChangeLayer("Block", 2);
		
		_lastSelectedBlock = block;
		_touchEffect.gameObject.SetActive(true);
		_touchEffect.transform.localPosition = slot.transform.localPosition;
	}

	public void HideTouchEffect()
	{
		_touchEffect.gameObject.SetActive(false);
		if (GameObjectUtil.ISNotNull(_lastSelectedBlock))
			_lastSelectedBlock.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}

	private void OnTouchMoveDetect()
	{
		// Starts emitting after a press and ends at a release. RepeatUntilDestroy resubscribes, so
		// every press-release cycle is tracked again. Each mouse move while a slot is stored
		// measures the screen distance from the latest stored slot. When that distance reaches
		// TILE_COL_INTERVAL times the width threshold, the angle picks a neighbour to swap with.
		_touchMoveDetect = this.UpdateAsObservable().
								SkipUntil(_mouseDownObserver).
								TakeUntil(_mouseUpObserver).
								Where(_ => _downSelectedTiles.Count > 0).
								Where(_ => Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0).
								Select(_ => Input.mousePosition).
								RepeatUntilDestroy(this).
								Subscribe(move => 
								{
									var downTile = GetDownSelectedTile();
									Vector3 tilePoint = Camera.main.WorldToScreenPoint(downTile.transform.position);
									if (Vector2.Distance(tilePoint, move) >= GameDefine.TILE_COL_INTERVAL * slideDetectWidthByPixel)
									{
										float degree = MathUtil.GetDegreeBetweenTwoPoint(move, tilePoint);
										TileSlot tileSlot = GetTileByDegree(degree, downTile);
										// Stepping off the board can give no slot, and in that
										// case nothing happens.
										if (tileSlot != null) CheckSelectedTiles(downTile, tileSlot);
									}
								}).
								AddTo(this);
	}

	private TileSlot GetTileSlotFromRayCast()
	{
		Vector3 mousePosition = Input.mousePosition;
		Vector3 mouseWorldPosition = Camera.main.ScreenToWorldPoint(mousePosition);

		RaycastHit2D hit = Physics2D.Raycast((Vector2)mouseWorldPosition, Vector2.zero);
		if (hit)
		{
			GameObject hittedObject = hit.transform.gameObject;

			// Only objects tagged tile_slot count, so a hit on anything else returns null.
			if (hittedObject.tag != "" && hittedObject.tag == "tile_slot")
			{
				TileSlot tileSlot = hittedObject.GetComponent<TileSlot>();
				return tileSlot;
			}
		}

		return null;
	}

	private void SaveDownSelectedTiles(TileSlot tile)
	{
		// Traces: with an empty list, the slot is highlighted and stored. With one stored slot, a
		// far press or a repeat press on the same slot clears the list, moves the highlight and
		// stores the new slot. An adjacent press is added as the second entry without moving the
		// highlight. With two stored slots, the second entry is replaced and highlighted.
		if (tile == null) return;

		if (_downSelectedTiles.Count == 1)
		{
			if (IsFarTile(_downSelectedTiles[0], tile))
			{
				_downSelectedTiles.Clear();
				ShowTouchEffect(tile);
			}
		}
		else
		{
			ShowTouchEffect(tile);
		}
		var cnt = _downSelectedTiles.Count;
		if (cnt < 2)
		{
			_downSelectedTiles.Add(tile);
		}
		else
		{
			_downSelectedTiles[cnt - 1] = tile;
		}
	}

	private TileSlot GetDownSelectedTile()
	{
		var cnt = _downSelectedTiles.Count;

		if (cnt == 0) return null;

		return _downSelectedTiles[cnt - 1];
	}

	private void CheckSelectedTiles(TileSlot firstSlot, TileSlot secondSlot)
	{
		if (GameObjectUtil.ISNull(firstSlot) || GameObjectUtil.ISNull(secondSlot))
		{
			return;
		}

		// Anything else keeps the stored selection, so the drag or release can still try again.
		if (firstSlot != secondSlot && !IsFarTile(firstSlot, secondSlot))
		{
			_downSelectedTiles.Clear();
			_firstTile = firstSlot;
			_secondTile = secondSlot;
			SwapBlockData();
		}
	}

	private TileSlot GetTileByDegree(float degree, TileSlot targetTile)
	{
		int col = targetTile.col;
		int row = targetTile.row;

		// Degree bands map to one neighbour each: 46 to 135 steps col up, above 135 to 225 row down,
		// above 225 to 315 col down, and anything else steps row up.
		if (MathUtil.IsRange(46, 135, degree))
		{
			col = col + 1;
		}
		else if (MathUtil.IsRange(135, 225, degree))
		{
			row -= 1;
		}
		else if (MathUtil.IsRange(225, 315, degree))
		{
			col -= 1;
		}
		else
		{
			row += 1;
		}

		// The neighbour may lie outside the board, and callers null-check the result.
		return MapDataManager.Instance.getTileSlot(col, row);
	}

	private void SwapBlockData()
	{
		// The selection is cleared even when the swap is refused, so the player must press again.
		if (IsSwapEnable(_firstTile, _secondTile))
		{
			TurnCompleteController.IS_TURN_COMPLETE = false;
			Block fBlock = _firstTile.getBlock();
			Block sBlock = _secondTile.getBlock();

			// Block data moves before the tween, so PlaySwapTween finds each block already on its
			// new slot and moves it there.
			_firstTile.disconnectBlock();
			_secondTile.disconnectBlock();

			_firstTile.connectBlock(sBlock);
			_secondTile.connectBlock(fBlock);
			
			PlaySwapTween();
		}
		ClearSelectInfo();
	}

	private void PlaySwapTween()
	{
		HideTouchEffect();
		hintController.StopTimer();
		// These are copied to locals because ClearSelectInfo nulls the fields as soon as this
		// method returns, before OnComplete fires.
		TileSlot fTile = _firstTile;
		TileSlot sTile = _secondTile;

		var firstBlock = _firstTile.getBlock();
		firstBlock.transform.DOMove(_firstTile.transform.position, GameDefine.SWAP_DURATION);
		
		Block secondBlock = _secondTile.getBlock();
		
		secondBlock.transform.DOMove(_secondTile.transform.position, GameDefine.SWAP_DURATION).OnComplete(() => 
		{
			secondBlock.ChangeLayer("Block", 0);
			MatchingCheck(fTile, sTile);
		});

		// Combined with the sequence, the block holds at 1.2 for half the swap and then shrinks
		// back to 1.0.
		secondBlock.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);

		var seq = DOTween.Sequence();
		seq.Append(secondBlock.transform.DOScale(new Vector3(1.2f, 1.2f, 1.0f), GameDefine.SWAP_DURATION * 0.5f));
		seq.Append(secondBlock.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), GameDefine.SWAP_DURATION * 0.5f));
		seq.Play();

		PlaySwapEffect(secondBlock);
		AudioController.Play("pm_sfx_in_block_switch");
	}

	private void PlaySwapEffect(Block keyBlock)
	{
		HideTouchEffect();
		
		var effect = EffectFactory.Instance.GetEffectByName("FX_BlockSwap");
        effect.transform.SetParent(keyBlock.transform);
        effect.transform.localPosition = new Vector2(0, 0);
		effect.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);

		Observable.Timer(TimeSpan.FromSeconds(GameDefine.SWAP_DURATION)).Subscribe(_ => {
			EffectFactory.Instance.ReturnEffect(effect.gameObject);
		});
	}

	private bool IsFarTile(TileSlot a, TileSlot b)
	{
		// Returns false only for orthogonal neighbours. (2,3) and (3,3) differ by 1 in col + row,
		// so they are near. (2,3) and (3,4) give sums of 5 and 7, so they are far. A slot paired
		// with itself has equal sums, so it also counts as far.
		if (Mathf.Abs(a.col - b.col) > 1 || Mathf.Abs(a.row - b.row) > 1)
		{
			return true;
		}

		var aPos = a.col + a.row;
		var bPos = b.col + b.row;

		return Mathf.Abs(aPos - bPos) != 1;
	}

	private bool IsSwapEnable(TileSlot a, TileSlot b)
	{
		Block aBlock = a.getBlock();
		Block bBlock = b.getBlock();

		if (GameObjectUtil.ISNull(aBlock) || GameObjectUtil.ISNull(bBlock))
			return false;

		// 움직이지 않는 블록이 아니면
		if (aBlock.IsDropEnableBlock == false || bBlock.IsDropEnableBlock == false)
		{
			return false;
		}

		return true;
	}

	private void ClearSelectInfo()
	{
		_firstTile = null;
		_secondTile = null;
		_firstSlotOnMove = null;
		_downSelectedTiles.Clear();
	}

	private void MatchingCheck(TileSlot fTile, TileSlot sTile)
	{
		List<TileSlot> targetSlots = new List<TileSlot>();
		// Order matters: the first slot is the one the swap started from.
		targetSlots.Add(fTile);
		targetSlots.Add(sTile);

		var logicData = new ObserverData();
		logicData.addParams(targetSlots);
		GameManager.Instance.executeLogic(LOGIC_SEQUENCE.MATCHING, logicData);
	}

	private void HardItemInput(TileSlot slot)
	{
		// The item is recorded as the turn starter before the slot is handed over.
		TurnStarter = TURN_STARTER.ITEM;
		HardItemManager.Instance.UseItem(slot);
	}
}
