// The map scenes the game loads: the town Sanctum (where a new character arrives) and the field Outer Sanctum.
using Mirror;
using UnityEngine;

namespace Example
{
    public static partial class Boot
    {
        /// <summary>
        /// Spawner hands this object's Creep to every spawner it builds, so it has to be assigned
        /// before either map builder runs.
        /// </summary>
        static Data _data;

        /// <summary>
        /// Each builder is registered under a scene key, and the portals and world portal slots
        /// below name the same keys in _subScene. Renaming a key means renaming those strings too.
        /// The keys differ from the display names passed to Map, such as "Outer Sanctum".
        /// </summary>
        static void RegisterMaps()
        {
            UnityEngine.SceneManagement.SceneManager.RegisterBuilder("Sanctum", BuildSanctum);
            UnityEngine.SceneManagement.SceneManager.RegisterBuilder("OuterSanctum", BuildOuterSanctum);
        }

        /// <summary>
        /// Every map gets the same frame: a root MapInstance holding the name and zone, an
        /// _environment group with a wide ground box, and one tagged spawn point.
        /// </summary>
        static MapInstance Map(string name, ZoneType zone)
        {
            var g = Go("_mapInstance", null, typeof(MapInstance));
            var map = g.GetComponent<MapInstance>();
            map._mapName = name;
            map._zoneType = zone;
            map._environmentGroup = Go("_environment", g.transform);
            var ground = Go("Ground", map._environmentGroup.transform, typeof(BoxCollider), typeof(GroundType));
            ground.layer = LayerMask.NameToLayer("Ground");
            // The 1-unit-thick box is centred at y -0.5, so its top face lies at y 0, and its size
            // of 400 covers x and z from -200 to 200.
            ground.transform.position = new Vector3(0f, -0.5f, 0f);
            ground.GetComponent<BoxCollider>().size = new Vector3(400f, 1f, 400f);
            var spawn = Go("SpawnPoint", g.transform);
            // The tag matches the _spawnPointTag that every portal in these maps asks for. The
            // point sits 2.5 units above the ground top.
            spawn.tag = "spawnPoint";
            spawn.transform.position = new Vector3(0f, 2.5f, 0f);
            return map;
        }

        static T Interactable<T>(string name, Vector3 position, params System.Type[] more) where T : Component
        {
            // NetworkIdentity, the requested component and a BoxCollider come first, then any
            // extra types. Interactable<ItemObject>("Bread", pos) with no extras builds an object
            // with exactly those three.
            var types = new System.Collections.Generic.List<System.Type> { typeof(NetworkIdentity), typeof(T), typeof(BoxCollider) };
            types.AddRange(more);
            var g = Go(name, null, types.ToArray());
            g.layer = LayerMask.NameToLayer("Interactable");
            g.transform.position = position;
            return g.GetComponent<T>();
        }

        // spawns when a player comes within range (byDistance), on its trigger (byTrigger), or else always; count creeps 1-2 s apart.
        static CreepSpawner Spawner(string name, Vector3 position, bool byTrigger, bool byDistance, int count = 1)
        {
            var s = Go(name, null, typeof(NetworkIdentity), typeof(CreepSpawner)).GetComponent<CreepSpawner>();
            s.transform.position = position;
            // The spawner's fields are private, so Set writes them by name. Every value here is
            // the same for each spawner except the three passed in. For the Sanctum distance
            // spawner at (0, 1, 45), the spawn point lies about 45 units away, inside the 60
            // detection radius.
            Set(s, "_creepToSpawn", _data.Creep);
            Set(s, "_spawnRadius", 4f);
            Set(s, "_spawnByTrigger", byTrigger);
            Set(s, "_spawnByDistance", byDistance);
            Set(s, "_creepCount", count);
            Set(s, "_timeBetweenSpawns_floor", 1);
            Set(s, "_timeBetweenSpawns_ceiling", 3);
            Set(s, "_distanceDetectionRadius", 60f);
            return s;
        }

