// The game's data assets in their plainest form, as the Unity asset database would hold them (art is blank placeholders).
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Create fills every field; Apply hands Logics, Items, Races and Skills to a GameManager,
    /// while the boot builders read Projectile, Burst and Races directly.
    /// </summary>
    public sealed class Data
    {
        public ScriptablePlayerRace[] Races;
        public ScriptableItem[] Items;
        public ScriptableSkill[] Skills;
        public ScriptableCreep Creep;
        public StatLogics Logics;
        public GameObject Projectile, Burst;

        /// <summary>
        /// The names set here are what Host.Show prints for these assets, because it shows any
        /// Object by its name.
        /// </summary>
        static T So<T>(string name) where T : ScriptableObject
        {
            var o = ScriptableObject.CreateInstance<T>();
            o.name = name;
            return o;
        }

        /// <summary>
        /// Every item gets its display name, an "icon_&lt;name&gt;" sprite and a stack size;
        /// maxStack stays 1 unless given, as it is for Bread, Mana Tea and Slime Gel at 99.
        /// </summary>
        static T Item<T>(string name, int maxStack = 1) where T : ScriptableItem
        {
            var i = So<T>(name);
            i._itemName = name;
            i._itemIcon = Boot.Art<Sprite>($"icon_{name}");
            i._maxStackAmount = maxStack;
            return i;
        }

        /// <summary>
        /// Builds on Item: only defense is set in the stats, rarity is Common, and dyeing stays on
        /// unless false is passed, as it is for Leather Vest, Leather Chaps and Copper Ring.
        /// </summary>
        static T Armor<T>(string name, int defense, bool dye = true) where T : ScriptableArmor
        {
            var a = Item<T>(name);
            a._armorTexture = Boot.Art<Texture2D>($"tex_{name}");
            a._canDyeArmor = dye;
            a._colorAdjustParams = new ColorAdjustShader_Profile { _hue = 1f, _contrast = 1f, _saturation = 1f };
            a._statArray = new StatStruct { _defense = defense };
            a._itemRarity = ItemRarity.Common;
            return a;
        }

        /// <summary>
        /// Only hue differs between dyes; contrast and saturation stay at 1, as in the armor and
        /// weapon profiles.
        /// </summary>
        static ScriptableArmorDye Dye(string name, float hue)
        {
            var d = So<ScriptableArmorDye>(name);
            d._dyeParams = new ColorAdjustShader_Profile { _hue = hue, _contrast = 1f, _saturation = 1f };
            return d;
        }

        static ScriptableStatAttribute Attribute(string name, StatStruct gain)
        {
            var a = So<ScriptableStatAttribute>(name);
            a._attributeName = name;
            a._attributeIcon = Boot.Art<Sprite>($"icon_{name}");
            a._attributeStatGain = gain;
            return a;
        }

        /// <summary>
        /// The two effect objects come from Boot.Prefab, so this must run after the boot scene has
        /// set the prefab container; each asset name has the skill name appended, e.g.
        /// "castEffect_Flame Bolt".
        /// </summary>
        static ScriptableSkill Skill(string name, params ScriptableSkillRank[] ranks)
        {
            var s = So<ScriptableSkill>(name);
            s._skillName = name;
            s._skillIcon = Boot.Art<Sprite>($"icon_{name}");
            s._skillRanks = ranks;
            s._movementAnimSpeed = 0.25f;
            // Glyph angle, intensity and rotation speed are the same for every skill; only the
            // asset names vary.
            s._castEffectCollection = new CastEffectCollection
            {
                _chargeSkillEffect = Boot.Prefab($"chargeEffect_{name}", false, typeof(ParticleSystem)),
                _castSkillEffect = Boot.Prefab($"castEffect_{name}", false, typeof(ParticleSystem)),
                _channelSound = Boot.Art<AudioClip>($"channel_{name}"),
                _castSound = Boot.Art<AudioClip>($"cast_{name}"),
                _channelGroundGlyphTexture = Boot.Art<Texture2D>($"glyph_{name}"),
                _groundGlyphSpotAngleSize = 60f,
                _groundGlyphIntensity = 2f,
                _channelGroundGlyphRotationSpeed = 45f,
            };
            return s;
        }

        /// <summary>
        /// Order matters throughout: weapons need the sword type and the fire element, skill ranks
        /// need Projectile and Burst, Logics needs Mend, the iron sword's requirement needs Logics,
        /// races need their skills and items, and each prefab builder gets a fully set race or
        /// creep.
        /// </summary>
        public static Data Create()
        {
            var d = new Data();
            var normal = So<ScriptableCombatElement>("Normal");
            normal._elementName = "Normal";
            normal._elementIcon = Boot.Art<Sprite>("icon_Normal");
            var fire = So<ScriptableCombatElement>("Fire");
            fire._elementName = "Fire";
            fire._elementIcon = Boot.Art<Sprite>("icon_Fire");

            var sword = So<ScriptableWeaponType>("Sword");
            sword._weaponTypeName = "Sword";
            sword._combatType = DamageType.Physical;
            sword._rightHandWeapon = true;
            sword._heldOnHip = true;
            sword._weaponTypeSheatheClipHandle = "Hold_Sword";

            // The local function captures sword, so every weapon made here is a right-hand sword
            // held on the hip.
            ScriptableWeapon Weapon(string name, int attack, Vector2 range, ItemRarity rarity)
            {
                var w = Item<ScriptableWeapon>(name);
                w.weaponType = sword;
                w.weaponMesh = Boot.Art<Mesh>($"mesh_{name}");
                w.weaponTexture = Boot.Art<Texture2D>($"tex_{name}");
                w._textureColorAdjust = new ColorAdjustShader_Profile { _hue = 1f, _contrast = 1f, _saturation = 1f };
                w.trailColors = new[] { Color.white, Color.clear };
                w._damageRange = range;
                w._statArray = new StatStruct { _attack = attack };
                w._itemRarity = rarity;
                return w;
            }
            var woodenSword = Weapon("Wooden Sword", 2, new Vector2(1, 4), ItemRarity.Common);
            var ironSword = Weapon("Iron Sword", 5, new Vector2(3, 7), ItemRarity.Rare);
            // Only the iron sword gets the fire element, a level requirement, a description and an
            // equip condition; its attribute requirement waits until Logics exists.
            ironSword._combatElement = fire;
            ironSword._levelRequirement = 2;
            ironSword._itemDescription = "A plain iron blade that smoulders when swung.";
            var ember = So<ScriptableCondition>("Ember");
            ember._conditionName = "Ember";
            ember._conditionDescription = "Hits may set the target alight.";
            ember._conditionIcon = Boot.Art<Sprite>("icon_Ember");
            ironSword._equipConditions = new[] { ember };

            // The shield is made with Item, not Armor, so it gets no texture, dye flag or rarity,
            // only defense 3.
            var shield = Item<ScriptableShield>("Wooden Shield");
            shield._statArray = new StatStruct { _defense = 3 };
            var cap = Armor<ScriptableHelm>("Leather Cap", 1);
            cap._helmIndex = 1;
            var shirt = Armor<ScriptableChestpiece>("Cloth Shirt", 2);
            shirt._textureArms = true;
            shirt._robeSkirtIndex = 1;
            shirt._shoulderPadDisplayType = ScriptableChestpiece.ShoulderPadDisplayType.Both;
            shirt._shoulderpadMesh = Boot.Art<Mesh>("mesh_shoulderpad");
            var vest = Armor<ScriptableChestpiece>("Leather Vest", 3, false);
            var pants = Armor<ScriptableLeggings>("Cloth Pants", 1);
            pants._textureFeet = true;
            pants._bootCuffIndex = 1;
            var chaps = Armor<ScriptableLeggings>("Leather Chaps", 2, false);
            var cape = Armor<ScriptableCape>("Traveler Cape", 1);
            var ring = Armor<ScriptableRing>("Copper Ring", 0, false);
            // This replaces the whole StatStruct that Armor built, so the ring has 5 max mana and
            // defense left at its default.
            ring._statArray = new StatStruct { _maxMana = 5 };

            var bread = Item<ScriptableConsumableEdible>("Bread", 99);
            bread._healthRecovery = 25;
            var tea = Item<ScriptableConsumableEdible>("Mana Tea", 99);
            tea._manaRecovery = 20;
            tea._useOnlyInTown = true;
            var gel = Item<ScriptableItem>("Slime Gel", 99);
            d.Items = new ScriptableItem[] { woodenSword, ironSword, shield, cap, shirt, vest, pants, chaps, cape, ring, bread, tea, gel };

            // Projectile is built before Burst, which receives it, and both exist before the Flame
            // Bolt ranks that output them.
            d.Projectile = Boot.ProjectilePrefab("FlameBoltProjectile");
            d.Burst = Boot.ProjectilePrefab("FlameBurstProjectile", d.Projectile);
            // Rank two costs one more mana but casts and cools down faster, and outputs Burst
            // instead of Projectile.
            var bolt = Skill("Flame Bolt",
                new ScriptableSkillRank { _manaCost = 5, _castTime = 0.5f, _coolDown = 2f, _skillObjectOutput = d.Projectile },
                new ScriptableSkillRank { _manaCost = 6, _castTime = 0.45f, _coolDown = 1.8f, _skillObjectOutput = d.Burst });
            bolt._putawayWeapon = true;
            bolt._useGlyphEffect = true;
            // Mend is also the only general freelancer skill given to Logics below.
            var mend = Skill("Mend", new ScriptableSkillRank { _manaCost = 8, _castTime = 1f, _coolDown = 6f, _healAmount = 30 });
            mend._strafeDirection = true;
            mend._requireTarget = true;
            // Recall sets no mana cost, so its rank keeps the default; it transports to "Sanctum"
            // at "spawnPoint", the same scene and tag that BuildNetwork gives the map manager as
            // its start.
            var recall = Skill("Recall", new ScriptableSkillRank { _castTime = 2f, _coolDown = 30f });
            recall._transportScene = "Sanctum";
            recall._transportSpawnTag = "spawnPoint";
            d.Skills = new[] { bolt, mend, recall };

            // Plain Dye is both the default dye and the list's first entry.
            var dyes = new[] { Dye("Plain Dye", 1f), Dye("Crimson Dye", 0.05f), Dye("Azure Dye", 0.6f) };
            // The four attributes keep this order; the iron sword's requirement below reads index
            // 0, Strength.
            d.Logics = new StatLogics
            {
                _maxMainLevel = 30,
                _baseStatStruct = new StatStruct { _maxHealth = 100, _maxMana = 50, _maxStamina = 100, _experience = 100, _attack = 10, _magicAttack = 10, _criticalRate = 0.05f, _magicCriticalRate = 0.05f, _defense = 5, _magicDefense = 5, _evasion = 0.02f },
                _statAttributes = new[]
                {
                    Attribute("Strength", new StatStruct { _attack = 2 }),
                    Attribute("Mind", new StatStruct { _magicAttack = 2, _maxMana = 5 }),
                    Attribute("Dexterity", new StatStruct { _evasion = 0.01f, _criticalRate = 0.005f }),
                    Attribute("Vitality", new StatStruct { _maxHealth = 10, _defense = 1, _maxStamina = 5 }),
                },
                _emptyClassName = "Novice",
                _freelancerGeneralSkills = new[] { mend },
                _skillGlobalCooldown = 0.25f,
                _defaultCombatElement = normal,
                _currencyName = "Crowns",
                _defaultArmorDye = dyes[0],
                _armorDyes = dyes,
            };
            // Set only after Logics exists, because it points at the Strength attribute inside it,
            // with 6 points required.
            ironSword._attributeRequirements = new[] { new EquipAttributeRequirement { _scriptAttribute = d.Logics._statAttributes[0], _requiredAttributePoints = 6 } };

            // Both races start with Flame Bolt; they differ in weapon, chest, legs and starting
            // item.
            d.Races = new[]
            {
                Race("Imp", "A small, clever race of mischief makers.", new[] { "Pip", "Zib", "Nox" }, bolt, woodenSword, shirt, pants, bread),
                Race("Kubold", "Sturdy diggers from the lower caverns.", new[] { "Grum", "Tork", "Bex" }, bolt, ironSword, vest, chaps, gel),
            };
            // Models are made only after every race field is set, since RaceModelPrefab receives
            // the finished race.
            foreach (var r in d.Races) r._raceModel = Boot.RaceModelPrefab(r);

            d.Creep = So<ScriptableCreep>("Slime");
            d.Creep._creepName = "Slime";
            d.Creep._creepLevel = 2;
            d.Creep._creepHostilityCondition = CreepHostilityCondition.Hostile;
            d.Creep._creepStatStruct = new StatStruct { _maxHealth = 40, _attack = 6, _defense = 2, _experience = 60 };
            d.Creep._awarenessRadius = 40f;
            d.Creep._awarenessChance = 50;
            d.Creep._medianCurrencyDrop = 8;
            d.Creep._currencyDropRange = 3;
            // A single entry with drop chance 1f, so Slime Gel is the creep's only listed drop.
            d.Creep._itemDrops = new[] { new ItemDrop { _item = gel, _dropChance = 1f } };
            d.Creep._damageForce = 10f;
            d.Creep._pathfindParams = new PathfindingParams { _stoppingDistance = 3f };
            d.Creep._generalCreepAudio = new GeneralCreepAudio
            {
                _aggroSfx = Boot.Art<AudioClip>("slime_aggro"), _painSfx = Boot.Art<AudioClip>("slime_pain"), _deathSfx = Boot.Art<AudioClip>("slime_death"),
                _idleSfx = new[] { Boot.Art<AudioClip>("slime_idle") },
                _attackSfx = new[] { Boot.Art<AudioClip>("slime_attack0"), Boot.Art<AudioClip>("slime_attack1"), Boot.Art<AudioClip>("slime_attack2") },
            };
            // The creep model comes last, after all of its data is set, because it is built from
            // the finished asset.
            d.Creep._creepObject = Boot.CreepModelPrefab(d.Creep);
            return d;
        }

        /// <summary>
        /// Each race gets two variants of skin, eye and mouth textures; the starting weapon,
        /// chestpiece and leggings arrays each hold the given item followed by a null second slot.
        /// </summary>
        static ScriptablePlayerRace Race(string name, string description, string[] names, ScriptableSkill skill, ScriptableWeapon weapon, ScriptableArmor chest, ScriptableArmor legs, ScriptableItem item)
        {
            var r = So<ScriptablePlayerRace>(name);
            r._raceName = name;
            r._raceDescription = description;
            r._raceDefaultNames = names;
            r._chatVoiceClips = new[] { Boot.Art<AudioClip>($"voice_{name}_0"), Boot.Art<AudioClip>($"voice_{name}_1") };
            r._racialFreelancerSkills = new[] { skill };
            r._startingWeapons = new[] { weapon, null };
            r._startingChestpieces = new[] { chest, null };
            r._startingLeggings = new[] { legs, null };
            r._startingItems = new[] { item };
            r._headMaterialIndex = 0; r._bodyMaterialIndex = 1; r._armMaterialIndex = 0; r._upperLegMaterialIndex = 2; r._lowerLegMaterialIndex = 3;
            r._skinTextureGroups = new SkinTextureGroup[2];
            r._eyeTextures = new EyeTextureGroup[2];
            r._mouthTextures = new MouthTextureGroup[2];
            // Variant names append the race and the index: for "Imp" at i = 1 the head texture is
            // "head_Imp_1".
            for (int i = 0; i < 2; i++)
            {
                string n = $"{name}_{i}";
                r._skinTextureGroups[i] = new SkinTextureGroup { _headTexture = T($"head_{n}"), _bodyTexture = T($"body_{n}"), _legTexture = T($"leg_{n}"), _earTexture = T($"ear_{n}"), _tailTexture = T($"tail_{n}") };
                r._eyeTextures[i] = new EyeTextureGroup { _center = T($"eyeCenter_{n}"), _up = T($"eyeUp_{n}"), _down = T($"eyeDown_{n}"), _left = T($"eyeLeft_{n}"), _right = T($"eyeRight_{n}"), _hurt = T($"eyeHurt_{n}"), _happy = T($"eyeHappy_{n}"), _pissed = T($"eyePissed_{n}"), _closed = T($"eyeClosed_{n}") };
                r._mouthTextures[i] = new MouthTextureGroup { _closed = T($"mouthClosed_{n}"), _open = T($"mouthOpen_{n}"), _hurt = T($"mouthHurt_{n}"), _happy = T($"mouthHappy_{n}"), _pissed = T($"mouthPissed_{n}") };
            }
            return r;
        }

        /// <summary>
        /// Each race texture is also registered with Resources under "_GRAPHIC/" plus its name,
        /// e.g. "_GRAPHIC/head_Imp_0".
        /// </summary>
        static Texture T(string name)
        {
            var t = Boot.Art<Texture2D>(name);
            Resources.Register($"_GRAPHIC/{name}", t);
            return t;
        }

        /// <summary>
        /// The arrays are assigned by reference, so the GameManager and this Data share the same
        /// Items, Races and Skills arrays.
        /// </summary>
        public void Apply(GameManager gm)
        {
            gm._statLogics = Logics;
            gm._cachedScriptableItems = Items;
            gm._cachedScriptableRaces = Races;
            gm._cachedScriptableSkills = Skills;
        }
    }
}
