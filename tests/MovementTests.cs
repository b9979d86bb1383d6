// The player moves, jumps, dashes, falls, swims, casts a ground shadow and takes hurt in Sanctum, driven with keys.
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MovementTests : GameTest
{
    /// <summary>
    /// Random is seeded before every test, so anything the game draws at creation and entry repeats
    /// from run to run.
    /// </summary>
    public MovementTests() => Random.InitState(7);

    static PlayerMove Move => Player._mainPlayer.GetComponent<PlayerMove>();
    /// <summary>
    /// This is the unsigned shortest angle between the player's yaw and y. Under 1 degree counts as
    /// facing y.
    /// </summary>
    static float Turn(float y) => Mathf.Abs(Mathf.DeltaAngle(Player._mainPlayer.transform.eulerAngles.y, y));
    /// <summary>
    /// The player is placed at height 2, the standing height on the ground. Two frames let the move
    /// settle.
    /// </summary>
    static void Place(float x, float z) => Run($"set Player._mainPlayer.transform.position ({x},2,{z})", "frames 2");

    [Fact]
    public void MovementKeysWalkRelativeToTheCameraAndTurnThePlayer()
    {
        EnterWithoutCreeps();
        // Holding S for 8 frames walks toward -z and faces 180 degrees. It ends between -3.5 and
        // -3.2 on z with the rev-up speed building between 0.1 and 0.2.
        Run("hold S 8");
        Assert.Equal("Moving", Get("PlayerMove._currentMovementAction"));
        Assert.True(Turn(180f) < 1f);
        Assert.InRange(Pos.z, -3.5f, -3.2f);
        Assert.InRange(Move._currentRevUpSpeed, 0.1f, 0.2f);

        // the camera turned to face +x: W walks along +x at _movSpeed plus the rev-up.
        Run("frames 5", "set CameraFunction._RotY 90", "frames 1", "hold W 30");
        Assert.InRange(Pos.x, 12.5f, 12.8f);
        Assert.True(Turn(90f) < 1f);
        // Five frames after the key is released, the movement state is back to Idle.
        Run("frames 5");
        Assert.Equal("Idle", Get("PlayerMove._currentMovementAction"));
    }

    [Fact]
    public void StrafingFacesTheCameraAndLocksOrMenusStopWalking()
    {
        EnterWithoutCreeps();
        // With Ctrl held, D strafes along +x while the player keeps facing the camera's 0 degrees.
        // Plain A then turns the player to 270.
        Run("hold LeftControl+D 20");
        Assert.True(Turn(0f) < 1f);
        Assert.True(Pos.x > 7f);
        Run("hold A 2");
        Assert.True(Turn(270f) < 1f);

        // the lock-direction toggle takes a press while walking, then strafes until pressed again.
        Run("set InputControlManager.isLockDirectionToggled true", "hold A+LeftControl 1", "hold A 10");
        Assert.True(Turn(0f) < 1f);
        Run("hold A+LeftControl 1", "hold A 10");
        Assert.True(Turn(270f) < 1f);

        var combat = Player._mainPlayer.GetComponent<PlayerCombat>();
        // With the weapon unsheathed, plain D strafes and keeps the player facing 0.
        combat._currentSheathCondition = WeaponSheathCondition.Unsheathed;
        Run("hold D 10");
        Assert.True(Turn(0f) < 1f);
        combat._currentSheathCondition = WeaponSheathCondition.Sheathed;

        var start = Pos;
        // Each case must leave the position unchanged after 20 frames of A: an open menu, chat
        // focus, _lockControl, and a one-second soft lock.
        Run("press Tab", "frames 2", "hold A 20", "press Tab", "frames 2");
        Assert.Equal(start, Pos);
        Run("set ChatBehaviour._focusedInChat true", "hold A 20", "set ChatBehaviour._focusedInChat false");
        Assert.Equal(start, Pos);
        Run("set PlayerMove._lockControl true", "hold A 20", "set PlayerMove._lockControl false");
        Assert.Equal(start, Pos);
        Move.Apply_MovementLockCondition(MovementLockType.Soft_lock, 1f);
        Run("hold A 20");
        Assert.Equal(start, Pos);
    }

    [Fact]
    public void JumpKeyJumpsTwiceInTheAirAndLandsIdle()
    {
        EnterWithoutCreeps();
        // Fifteen frames after Space, the player is in the Jumping state and above y 5.
        Run("press Space", "frames 15");
        Assert.Equal("Jumping", Get("PlayerMove._currentMovementAction"));
        float first = Pos.y;
        Assert.True(first > 5f);
        // A second press in the air plays the double jump ring. The following rise is smaller than
        // the first.
        Run("press Space", "frames 1");
        Assert.True(Move.GetComponent<PlayerVisual>()._doubleJumpRingEffect.isPlaying);
        Run("frames 14");
        Assert.InRange(Pos.y - first, 0.1f, 2.5f); // the second jump is weaker
        // After 100 frames the player is back at the standing height of 2 and Idle.
        Run("press Space", "frames 100");
        Assert.Equal(2f, Pos.y, 2);
        Assert.Equal("Idle", Get("PlayerMove._currentMovementAction"));
    }

    [Fact]
    public void HittingACeilingEndsTheRise()
    {
        EnterWithoutCreeps();
        Place(-10f, -10f); // under the awning, its underside at y = 6.5
        float top = 0f;
        Run("press Space");
        // The highest y over 20 frames is tracked. The awning caps it between 3 and 4, well under
        // the open-air peak above 5.
        for (int i = 0; i < 20; i++) { Run("frames 1"); top = Mathf.Max(top, Pos.y); }
        Assert.InRange(top, 3f, 4f);
        Assert.Equal("Idle", Get("PlayerMove._currentMovementAction"));
        Run("frames 30");
        Assert.Equal(2f, Pos.y, 2);
    }

    [Fact]
    public void DashKeyRushesForTheDashTimeThenCoolsDown()
    {
        EnterWithoutCreeps();
        Place(-60f, -60f);
        // Walking first, then Shift with D, starts a dash in the open area.
        Run("hold D 5", "hold D+LeftShift 1");
        Assert.Equal("Dashing", Get("PlayerMove._currentMovementAction"));
        float x = Pos.x;
        Run("hold D 10");
        Assert.InRange(Pos.x - x, 12f, 13f); // three times the walking speed
        // Once the dash time ends, the state returns to Moving while D is held.
        Run("hold D 20");
        Assert.Equal("Moving", Get("PlayerMove._currentMovementAction"));
        // A dash right after the last one is refused. After 40 more frames the next Shift dashes
        // again.
        Run("hold D+LeftShift 1");
        Assert.Equal("Moving", Get("PlayerMove._currentMovementAction")); // cooling down
        Run("frames 40", "hold D+LeftShift 1");
        Assert.Equal("Dashing", Get("PlayerMove._currentMovementAction"));
    }

    [Fact]
    public void DashIsRefusedWhenFatiguedBlockingOrClimbing()
    {
        EnterWithoutCreeps();
        Place(-60f, -60f);
        // With zero stamina, Shift shows "Fatigued" and the player keeps walking.
        Run("set StatusEntity._currentStamina 0", "hold D 3");
        Run("hold D+LeftShift 1");
        Assert.Equal("Fatigued", Get("ErrorPromptTextManager._errorPromptText"));
        Assert.Equal("Moving", Get("PlayerMove._currentMovementAction"));

        // While blocking, Shift is refused without a prompt.
        Run("set StatusEntity._currentStamina 50", "set PlayerCombat._isBlocking true", "hold D 2", "hold D+LeftShift 1");
        Assert.Equal("Moving", Get("PlayerMove._currentMovementAction"));
        // In the Climbing state, Shift neither dashes nor moves the player along x.
        Run("set PlayerCombat._isBlocking false", "set PlayerMove._currentMovementAction Climbing", "hold D 2");
        float x = Pos.x;
        Run("hold D+LeftShift 1");
        Assert.Equal("Climbing", Get("PlayerMove._currentMovementAction"));
        Assert.Equal(x, Pos.x);
    }

    [Fact]
    public void PlayerFallsOffTheEdgeAndIsPutBackAboveTheMap()
    {
        EnterWithoutCreeps();
        Assert.Equal(2f, Pos.y, 2); // standing on the ground's top at y = 0
        // The player is placed near the edge and walks along +x off it, then falls below -10.
        Place(190f, -60f);
        Run("hold D 30", "frames 30");
        Assert.True(Pos.y < -10f);
        float fell = 0f;
        // The loop waits up to 200 frames for the first y above 300. That is the respawn height,
        // between 480 and 500, with x back at 0.
        for (int i = 0; i < 200 && fell == 0f; i++) { Run("frames 1"); if (Pos.y > 300f) fell = Pos.y; }
        Assert.InRange(fell, 480f, 500f);
        Assert.Equal(0f, Pos.x, 2);
        // Six hundred frames later the player has landed at the map origin at standing height.
        Run("frames 600");
        Assert.Equal(new Vector3(0f, 2f, 0f), Pos);
    }

    [Fact]
    public void WalkingIntoWaterSplashesSlowsAndLetsThePlayerSwimUp()
    {
        EnterWithoutCreeps();
        var water = Player._mainPlayer.GetComponentInChildren<PlayerWater>();
        var visual = Player._mainPlayer.GetComponent<PlayerVisual>();
        var audio = Player._mainPlayer.GetComponent<PlayerSound>()._aSrcGeneral;
        // Walking A for 40 frames enters the water. It plays the enter effect and sound, sets the
        // animation speed modifier to -0.55 and drives the rev-up speed negative.
        Run("hold A 40");
        Assert.True(water._isInWater);
        Assert.True(visual._waterEnterEffect.isPlaying);
        Assert.Equal("waterEnter", audio.lastPlayedClip.name);
        Assert.Equal(-0.55f, visual._movementAnimSpeedMod, 3);
        Assert.True(Move._currentRevUpSpeed < 0f);

        // in water the jump count is not capped: presses spaced past the landing buffer lift the player past the two-jump peak.
        Run("frames 30", "press Space", "frames 20", "press Space", "frames 20");
        float y = Pos.y;
        // Two more spaced jumps raise the player more than 3 units above the height after the
        // first two.
        Run("press Space", "frames 20", "press Space", "frames 20");
        Assert.True(Pos.y > y + 3f);

        // Walking back out with D plays the exit effect and sound. It returns the animation speed
        // modifier to 0.
        Run("frames 120", "hold D 60");
        Assert.False(water._isInWater);
        Assert.True(visual._waterExitEffect.isPlaying);
        Assert.Equal("waterExit", audio.lastPlayedClip.name);
        Assert.Equal(0f, visual._movementAnimSpeedMod, 3);
    }

    [Fact]
    public void LoadingIntoWaterThenWalkingOutLeavesTheAnimationSpeed()
    {
        CreateCharacter("Pip");
        // The player is placed in the water at x -20 after 112 frames of loading. Entry finishes
        // inside the water, and walking out must still reset the animation speed.
        Run("call CharacterSelectManager.Select_CharacterFile", "frames 112");
        Place(-20f, 0f);
        Run("frames 120");
        Assert.Equal(GameCondition.In_Game, Player._mainPlayer._currentGameCondition);
        Assert.True(Player._mainPlayer.GetComponentInChildren<PlayerWater>()._isInWater);
        Run("hold D 60");
        Assert.Equal(0f, Player._mainPlayer.GetComponent<PlayerVisual>()._movementAnimSpeedMod, 3);
    }

    [Fact]
    public void GroundShadowSitsOnTheGroundAndHidesInOtherScenes()
    {
        EnterWithoutCreeps();
        var snap = Player._mainPlayer.GetComponentInChildren<GroundSnapPosition>();
        var shadow = snap.transform.Find("Shadow");
        // During a jump the shadow stays on the ground at y 0 with its renderer on.
        Run("press Space", "frames 15");
        Assert.True(Pos.y > 5f);
        Assert.Equal(0f, shadow.position.y, 2);
        Assert.True(shadow.GetComponent<MeshRenderer>().enabled);

        // A copy of the snap object is moved into the boot scene. The copy hides its shadow while
        // the player's original stays active.
        var copy = Object.Instantiate(snap.gameObject);
        SceneManager.MoveGameObjectToScene(copy, SceneManager.GetSceneByName(Example.Boot.BootScene));
        Run("frames 1");
        Assert.False(copy.transform.Find("Shadow").gameObject.activeSelf);
        Assert.True(shadow.gameObject.activeSelf);
    }

    [Fact]
    public void DamageHurtsGivesIFramesFlashesLowHealthAndKills()
    {
        var player = EnterWithoutCreeps();
        var status = player.GetComponent<StatusEntity>();
        var visual = player.GetComponent<PlayerVisual>();
        // The nickname text carries the level in bold yellow markup after the name.
        Assert.Equal("Pip <b><color=yellow>(lv-1)</color></b>", Get("Player._mainPlayer._nicknameText"));

        int health = status._currentHealth;
        // A 30-point hit takes 30 health within one frame. It sets the hurt and i-frame flags,
        // pauses the shader refresh, plays the hurt cloud and sets the Hurt eyes.
        status.TakeDamage(new DamageStruct { _damageValue = 30 });
        Run("frames 1");
        Assert.Equal(health - 30, status._currentHealth);
        Assert.True(player._isHurt);
        Assert.True(player._inIFrame);
        Assert.False(visual._raceModelRenderMod._RefreshShader);
        Assert.True(visual._hurtCloudEffect.isPlaying);
        Assert.Equal("Hurt", Get("PlayerVisual._playerRaceModel._currentEyeCondition"));

        status.TakeDamage(new DamageStruct { _damageValue = 30 }); // ignored in i-frames
        Assert.Equal(health - 30, status._currentHealth);
        // After 30 frames the hurt state ends, but the i-frames last and the shader refresh
        // resumes. Fifteen frames later the i-frames end.
        Run("frames 30");
        Assert.False(player._isHurt);
        Assert.True(player._inIFrame);
        Assert.True(visual._raceModelRenderMod._RefreshShader);
        Run("frames 15");
        Assert.False(player._inIFrame);

        // Damage of current health minus 5 leaves 5 health, which starts the low health flash.
        status.TakeDamage(new DamageStruct { _damageValue = status._currentHealth - 5 });
        Run("frames 2");
        Assert.True(player.IsInvoking("FlashPlayerLowHealth"));
        // The i-frame bypass lets 50 damage land on 5 health, leaving -45. The player dies, the
        // flash stops and animator layer 8 shows PreDeath.
        status.TakeDamage(new DamageStruct { _damageValue = 50, _ignoreIFrames = true });
        Run("frames 2");
        Assert.Equal(PlayerCondition.Dead, player._currentPlayerCondition);
        Assert.False(player.IsInvoking("FlashPlayerLowHealth"));
        Assert.True(visual._visualAnimator.GetCurrentAnimatorStateInfo(8).IsName("PreDeath"));
        status.TakeDamage(new DamageStruct { _damageValue = 10, _ignoreIFrames = true }); // the dead take no more
        // Health stays at -45, which is 5 minus 50, so the last 10-point hit was not applied.
        Assert.Equal(-45, status._currentHealth);
    }
}
