// The boot scene's menus as Unity would load them: main menu, settings, profiles, character select and creation.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    public static partial class Boot
    {
        /// <summary>
        /// Builds the boot scene's objects in a fixed order: managers and camera first, then
        /// settings, the two in-game UIs and networking, and last the shared menu object. The order
        /// matters because the menu managers take references to objects built earlier, such as
        /// inGame and inGameMenu.
        /// </summary>
        static void BuildMenus(Data d)
        {
            Go("EventSystem", null, typeof(EventSystem));
            Go("InputControlManager", null, typeof(InputControlManager));
            BuildCamera();

            var gm = Go("GameManager", null, typeof(GameManager)).GetComponent<GameManager>();
            d.Apply(gm);

            var settings = BuildSettings();
            var inGame = BuildInGame(d);
            var inGameMenu = BuildInGameMenu(d);
            BuildNetwork(d);

            // Main menu, character select and character creation share one object.
            var menu = Go("MainMenu", null, typeof(MainMenuManager), typeof(CharacterSelectManager), typeof(CharacterCreationManager));
            var mm = menu.GetComponent<MainMenuManager>();
            var cs = menu.GetComponent<CharacterSelectManager>();
            var cc = menu.GetComponent<CharacterCreationManager>();
            var profiles = Go("ProfileDataManager", null, typeof(ProfileDataManager)).GetComponent<ProfileDataManager>();
            // ProfileDataManager sits on its own object but needs the character select manager
            // from the menu object, so that private field is wired by name.
            Set(profiles, "_charSelectManager", cs);

            var canvas = Ui("MainMenuCanvas", menu.transform);
            Set(mm, "_mainMenuCamera", Go("MainMenuCamera", menu.transform, typeof(Camera)).GetComponent<Camera>());
            var mainParent = Ui("MainMenuParent", canvas.transform);
            Set(mm, "_mainMenuParentObject", mainParent);
            Set(mm, "_mainMenuCanvasObject", Ui("MainMenuButtons", mainParent.transform));
            Set(mm, "_mainMenuSelectionBarObject", Ui("SelectionBar", mainParent.transform));
            mm._inGameUIObject = inGame;
            mm._inGameMenuUIObject = inGameMenu;
            // _characterMenuParentObject is assigned before the next two lines read its transform.
            // Moving it below them would read the transform of an unassigned field.
            mm._characterMenuParentObject = Ui("CharacterMenu", canvas.transform);
            mm._characterSelectUIObject = Ui("CharacterSelect", mm._characterMenuParentObject.transform);
            mm._characterCreationUIObject = Ui("CharacterCreation", mm._characterMenuParentObject.transform);
            Set(cs, "_characterSelectCanvasObject", Ui("CharacterSelectCanvas", mm._characterSelectUIObject.transform));
            Set(cs, "_characterSelectListContent", Ui("CharacterList", mm._characterSelectUIObject.transform).transform);

            // Character display stage: camera rig and one display model per race.
            var rig = Go("CharacterCameraRig", menu.transform).transform;
            var charCam = Go("CharacterCamera", rig, typeof(Camera)).transform;
            Set(cs, "_baseCamTransform", rig);
            cs._mainCamTransform = charCam;
            // The rig is turned 180 degrees about y. The select camera sits at (0, 3.5, -9), while
            // the creation head view uses (0, 4.5, -4), one unit higher and five units closer
            // along z.
            Set(cs, "_defaultCameraRotation", new Vector3(0f, 180f, 0f));
            cs._defaultCameraPosition = new Vector3(0f, 3.5f, -9f);
            Set(cc, "_cameraHeadPosition", new Vector3(0f, 4.5f, -4f));
            var stage = Go("CharacterStage", menu.transform).transform;
            cc._charSelectManager = cs;
            cc._scriptablePlayerRaces = d.Races;
            cc._raceDisplayModels = new PlayerRaceModel[d.Races.Length];
            // One hidden display model per race is instantiated from that race's _raceModel under
            // the stage. Index i in _raceDisplayModels matches index i in _scriptablePlayerRaces,
            // and an empty Races array leaves both empty.
            for (int i = 0; i < d.Races.Length; i++)
            {
                cc._raceDisplayModels[i] = Object.Instantiate(d.Races[i]._raceModel, stage).GetComponent<PlayerRaceModel>();
                cc._raceDisplayModels[i].gameObject.SetActive(false);
            }

            var entry = Prefab("CharacterSelectEntry", true, typeof(CharacterSelectListDataEntry));
            FillAll(entry);
            var ce = entry.GetComponent<CharacterSelectListDataEntry>();
            // The entry's select button calls Select_CharacterData on that same entry. It is bound
            // after FillAll(entry) and before the entry is handed to the select manager as its
            // prefab.
            Click(ce._characterFileSelectButton, ce.Select_CharacterData);
            Set(cs, "_characterSelectPrefab", entry);

            // One empty Image slot per race is set before FillAll(menu) runs over the whole menu
            // object. The slider, input field and button fields read below get no assignment in
            // this method and are read only after that call.
            Set(cc, "_raceIcons", new Image[d.Races.Length]);
            FillAll(menu);

            // Inspector values of the creation sliders and the host window.
            Range(Get<Slider>(cc, "_hueSlider"), 0f, 2f, 1f); Range(Get<Slider>(cc, "_brightnessSlider"), -0.5f, 0.5f, 0f);
            // Colour sliders follow one pattern: hue and saturation take (0, 2, 1), contrast (0.5,
            // 1.5, 1) and brightness (-0.5, 0.5, 0), with the third number in each case the middle
            // of the first two.
            Range(Get<Slider>(cc, "_contrastSlider"), 0.5f, 1.5f, 1f); Range(Get<Slider>(cc, "_saturationSlider"), 0f, 2f, 1f);
            Range(Get<Slider>(cc, "_hairHueSlider"), 0f, 2f, 1f); Range(Get<Slider>(cc, "_hairBrightnessSlider"), -0.5f, 0.5f, 0f);
            Range(Get<Slider>(cc, "_hairContrastSlider"), 0.5f, 1.5f, 1f); Range(Get<Slider>(cc, "_hairSaturationSlider"), 0f, 2f, 1f);
            Range(Get<Slider>(cc, "_miscHueSlider"), 0f, 2f, 1f); Range(Get<Slider>(cc, "_miscBrightnessSlider"), -0.5f, 0.5f, 0f);
            Range(Get<Slider>(cc, "_miscContrastSlider"), 0.5f, 1.5f, 1f); Range(Get<Slider>(cc, "_miscSaturationSlider"), 0f, 2f, 1f);
            // Height, width and head width take 0.9 to 1.1 around 1, and the shape sliders take 0
            // to 100 starting at 0. Bottom width is the only one that reaches below zero, from
            // -50.
            Range(Get<Slider>(cc, "_bodySlider_height"), 0.9f, 1.1f, 1f); Range(Get<Slider>(cc, "_bodySlider_width"), 0.9f, 1.1f, 1f);
            Range(Get<Slider>(cc, "_bodySlider_torsoWidth"), 0f, 100f, 0f); Range(Get<Slider>(cc, "_bodySlider_armWidth"), 0f, 100f, 0f);
            Range(Get<Slider>(cc, "_bodySlider_boobSize"), 0f, 100f, 0f); Range(Get<Slider>(cc, "_bodySlider_bellySize"), 0f, 100f, 0f);
            Range(Get<Slider>(cc, "_bodySlider_bottomWidth"), -50f, 100f, 0f);
            Range(Get<Slider>(cc, "_headSlider_headWidth"), 0.9f, 1.1f, 1f); Range(Get<Slider>(cc, "_headSlider_muzzle"), 0f, 100f, 0f);
            Range(Get<Slider>(cc, "_voicePitchSlider"), 0.8f, 1.2f, 1f);
            Get<InputField>(mm, "_serverNameInput").text = "Atlyss Server";
            Get<InputField>(mm, "_serverPortInput").text = "7777";
            Get<InputField>(mm, "_serverMaxConnectionsInput").text = "8";

            // Buttons as the inspector binds them.
            Click(Get<Button>(cc, "_createCharacterButton"), cc.CreateCharacter);
            Click(Get<Button>(cc, "_statRollButton"), cc.Roll_BaseStats);
            // Set_MenuCondition takes an int, so the enum value is cast and wrapped in a lambda.
            // The same wrapping passes true to the delete prompt below.
            Click(Get<Button>(cs, "_characterCreateButton"), () => mm.Set_MenuCondition((int)MainMenuCondition.CharacterCreation));
            Click(Get<Button>(cs, "_characterDeleteButton"), () => cs.Init_DeleteCharacterPrompt(true));
            // Deleting takes two clicks: the delete button opens the prompt, and this confirm
            // button runs Init_DeleteCharacter.
            Click(Get<Button>(cs, "_characterDeleteConfirmButton"), cs.Init_DeleteCharacter);
            Click(Get<Button>(cs, "_enterGameButton"), cs.Select_CharacterFile);
            Click(Get<Button>(cs, "_returnButton"), mm.Reset_MainMenuConditions);
        }

        /// <summary>
        /// Reads a field by name through Field, so private and inherited fields work. A missing
        /// name throws ArgumentException there, and a value of another type throws
        /// InvalidCastException at the cast. A null value comes back as null.
        /// </summary>
        public static T Get<T>(object target, string field) where T : class => (T)Field(target, field).GetValue(target);

        /// <summary>
        /// The rig keeps its Main Camera child's Camera and Shaker and gets a fresh ShakePreset
        /// instance. The child's WaterCamera gets a new material named Wobble as its Wobble.
        /// </summary>
        static void BuildCamera()
        {
            var rig = Go("CameraFunction", null, typeof(CameraFunction)).GetComponent<CameraFunction>();
            var cam = Go("Main Camera", rig.transform, typeof(Camera), typeof(CameraCollision), typeof(WaterCamera), typeof(Scr_QualityCrush), typeof(MilkShake.Shaker));
            rig._mainCamera = cam.GetComponent<Camera>();
            rig.MyShaker = cam.GetComponent<MilkShake.Shaker>();
            rig.ShakePreset = ScriptableObject.CreateInstance<MilkShake.ShakePreset>();
            cam.GetComponent<WaterCamera>().Wobble = new Material((Shader)null) { name = "Wobble" };
        }

        static SettingsManager BuildSettings()
        {
            // SettingsManager and VisualManager share one object, and FillAll runs on it before
            // any control is read. Each slider and toggle below starts at the value from a fresh
            // SettingsProfile, so the panel opens on that profile's defaults.
            var g = Go("SettingsManager", null, typeof(SettingsManager), typeof(VisualManager));
            var s = g.GetComponent<SettingsManager>();
            FillAll(g);
            var p = new SettingsProfile();
            // Option order sets each choice's index: Off 0, 2x 1, 4x 2 and 8x 3; Bilinear 0 and
            // Point 1.
            Get<Dropdown>(s, "_antiAliasingDropdown").AddOptions(new System.Collections.Generic.List<string> { "Off", "2x", "4x", "8x" });
            Get<Dropdown>(s, "_textureFilterDropdown").AddOptions(new System.Collections.Generic.List<string> { "Bilinear", "Point" });
            Get<Toggle>(s, "_vSyncToggle").isOn = p._isVsync;
            Range(Get<Slider>(s, "_cameraFieldOfViewSlider"), 60f, 110f, p._cameraFieldOfView, true);
            Range(Get<Slider>(s, "_cameraSensitivitySlider"), 1f, 10f, p._cameraSensitivity);
            Range(Get<Slider>(s, "_cameraSmoothingSlider"), 1f, 30f, p._cameraSmoothing);
            Range(Get<Slider>(s, "_cameraHorizPosSlider"), -2f, 2f, p._cameraHoriz);
            Range(Get<Slider>(s, "_cameraVertPosSlider"), -2f, 2f, p._cameraVert);
            Get<Toggle>(s, "_cameraUnderwaterShaderToggle").isOn = p._cameraUnderwaterShaderEnabled;
            Get<Toggle>(s, "_cameraShakeToggle").isOn = p._cameraShakeEnabled;
            Range(Get<Slider>(s, "_masterVolumeSlider"), 0.0001f, 1f, p._masterVolume);
            Range(Get<Slider>(s, "_gameVolumeSlider"), 0.0001f, 1f, p._gameVolume);
            Range(Get<Slider>(s, "_guiVolumeSlider"), 0.0001f, 1f, p._guiVolume);
            Range(Get<Slider>(s, "_ambienceVolumeSlider"), 0.0001f, 1f, p._ambienceVolume);
            Range(Get<Slider>(s, "_musicVolumeSlider"), 0.0001f, 1f, p._musicVolume);
            Range(Get<Slider>(s, "_voiceVolumeSlider"), 0.0001f, 1f, p._voiceVolume);
            Click(Ui("SaveButton", g.transform, typeof(Button)).GetComponent<Button>(), s.Save_SettingsData);
            return s;
        }
    }
}
