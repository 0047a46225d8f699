/*
 * Debug component whose buttons put a UFO, a rocket or a TNT block onto fixed board slots,
 * replacing the existing blocks. Another button changes the scene to Lobby by way of Loading.
 * Start caches MapDataManager and BlockFactory, so the create methods need Start to have run.
 * Unlike IngameCheat, no matching code or direction is set on the new blocks.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public class Test : MonoBehaviour {
    [SerializeField]
    private InputField inputLevel;
    MapDataManager _mapDataManager;
    BlockFactory _blockfactory;

	void Start () {
		_mapDataManager = Singleton<MapDataManager>.Instance;
		_blockfactory   = Singleton<BlockFactory>.Instance;


	}

	public void CreateUFO() {

		var block		= _blockfactory.GetBlock("u2");
		var tileSlot	= _mapDataManager.getTileSlot(5, 5);
		tileSlot.DestroyBlock();
		tileSlot.connectBlock(block);

		block.transform.SetParent(tileSlot.transform);
		block.transform.localPosition = Vector2.zero;

	}

	public void CreateRocket() {

		var block		= _blockfactory.GetBlock(GameDefine.ROCKET);
		var tileSlot	= _mapDataManager.getTileSlot(4, 5);
		tileSlot.DestroyBlock();
		tileSlot.connectBlock(block);

		block.transform.SetParent(tileSlot.transform);
		block.transform.localPosition = Vector2.zero;

	}

	public void CreateTNT() {

		var block		= _blockfactory.GetBlock(GameDefine.TNT);
		var tileSlot	= _mapDataManager.getTileSlot(4, 6);
		tileSlot.DestroyBlock();
		tileSlot.connectBlock(block);

		block.transform.SetParent(tileSlot.transform);
		block.transform.localPosition = Vector2.zero;

	}

	public void LevelStart() {
		CustomSceneManager.ChangeScene( "Lobby", "Loading" );
	}

	void LoadLevelComplete() {
		Singleton<GameManager>.Instance.levelStart();
	}
}
