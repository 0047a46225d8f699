// The level scene's assets: the tile slot and spawner prefabs, a prefab per block and tile class with
// the BlockSpecDB that names them, the effect prefabs (EffectDB), hard item prefabs, the finale coin
// table and the board shake data. Art is blank placeholders.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;

namespace Example
{
    /// <summary>
    /// Builds the level scene's asset set in memory. It holds the effect prefabs and EffectDB, one
    /// prefab per block or tile class with a BlockSpec per code, the tile slot and spawner prefabs,
    /// the coin table, the shake data and the hard item prefabs. Load caches one instance per
    /// Engine.Generation.
    /// </summary>
    public class IngameAssets
    {
        public BlockSpecDB specs;
        public EffectDB effects;
        public GameObject tileSlot;
        public GameObject spawner;
        public FinaleCoinDB finaleCoins;
        public ShakeBoardData shake;
        public SpriteAtlas atlas;
        /// <summary>
        /// Keyed by hard item iid 1 to 4, filled from Items.
        /// </summary>
        public Dictionary<int, GameObject> hardItems = new Dictionary<int, GameObject>();

        /// <summary>
        /// Bit flags. Movable = Drop | Match | BooTarget = 11, and each is read back into one
        /// BlockSpec boolean.
        /// </summary>
        const int Drop = 1, Match = 2, Wind = 4, BooTarget = 8;
        const int Movable = Drop | Match | BooTarget;
        /// <summary>
        /// These match the iids in Items. They go to AttackEnableHardItemList of the blocks hard
        /// items can hit.
        /// </summary>
        static readonly int[] AllItems = { 1, 2, 3, 4 };

        // code, class (its prefab is named after it), goal code, flags: the general blocks b1..b7,
        // specials, UFOs u0..u7, the mixes, and the obstacles and tiles the shipped levels use.
        static IEnumerable<(string code, Type type, string goal, int flags)> Blocks()
        {
            // General blocks b1 to b7 are their own goal codes.
            for (int c = 1; c <= 7; c++)
                yield return ("b" + c, typeof(GeneralBlock), "b" + c, Movable);
            yield return (GameDefine.ROCKET, typeof(BlockRocket), "", Movable);
            yield return (GameDefine.TNT, typeof(BlockTNT), "", Movable);
            yield return (GameDefine.BOOMERANG, typeof(BlockBoomerang), "", Movable);
            // UFOs drop and can be boomerang targets but are not matching blocks.
            foreach (string ufo in GameDefine.UFO_CODES)
                yield return (ufo, typeof(BlockUFO), "", Drop | BooTarget);
            var mixes = new (string, Type)[]
            {
                (GameDefine.RocketX2, typeof(BlockRocketX2)), (GameDefine.TNTX2, typeof(BlockTNTX2)),
                (GameDefine.BOOMERANG_X2, typeof(BlockBoomerangX2)), (GameDefine.TNT_Rocket, typeof(BlockTNT_Rocket)),
                (GameDefine.TNTBoomerang, typeof(BlockTNTBoomerang)), (GameDefine.RocketBoomerang, typeof(BlockRocketBoomerang)),
                (GameDefine.UFO_Rocket, typeof(BlockUFO_Rocket)), (GameDefine.UFO_Boomerang, typeof(BlockUFO_Boomerang)),
                (GameDefine.UFO_TNT, typeof(BlockUFO_TNT)), (GameDefine.UFOX2, typeof(BlockUFOX2)),
            };
            // Mixes get no flags and no goal code.
            foreach (var (code, type) in mixes)
                yield return (code, type, "", 0);
            yield return (GameDefine.BLOCK_WOOD_DEFAULT_CODE, typeof(BlockWood), GameDefine.BLOCK_WOOD_DEFAULT_CODE, Wind | BooTarget);
            yield return (GameDefine.TILE_COVER_ICE, typeof(TileHideCover), "", 0);
            // Obstacles and covers (their goal keys as LevelDataParser normalises them), the
            // flamingo, and the floor tiles.
            yield return (GameDefine.BLOCK_BRICK_GRAY_DEFAULT_CODE, typeof(BlockBrick), "", Wind | BooTarget);
            yield return (GameDefine.BLOCK_BRICK_RED_DEFAULT_CODE, typeof(BlockBrickRed), "", Wind | BooTarget);
            yield return (GameDefine.BLOCK_CUSHION, typeof(BlockCushion), GameDefine.BLOCK_CUSHION, Wind | BooTarget);
            // This goal code is the block code with "b" appended, not the code itself.
            yield return (GameDefine.BLOCK_TOASTER_DEFAULT_CODE, typeof(BlockToaster), GameDefine.BLOCK_TOASTER_DEFAULT_CODE + "b", Wind);
            yield return ("ch", typeof(BlockCherry), "ch", 0);
            yield return (GameDefine.BLOCK_PUDDING_DEFAULT_CODE, typeof(BlockPudding), GameDefine.BLOCK_PUDDING_DEFAULT_CODE + "1", Wind);
            yield return (GameDefine.BLOCK_ROPE_DEFAULT_CODE, typeof(BlockRope), GameDefine.BLOCK_ROPE_DEFAULT_CODE + "1", Match);
            yield return (GameDefine.BLOCK_ACRYLIC_DEFAULT_CODE, typeof(BlockAcrylic), GameDefine.BLOCK_ACRYLIC_DEFAULT_CODE, Wind);
            yield return (GameDefine.BLOCK_FLAMINGO, typeof(BlockFlamingo), GameDefine.BLOCK_FLAMINGO, Drop | BooTarget);
            yield return (GameDefine.TILE_SPLASH_CODE, typeof(TileSplash), GameDefine.TILE_SPLASH_CODE, 0);
            yield return (GameDefine.TILE_HIDE_SOFA_CODE1, typeof(TileHideSofa), GameDefine.TILE_HIDE_SOFA_CODE1 + "g", 0);
            yield return (GameDefine.TILE_HIDE_SOFA_CODE2, typeof(TileHideSofa), GameDefine.TILE_HIDE_SOFA_CODE2 + "g", 0);
            // These two tiles use literal codes and have no goal.
            yield return ("tpi", typeof(TilePipe), "", 0);
            yield return ("twa", typeof(TileWater), "", 0);
        }

