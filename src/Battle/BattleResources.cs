/*
 * Loads and holds the prefabs, particles, effects and status icon sprites the battle scene
 * instantiates, and fetches the textures a player's cards need. LoadObjects must finish before the
 * Create and Get methods are used. It fills the prefab properties and the lookup tables one asset
 * at a time through Load, and the factory methods then copy from those tables and set each copy's
 * layer. LoadTextures is separate and returns one yield instruction that waits on all of its
 * texture requests.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets;
using UniRx;
using UnityEngine;

namespace Battle {

    public class BattleResources : SingletonMonoBehaviour<BattleResources>
    {
        /// <summary>
        /// Effect ids 0 through 28 inclusive are loaded, 29 in all.
        /// </summary>
        private const int MaxBattleEffectId = 28;
        /// <summary>
        /// Particle id used when a requested id has no loaded prefab.
        /// </summary>
        private const int DefaultParticleId = 1;

        /// <summary>
        /// Maps particle ids to Resources paths. LoadObjects loads each entry, and
        /// GetParticlePrefab looks ids up by these keys.
        /// </summary>
        private readonly Dictionary<int, string> particlePathTable = new Dictionary<int, string>()
        {
            { 1, "Eff_Hit_1" },
            { 2, "ExplorsionEffect" },
            { 3, "skill_particle" },

            { 11, "summon_n_effect" },   // 普通モンスター召喚エフェクト
            { 12, "summon_r_effect" },   // レアモンスター召喚エフェクト
            { 13, "summon_vr_effect" },  // 超レアモンスター召喚エフェクト
            { 14, "summon_le_effect" },

            { 996, "summon_spark" },    // モンスター召喚時火花
            { 997, "summon_destroy" },
            { 998, "energy_particle" },	// エネルギーが変動した時のエフェクト
            { 999, "energy_spark_particle" },	// エネルギーが変動した時の火花
        };

        string BattleStartPath
        {
            get
            {
                // Picks the iPhone X variant of the start movie when Configs flags that device;
                // the win and lose paths below switch the same way.
                return Configs.IS_IPHONEX ? "BattleStartMovie_iPhoneX" : "BattleStartMovie";
            }
        }

        string PlayerTurnPath
        {
            get
            {
                return "BattlePlayerTurnMovie";
            }
        }

        string EnemyTurnPath
        {
            get
            {
                return "BattleEnemyTurnMovie";
            }
        }

        string BattleWinPath
        {
            get
            {
                return Configs.IS_IPHONEX ? "BattleWinMovie_iPhoneX" : "BattleWinMovie";
            }
        }

        string BattleLosePath
        {
            get
            {
                return Configs.IS_IPHONEX ? "BattleLoseMovie_iPhoneX" : "BattleLoseMovie";
            }
        }

        string BattleSpecialPath
        {
            get
            {
                return "BattleSpecialMovie";
            }
        }

        string CardPath
        {
            get
            {
                return "BattleCardItem";
            }
        }

        string SummonPath
        {
            get
            {
                return "Summon";
            }
        }

        string SummonCostPath
        {
            get
            {
                return "SummonCost";
            }
        }

        string SummonPowerPath
        {
            get
            {
                return "SummonPower";
            }
        }


        /// <summary>
        /// Each name is loaded from icon/ plus the name and also serves as its key in
        /// statusIconTable, so GetStatusIconSprite expects these exact strings.
        /// </summary>
        private readonly string[] statusIconNames = new string[]
        {
            "status_up",
            "status_down",
            "status_change",
            "cost_up",
            "cost_down",
            "cost_change",
            "sleep",
            "attack_not",
            "continuous_attack",
            "direct_attack",
            "poison",
            "not_battle_destroy",
            "not_effect_destroy",
            "turn_end_destroy",
            "turn_start_energy",
        };

        public Animator BattleStartPrefab
        {
            get;
            private set;
        }

        public Animator PlayerTurnPrefab
        {
            get;
            private set;
        }

        public Animator EnemyTurnPrefab
        {
            get;
            private set;
        }

        public Animator BattleWinPrefab
        {
            get;
            private set;
        }

        public Animator BattleLosePrefab
        {
            get;
            private set;
        }
        public Animator BattleSpecialPrefab
        {
            get;
            private set;
        }

        public BattleCardItem CardPrefab
        {
            get;
            private set;
        }

        public BattleSummon SummonPrefab
        {
            get;
            private set;
        }

        public StatusSummonCost SummonCostPrefab
        {
            get;
            private set;
        }

        public StatusSummonPower SummonPowerPrefab
        {
            get;
            private set;
        }

        /// <summary>
        /// Filled by LoadObjects; an id whose asset failed to load is stored with a null value.
        /// </summary>
        private readonly Dictionary<int, ParticleSystem> particlePrefabTable = new Dictionary<int, ParticleSystem>();

        private readonly Dictionary<int, EffectAction> battleEffectPrefabTable = new Dictionary<int, EffectAction>();

        private readonly Dictionary<string, Sprite> statusIconTable = new Dictionary<string, Sprite>();

        private SpriteRenderer statusIconPrefab;

        /// <summary>
        /// Each load is waited on before the next one starts, and a missing path only leaves its
        /// slot null while the run continues. The tables are filled with Add, which throws on a key
        /// already present, so this expects the tables to be empty.
        /// </summary>
        public IEnumerator LoadObjects()
        {
            yield return Load<Animator>(BattleStartPath, asset =>
            {
                BattleStartPrefab = asset;
            });
            yield return Load<Animator>(PlayerTurnPath, asset =>
            {
                PlayerTurnPrefab = asset;
            });
            yield return Load<Animator>(EnemyTurnPath, asset =>
            {
                EnemyTurnPrefab = asset;
            });
            yield return Load<Animator>(BattleWinPath, asset =>
            {
                BattleWinPrefab = asset;
            });

            yield return Load<Animator>(BattleLosePath, asset =>
            {
                BattleLosePrefab = asset;
            });

            yield return Load<Animator>(BattleSpecialPath, asset =>
            {
                BattleSpecialPrefab = asset;
            });

            yield return Load<BattleCardItem>(CardPath, asset =>
            {
                CardPrefab = asset;
            });

            yield return Load<BattleSummon>(SummonPath, asset =>
            {
                SummonPrefab = asset;
            });

            yield return Load<StatusSummonCost>(SummonCostPath, asset =>
            {
                SummonCostPrefab = asset;
            });

            yield return Load<StatusSummonPower>(SummonPowerPath, asset =>
            {
                SummonPowerPrefab = asset;
            });

            // particle設定を生成
            foreach (var pair in particlePathTable)
            {
                var path = pair.Value;
                var id = pair.Key;
                yield return Load<ParticleSystem>(path, asset =>
                {
                    particlePrefabTable.Add(id, asset);
                });
            }

            // battleeffect設定を生成
            for (int effectID = 0; effectID <= MaxBattleEffectId; ++effectID)
            {
                // Pads the id to three digits after the prefix: id 5 gives ef_001005, and id 28
                // gives ef_001028.
                var path = string.Format("ef_001{0:D3}", effectID);
                // The lambda captures the loop variable itself. It still holds this iteration's id
                // when the callback runs, because the load is waited on before ++effectID
                // executes.
                yield return Load<EffectAction>(path, asset =>
                 {
                     battleEffectPrefabTable.Add(effectID, asset);
                 });
            }

            yield return Load<SpriteRenderer>("status_icon", asset =>
            {
                statusIconPrefab = asset;
            });

            for (int i = 0; i < statusIconNames.Length; ++i)
            {
                var path = "icon/" + statusIconNames[i];
                // As with the effect loop, i is still this iteration's index when the callback
                // runs, because the load finishes before ++i.
                yield return Load<Sprite>(path, asset =>
                {
                    statusIconTable.Add(statusIconNames[i], asset);
                });
            }
        }

        /// <summary>
        /// Runs Resources.LoadAsync as a nested coroutine: it waits for the request, casts the
        /// asset to T and calls the callback even when the cast gives null, which happens when
        /// nothing is at the path or the asset is not a T.
        /// </summary>
        private IEnumerator Load<T>(string path, System.Action<T> callback) where T : UnityEngine.Object
        {
            var request = Resources.LoadAsync<T>(path);
            yield return request;
            var asset = request.asset as T;
            if (callback != null) callback(asset);
        }

        /// <summary>
        /// Requests the partner image at sizes M and L, the name image at S, the sleeve at S and L,
        /// and each card image from hand, stock and energies at S, L and B. With three such cards
        /// the list holds 5 + 3 × 3 = 14 requests.
        /// </summary>
        public ObservableYieldInstruction<Unit> LoadTextures(PlayerData userData)
        {
            var list = new List<IObservable<Unit>>();
            list.Add(AssetLoader.Instance.SetTextureAsObservable(userData.partnerPath, ImageSize.M, transform));
            list.Add(AssetLoader.Instance.SetTextureAsObservable(userData.partnerPath, ImageSize.L, transform));
            list.Add(AssetLoader.Instance.SetTextureAsObservable(userData.namePath, ImageSize.S, transform));

            var sleeve = userData.GetMasterCardSleeve();
            list.Add(AssetLoader.Instance.SetTextureAsObservable(sleeve.ImgPath, ImageSize.S, transform));
            list.Add(AssetLoader.Instance.SetTextureAsObservable(sleeve.ImgPath, ImageSize.L, transform));

            var cardStatuses = new List<CardStatus>();
            cardStatuses.AddRange(userData.hands);
            cardStatuses.AddRange(userData.stock);
            cardStatuses.AddRange(userData.energies);

            // Skips cards with no master entry or an empty image path. A path shared by several
            // cards is requested once per card.
            var imageNames = cardStatuses
                .Select(x => x.GetMasterCard())
                .Where(x => x != null && !string.IsNullOrEmpty(x.ImgPath))
                .Select(x => x.ImgPath);
            foreach (var imageName in imageNames)
            {
                list.Add(AssetLoader.Instance.SetTextureAsObservable(imageName, ImageSize.S, transform));
                list.Add(AssetLoader.Instance.SetTextureAsObservable(imageName, ImageSize.L, transform));
                list.Add(AssetLoader.Instance.SetTextureAsObservable(imageName, ImageSize.B, transform));
            }

            // WhenAll completes only after every request in the list completes.
            // Publish().RefCount() shares one subscription to it among subscribers, and the result
            // can be yielded from a coroutine.
            return Observable.WhenAll(list).Publish().RefCount().ToYieldInstruction();
        }

        /// <summary>
        /// Returns null when neither the requested id nor the default id 1 has a loaded prefab.
        /// </summary>
        public ParticleSystem CreateParticle(int particleId, Vector3 position)
        {
            var source = GetParticlePrefab(particleId);
            if (source == null) { return null; }
            var instance = GameObject.Instantiate(source, position, Quaternion.identity);
            // Particles go on the battle field layer, while battle effects below go on the
            // particles layer.
            BattleManager.SetLayer(instance.gameObject, LayerMask.NameToLayer(BattleConst.BATTLE_FIELD_LAYER));
            return instance;
        }

        /// <summary>
        /// An unknown id, or one whose load failed, gives null.
        /// </summary>
        public EffectAction CreateBattleEffect(int effectId)
        {
            var source = GetBattleEffectPrefab(effectId);
            return CreateBattleEffect(source);
        }

        public EffectAction CreateBattleEffect(EffectAction prefab)
        {
            if (prefab == null) { return null; }
            var instance = GameObject.Instantiate(prefab);
            BattleManager.SetLayer(instance.gameObject, LayerMask.NameToLayer(BattleConst.PARTICLES_LAYER));
            return instance;
        }

        /// <summary>
        /// Needs LoadObjects to have loaded status_icon first, because Unity's Instantiate throws
        /// when it is given null.
        /// </summary>
        public SpriteRenderer CreateStatusIconRenderer()
        {
            return GameObject.Instantiate(statusIconPrefab);
        }

        /// <summary>
        /// Returns null for a name not in statusIconNames or for one whose sprite failed to load.
        /// </summary>
        public Sprite GetStatusIconSprite(string statusName)
        {
            var source = statusIconTable.GetValueOrDefault(statusName);
            return source;
        }

        private ParticleSystem GetParticlePrefab(int particleId)
        {
            var particle = particlePrefabTable.GetValueOrDefault(particleId);
            // An absent id and an id stored with a null prefab both fall back to id 1.
            return particle ?? particlePrefabTable.GetValueOrDefault(DefaultParticleId);
        }

        private EffectAction GetBattleEffectPrefab(int effectId)
        {
            return battleEffectPrefabTable.GetValueOrDefault(effectId);
        }
    }
}
