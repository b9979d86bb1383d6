// The boot scene's in-game UI (HUD, tab menu and its cells, quick slots, action bar, zone select, tooltips) and network objects.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    public static partial class Boot
    {
        static GameObject BuildInGame(Data d)
        {
            var root = Ui("InGameUI", null, typeof(InGameUI));
            var ui = root.GetComponent<InGameUI>();
            // The four gradients are made by hand because Fill creates only GameObjects,
            // components and the listed asset types, and a TMP_ColorGradient is none of these.
            var gradients = new TMPro.TMP_ColorGradient[4];
            for (int i = 0; i < 4; i++) gradients[i] = ScriptableObject.CreateInstance<TMPro.TMP_ColorGradient>();
            Set(ui, "_zoneTypeGradients", gradients);
            // The condition icon sits under the inactive prefab container rather than under this
            // root, so it is filled on its own.
            var condition = Prefab("ConditionIcon", true, typeof(ConditionListDataEntry));
            FillAll(condition);
            Set(ui, "_conditionIconPrefab", condition);
            // Fill2 fills InGameUI before _escapeMenuElement is read; Fill creates that element
            // because MenuElement counts as a widget, and the three buttons then go under it.
            var escape = Get<MenuElement>(Fill2(ui), "_escapeMenuElement");
            Click(Ui("SettingsButton", escape.transform, typeof(Button)).GetComponent<Button>(), ui.Init_SettingsMenu);
            Click(Ui("ResumeButton", escape.transform, typeof(Button)).GetComponent<Button>(), ui.Close_EscapeMenu);
            Click(Ui("DisconnectButton", escape.transform, typeof(Button)).GetComponent<Button>(), ui.Disonnect_Game);

            // The overlay is a root of its own, so it is filled separately from InGameUI, which
            // Fill2 handled.
            var overlay = Ui("Overlay", null, typeof(ErrorPromptTextManager), typeof(HostConsole), typeof(LoadSceneManager));
            FillAll(overlay);
            return root;
        }

        static T Fill2<T>(T c) where T : Component { Fill(c); return c; }

        static GameObject BuildInGameMenu(Data d)
        {
            // InGameMenu carries no components of its own; every part hangs under it, so the
            // single FillAll at the end reaches them all.
            var root = Ui("InGameMenu", null);
            var tab = Ui("TabMenu", root.transform, typeof(TabMenu)).GetComponent<TabMenu>();
            var item = Ui("ItemCell", tab.transform, typeof(ItemMenuCell)).GetComponent<ItemMenuCell>();
            var stats = Ui("StatsCell", tab.transform, typeof(StatsMenuCell)).GetComponent<StatsMenuCell>();
            var skills = Ui("SkillsCell", tab.transform, typeof(SkillsMenuCell)).GetComponent<SkillsMenuCell>();
            var equip = Ui("EquipCell", tab.transform, typeof(EquipMenuCell)).GetComponent<EquipMenuCell>();
            Set(tab, "_menuCells", new TabMenuCell[] { item, stats, skills, equip });
            item._menuCell_tag = "Inventory"; stats._menuCell_tag = "Stats"; skills._menuCell_tag = "Skills"; equip._menuCell_tag = "Equipment";

            // Inventory cell: item list entries, 24 item slots, tabs, equip slots and the paper doll.
            var itemEntry = Prefab("ItemEntry", true, typeof(ItemListDataEntry));
            FillAll(itemEntry);
            item._listDataObject_prefab = itemEntry;
            equip._listDataObject_prefab = itemEntry;
            var slots = Ui("ItemSlots", item.transform).transform;
            // _slotContainer receives the parent rather than the slots, so the 24 ItemSlotUI
            // children are created here directly.
            for (int i = 0; i < 24; i++) Ui($"ItemSlot_{i}", slots, typeof(ItemSlotUI));
            Set(item, "_slotContainer", slots);
            // These arrays are sized but empty so that the final FillAll builds each slot, e.g.
            // buttons named "inventoryTabButtons_0" to "inventoryTabButtons_2".
            Set(item, "_inventoryTabButtons", new Button[3]);
            Set(item, "_tabButtonHighlights", new GameObject[3]);
            Set(item, "_tabButtonToolTips", new GameObject[3]);
            // Each cell gets its own EquipSlots array, so the two cells do not share slot data.
            Set(item, "_equipSlots", EquipSlots());
            Set(equip, "_equipSlots", EquipSlots());
            Set(equip, "_equipFilterButtons", new Button[8]);
            var doll = Ui("PaperDoll", item.transform).transform;
            Set(item, "_raceModelDisplayContainer", doll);
            var dolls = new PlayerRaceModel[d.Races.Length];
            // Each race's model is copied under the paper doll in d.Races order, so display i
            // belongs to race i.
            for (int i = 0; i < dolls.Length; i++) dolls[i] = Object.Instantiate(d.Races[i]._raceModel, doll).GetComponent<PlayerRaceModel>();
            Set(item, "_playerRaceModelDisplays", dolls);

            // Stats and skills cells: their list entries.
            var attributeEntry = Prefab("AttributeEntry", true, typeof(AttributeListDataEntry), typeof(Animator));
            FillAll(attributeEntry);
            stats._listDataObject_prefab = attributeEntry;
            var skillEntry = Prefab("SkillEntry", true, typeof(SkillListDataEntry));
            FillAll(skillEntry);
            skills._listDataObject_prefab = skillEntry;

            var quick = Ui("QuickItemBar", root.transform, typeof(QuickItemActionBarGUI)).GetComponent<QuickItemActionBarGUI>();
            // Writes into the array that QuickItemActionBarGUI already holds; five slots are set.
            for (int i = 0; i < 5; i++) quick._quickItemSlots[i] = Ui($"QuickSlot_{i}", quick.transform, typeof(QuickItemSlot)).GetComponent<QuickItemSlot>();
            Ui("WeaponQuickSwap", root.transform, typeof(QuickSwapWeaponGUI));

            var zones = Ui("ZoneSelect", root.transform, typeof(ZoneSelectionManager)).GetComponent<ZoneSelectionManager>();
            var zoneEntry = Prefab("ZoneEntry", true, typeof(ZoneSelectionEntry));
            FillAll(zoneEntry);
            Set(zones, "_zoneSelectPrefab", zoneEntry);
            Set(zones, "_contentContainerPrefab", Prefab("ZonePage", true));
            Set(zones, "_filterTabToolTips", new GameObject[5]);

            Ui("TargetInfo", root.transform, typeof(TargetInfoDisplayManager));
            var bar = Ui("ActionBar", root.transform, typeof(ActionBarManager)).GetComponent<ActionBarManager>();
            for (int i = 0; i < 6; i++)
            {
                bar._actionSlotTransforms[i] = Ui($"ActionSlot_{i}", bar.transform).transform;
                Ui("Glow", bar._actionSlotTransforms[i], typeof(CanvasGroup));
            }
            var tips = Ui("ToolTips", root.transform, typeof(ToolTipManager)).GetComponent<ToolTipManager>();
            tips._equipToolTip = Ui("EquipToolTip", tips.transform, typeof(EquipToolTip)).GetComponent<EquipToolTip>();
            // Four Text slots, left null for FillAll to build.
            Set(tips._equipToolTip, "_equipAttributeRequirement", new Text[4]);

            // Filled after all the hand-set fields, so only what is still null gets built; the
            // buttons wired below exist only once this has run.
            FillAll(root);
            Click(Get<Button>(tab, "_button_previousCell"), tab.SelectPreviousCell);
            Click(Get<Button>(tab, "_button_nextCell"), tab.SelectNextCell);
            Click(Get<Button>(stats, "_statsCell_applyAttributePointsButton"), stats.Apply_AttributePoints);
            Click(Get<Button>(skills, "_skillsCell_clearLoadoutButton"), skills.Clear_SkillLoadout);
            var tabs = Get<Button[]>(item, "_inventoryTabButtons");
            // Copying i into t gives each lambda its own index; capturing i itself would make
            // every tab call Init_InventoryTab(3), since the for loop shares one variable.
            for (int i = 0; i < tabs.Length; i++) { int t = i; Click(tabs[t], () => item.Init_InventoryTab(t)); }
            Click(Get<Button>(zones, "_previousPageButton"), () => zones.Change_ZoneSelectionPage(-1));
            Click(Get<Button>(zones, "_nextPageButton"), () => zones.Change_ZoneSelectionPage(1));
            return root;
        }

        static EquipMenuCell_EquipSlot[] EquipSlots()
        {
            // Slot IDs follow this order, Helm at 0 through AltWeapon at 7.
            var tags = new[] { "Helm", "Chest", "Leggings", "Cape", "Ring", "Shield", "Weapon", "AltWeapon" };
            var a = new EquipMenuCell_EquipSlot[tags.Length];
            for (int i = 0; i < a.Length; i++) a[i] = new EquipMenuCell_EquipSlot { _equipSlot_ID = i, _equipSlot_tag = tags[i] };
            return a;
        }

        /// <summary>
        /// The network manager and its two helpers share one GameObject, so the manager's
        /// references come from GetComponent on it.
        /// </summary>
        static void BuildNetwork(Data d)
        {
            var g = Go("NetworkManager", null, typeof(AtlyssNetworkManager), typeof(ProfileDataSender), typeof(MapInstancingManager));
            var net = g.GetComponent<AtlyssNetworkManager>();
            net._mapInstanceManager = g.GetComponent<MapInstancingManager>();
            net._profileDataSender = g.GetComponent<ProfileDataSender>();
            // "Sanctum" and "spawnPoint" match the Recall skill's destination in Data.
            net._mapInstanceManager._startingMapScene = "Sanctum";
            net._mapInstanceManager._startingSpawnTag = "spawnPoint";
            net.playerPrefab = PlayerPrefab(d);
            net._networkObjectLibrary = new NetworkObjectLibrary { _creepObject = CreepPrefab(), _itemObject = ItemObjectPrefab() };

            var pool = Go("PoolManager", null, typeof(PoolManager)).GetComponent<PoolManager>();
            // The pool holds both Flame Bolt outputs, Projectile and Burst, the same objects the
            // skill ranks reference.
            Set(pool, "_poolPrefabs", new[] { d.Projectile, d.Burst });
            Set(pool, "_poolContainer", Go("Pool", pool.transform).transform);
        }
    }
}