        // Effect name and the components beside its Effector.
        static readonly (string name, Type[] extra)[] Effects =
        {
            ("FX_BlockBreak", null), ("FX_BlockTouch", null), ("FX_BlockSwap", null), ("FX_BlockSwapmis", null),
            ("FX_Generator", null), ("FX_BringdownWater", null), ("FX_BlockSPHint", null), ("FX_Block", null),
            ("FX_Block_R", null), ("FX_Block_RAction", null), ("FX_Block_T", null), ("FX_Block_TActionA", null),
            ("FX_Block_TActionB", null), ("FX_Block_TxTAction", null), ("FX_Block_B", null),
            ("FX_Block_BAction", new[] { typeof(BezierMoveTween) }), ("FX_Block_W", null),
            ("FX_Block_WActionTail", new[] { typeof(Follower) }), ("FX_Block_WActionBIlde", null), ("FX_Block_WxWAction", null),
            ("FX_Block_RxTAction", null), ("FX_Block_RxT", new[] { typeof(TntRocketMergeEffectBlockChangeIcon) }),
            ("FX_Block_RxR", new[] { typeof(MixBlockChangeIcons) }), ("FX_Block_TxT", new[] { typeof(MixBlockChangeIcons) }),
            ("FX_Block_BxB", new[] { typeof(MixBlockChangeIcons) }), ("FX_Block_WxW", new[] { typeof(MixBlockChangeIcons) }),
            ("FX_WoodA", null), ("FX_WoodB", null), ("FX_IceTile", null),
            ("FX_BrickA", null), ("FX_BrickB", null), ("FX_ToasterA", null), ("FX_ToasterB", new[] { typeof(BezierMoveTween) }),
            ("FX_Pudding", null), ("FX_PuddingCollect", null), ("FX_Tick", new[] { typeof(BlockIconChanger) }), ("FX_Acrylic", null),
            ("FX_BringDownCoCoB", new[] { typeof(BezierMoveTween) }), ("FX_Sofa", new[] { typeof(PCSortingGroup) }),
            ("FX_Pipe", null), ("FX_PipeB", new[] { typeof(PipeEntranceOnOff) }), ("FX_Splashmode", null), ("FX_FloorTile", null),
            ("FX_IngameItem5Move", new[] { typeof(BezierMoveTween) }),
        };