        static void BuildSanctum()
        {
            Map("Sanctum", ZoneType.Safe);

            var world = Interactable<WorldPortal>("WorldPortal", new Vector3(0f, 1f, 10f));
            // The Sanctum slot has an empty _subScene, while the Outer Sanctum slot names the
            // registered key. Both use the spawn tag that Map gives its spawn point.
            world._worldPortalSlots = new[]
            {
                new WorldPortalSlot { _mapCaptionTitle = "Sanctum", _subScene = "", _spawnPointTag = "spawnPoint", _mapZoneType = ZoneType.Safe },
                new WorldPortalSlot { _mapCaptionTitle = "Outer Sanctum", _subScene = "OuterSanctum", _spawnPointTag = "spawnPoint", _mapZoneType = ZoneType.Field },
            };
            var portal = Interactable<Portal>("Portal", new Vector3(10f, 1f, 0f));
            portal._scenePortal = new ScenePortal { _portalCaptionTitle = "To Outer Sanctum", _subScene = "OuterSanctum", _spawnPointTag = "spawnPoint" };

            var water = Go("Water", null, typeof(BoxCollider));
            water.layer = LayerMask.NameToLayer("Water");
            // The trigger box is 10 by 20 by 10 around (-20, 8, 0), so it spans x -25 to -15 and y
            // -2 to 18, reaching below the ground top at y 0.
            water.transform.position = new Vector3(-20f, 8f, 0f);
            var wc = water.GetComponent<BoxCollider>();
            wc.isTrigger = true; wc.size = new Vector3(10f, 20f, 10f);

            var awning = Go("Awning", null, typeof(BoxCollider));
            awning.layer = LayerMask.NameToLayer("Ground");
            awning.transform.position = new Vector3(-10f, 7f, -10f);
            awning.GetComponent<BoxCollider>().size = new Vector3(6f, 1f, 6f);

            var bread = Interactable<ItemObject>("Bread", new Vector3(0f, 0.5f, -6f));
            bread._itemStruct = new ItemStruct { _itemName = "Bread", _quantity = 1, _maxQuantity = 99 };

            Spawner("CreepSpawner", new Vector3(0f, 1f, 45f), false, true);
            var gated = Spawner("GatedCreepSpawner", new Vector3(45f, 1f, 45f), true, false);
            var lever = Interactable<InteractTrigger>("Lever", new Vector3(-10f, 1f, 10f));
            // The gated spawner's flags set it to spawn on its trigger. This listener makes the
            // lever's event call Init_Trigger on it.
            lever._onTriggerEvent.AddListener(gated.Init_Trigger);
            var door = Interactable<InteractTrigger>("RubyDoor", new Vector3(10f, 1f, 10f));
            door._requireDungeonKey = true;
            door._dungeonKeyType = DungeonKey_Type.Ruby;
        }

        static void BuildOuterSanctum()
        {
            var map = Map("Outer Sanctum", ZoneType.Field);
            map.gameObject.AddComponent<NetworkIdentity>();
            var field = map.gameObject.AddComponent<FieldZoneInstance>();
            // The array size and the loop bound are both 2 and must change together. Pass i places
            // its loot at (5 * i, 0.5, -8), so i = 1 puts it at x 5. Each pass pairs a
            // SessionRocks_i object with that loot's NetworkIdentity, which Interactable added.
            field._gameSessionContainers = new GameSessionContainer[2];
            for (int i = 0; i < 2; i++)
            {
                var loot = Interactable<ItemObject>($"SessionLoot_{i}", new Vector3(5f * i, 0.5f, -8f));
                loot._itemStruct = new ItemStruct { _itemName = "Slime Gel", _quantity = 1, _maxQuantity = 99 };
                field._gameSessionContainers[i] = new GameSessionContainer
                {
                    _environmentObjects = new[] { Go($"SessionRocks_{i}", null) },
                    _networkObjects = new[] { loot.GetComponent<NetworkIdentity>() },
                };
            }
            var back = Interactable<Portal>("Portal", new Vector3(10f, 1f, 0f));
            back._scenePortal = new ScenePortal { _portalCaptionTitle = "To Sanctum", _subScene = "Sanctum", _spawnPointTag = "spawnPoint" };
            // Both flags are off, so this spawner takes the case left over by the flags, with
            // three creeps.
            Spawner("CreepSpawner", new Vector3(0f, 1f, 40f), false, false, 3);
        }
    }
}