        // The hard item buttons' iids (user data: 3 clears a row, 4 a column) and their controllers.
        static readonly (int iid, Type type)[] Items =
        {
            (1, typeof(HardItemHammerController)), (2, typeof(HardItemBombController)),
            (3, typeof(HardItemColRemoverController)), (4, typeof(HardItemRowRemoverController)),
        };

        /// <summary>
        /// loadedGeneration starts at -1, so the first Load always builds.
        /// </summary>
        static IngameAssets loaded;
        static int loadedGeneration = -1;

        // Made once per engine run, as loaded assets are.
        public static IngameAssets Load()
        {
            // The cache holds only while Engine.Generation is unchanged. A new generation builds a
            // fresh set, and the previous instance is no longer returned.
            if (loaded != null && loadedGeneration == Engine.Generation)
                return loaded;
            loadedGeneration = Engine.Generation;
            return loaded = new IngameAssets();
        }

        /// <summary>
        /// Effects are built first because the general block specs below take FX_BlockBreak from
        /// effectByName.
        /// </summary>
        IngameAssets()
        {
            atlas = new SpriteAtlas();
            effects = ScriptableObject.CreateInstance<EffectDB>();
            effects.effectPrefabList = new List<GameObject>();
            var effectByName = new Dictionary<string, GameObject>();
            foreach (var (name, extra) in Effects)
                effects.effectPrefabList.Add(effectByName[name] = Effect(name, extra));

            specs = ScriptableObject.CreateInstance<BlockSpecDB>();
            specs.blockSpecList = new List<BlockSpec>();
            var prefabs = new Dictionary<Type, GameObject>();
            foreach (var (code, type, goal, flags) in Blocks())
            {
                // One prefab per class is shared by all codes of that class. b1 to b7 share one
                // GeneralBlock prefab, and both sofa codes share one TileHideSofa prefab.
                if (!prefabs.TryGetValue(type, out GameObject prefab))
                    prefabs[type] = prefab = Piece(type);
                BlockSpec spec = ScriptableObject.CreateInstance<BlockSpec>();
                spec.name = code;
                spec.code = code;
                spec.goal_code = goal;
                spec.prefab = prefab;
                spec.blockAtlas = atlas;
                // Tile subclasses go to the "Tile" layer and everything else to "Block", the same
                // rule Piece uses for its sorting layer.
                spec.default_layer_name = typeof(Tile).IsAssignableFrom(type) ? "Tile" : "Block";
                spec.IsDropEnable = (flags & Drop) != 0;
                spec.ISMatchingBlock = (flags & Match) != 0;
                spec.ISWindPressure1 = (flags & Wind) != 0;
                spec.CanBoomerangTarget = (flags & BooTarget) != 0;
                // Hard items hit every block but the short-lived mixes.
                spec.AttackEnableHardItemList = typeof(Block).IsAssignableFrom(type) && !typeof(BlockMix).IsAssignableFrom(type) ? AllItems : new int[4];
                // Only general blocks get a break effect, keyed by their own code.
                if (type == typeof(GeneralBlock))
                    spec.dicBreaakEffect[code] = effectByName["FX_BlockBreak"];
                specs.blockSpecList.Add(spec);
            }

            tileSlot = TileSlotPrefab();
            spawner = GameObject.CreatePrefab("BlockSpawner");
            spawner.AddComponent<BlockSpawner>();

            finaleCoins = ScriptableObject.CreateInstance<FinaleCoinDB>();
            shake = ScriptableObject.CreateInstance<ShakeBoardData>();
            shake.shakeFrequency = 0.03f;
            // Adds one entry per ShakeType value, all with a 0.2 s duration and a factor of 0.1 on
            // both axes.
            foreach (ShakeType type in Enum.GetValues(typeof(ShakeType)))
                shake.shakeInfos.Add(new ShakeInfo { target = type, duration = 0.2f, shakeFactor = new Vector2(0.1f, 0.1f) });

            foreach (var (iid, type) in Items)
            {
                GameObject item = GameObject.CreatePrefab("HardItem" + iid);
                var controller = (HardItemController)item.AddComponent(type);
                controller.iid = iid;
                // Each hard item gets its own "FX_HardItemN" effect prefab, which is not added to
                // EffectDB's list.
                controller.effectPrefab = Effect("FX_HardItem" + iid, null);
                // attack_start_time 0.3 comes before effect_end_time 0.6.
                Ui.Set(controller, "attack_start_time", 0.3f);
                Ui.Set(controller, "effect_end_time", 0.6f);
                hardItems[iid] = item;
            }
        }

        // A block or tile: a sprite and its class, named after the class (the pools spawn by that name).
        static GameObject Piece(Type type)
        {
            GameObject p = GameObject.CreatePrefab(type.Name);
            // Uses the same Tile-or-Block layer rule as the spec's default_layer_name.
            p.AddComponent<SpriteRenderer>().sortingLayerName = typeof(Tile).IsAssignableFrom(type) ? "Tile" : "Block";
            p.AddComponent(type);
            // A red brick shows one child prefab per HP (1..9) from its storage.
            if (type == typeof(BlockBrickRed))
            {
                BlockBrickStorage storage = ScriptableObject.CreateInstance<BlockBrickStorage>();
                var looks = Ui.Get<List<GameObject>>(storage, "onlyBrickPrefabs");
                // Adds nine looks, BrickRed1 to BrickRed9, so HP n is the look at list index n-1.
                for (int hp = 1; hp <= 9; hp++)
                    looks.Add(GameObject.CreatePrefab("BrickRed" + hp));
                Ui.Set(p.GetComponent<BlockBrickRed>(), "prefabStorage", storage);
            }
            return p;
        }

        static GameObject Effect(string name, Type[] extra)
        {
            // Every effect gets a SpriteRenderer and an Effector, plus the extra components; null
            // extra adds none.
            GameObject p = GameObject.CreatePrefab(name);
            p.AddComponent<SpriteRenderer>();
            p.AddComponent<Effector>();
            foreach (Type t in extra ?? Type.EmptyTypes)
                p.AddComponent(t);
            // These three effects also get the named child objects and components they use.
            if (name == "FX_Block")
                Ui.Obj(p.transform, "Block").AddComponent<SpriteRenderer>();
            if (name == "FX_Tick")
                Ui.Set(p.GetComponent<BlockIconChanger>(), "icon", Ui.Obj(p.transform, "Icon").AddComponent<SpriteRenderer>());
            if (name == "FX_PipeB")
            {
                Ui.Set(p.GetComponent<PipeEntranceOnOff>(), "topEntrance", Ui.Obj(p.transform, "Top"));
                Ui.Set(p.GetComponent<PipeEntranceOnOff>(), "botEntrance", Ui.Obj(p.transform, "Bottom"));
            }
            return p;
        }

        // One board cell: frame, checkered inner tile, mask, and the 1x1 collider the input raycast hits.
        static GameObject TileSlotPrefab()
        {
            GameObject p = GameObject.CreatePrefab("TileSlot");
            // The tag is "tile_slot". The 1x1 BoxCollider2D gives each cell the collider the
            // comment above describes.
            p.tag = "tile_slot";
            p.AddComponent<SpriteRenderer>().sortingLayerName = "Tile";
            p.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1f);
            TileSlot slot = p.AddComponent<TileSlot>();
            slot.tileFrame = Ui.Obj(p.transform, "Frame").AddComponent<SpriteRenderer>();
            slot.innterTile = Ui.Obj(p.transform, "InnerTile").AddComponent<SpriteRenderer>();
            slot.bg1 = Sprite.Create("tile_bg1");
            slot.bg2 = Sprite.Create("tile_bg2");
            slot.mask = Ui.Obj(p.transform, "Mask").AddComponent<SpriteMask>();
            // The mask starts disabled.
            slot.mask.enabled = false;
            // Slots start locked: blocks fill them at level start, and the first drop after the
            // board appears (GameManager.CheckEmptySlotAndDrop unlocks them) fills the empty ones.
            slot.currentState = TILE_SLOT_STATE.LOCK;
            return p;
        }
    }
}
