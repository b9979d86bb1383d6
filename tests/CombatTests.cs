// Combat and creeps in the maps: spawners, aggro, creep attacks, damage, creep death and rewards, pooled projectiles.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CombatTests : GameTest
{
    static Player Me => Player._mainPlayer;
    static int Health(Component c) => c.GetComponent<StatusEntity>()._currentHealth;
    static bool Anim(Creep c, int layer, string state) => c._creepObject.GetComponent<Animator>().GetCurrentAnimatorStateInfo(layer).IsName(state);
    /// <summary>
    /// Measures distance on the ground plane only, dropping height. For example, (3, 9, 4) against
    /// (0, 0, 0) gives 5, because the y difference of 9 is ignored.
    /// </summary>
    static float Flat(Vector3 a, Vector3 b) => new Vector2(a.x - b.x, a.z - b.z).magnitude;
    /// <summary>
    /// Looks up an instance field by name on the object's runtime type, whether public or not, so
    /// tests can read and set private state. A misspelled name returns null, so Field or GetValue
    /// then fails with a NullReferenceException.
    /// </summary>
    static FieldInfo F(object o, string name) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
    static void Field(object o, string name, object value) => F(o, name).SetValue(o, value);
    /// <summary>
    /// Matches the GameObject name exactly. First throws if no spawner has that name, so a renamed
    /// spawner fails the test here rather than later.
    /// </summary>
    static CreepSpawner Spawner(string name) => Object.FindObjectsOfType<CreepSpawner>().First(s => s.name == name);
    /// <summary>
    /// Returns the spawner's own list object, not a snapshot, so later reads of the same reference
    /// reflect spawns and removals as they happen.
    /// </summary>
    static List<Creep> Spawned(CreepSpawner s) => (List<Creep>)F(s, "_spawnedCreeps").GetValue(s);
    /// <summary>
    /// Checks the condition before each frame, so it runs zero frames if the condition already
    /// holds. It gives up silently after max frames, and the assertion that follows catches a
    /// condition that never came.
    /// </summary>
    static void Until(System.Func<bool> done, int max) { for (int i = 0; i < max && !done(); i++) Run("frames 1"); }

    // Places the player and the first creep (kept from wandering) on the ground, turned to the given headings.
    static Creep Stage(float px, float pz, float pyaw, float cx, float cz, float cyaw)
    {
        // With only a y rotation, yaw 0 faces +z and yaw 180 faces -z, so a creep at a larger z
        // with yaw 180 looks straight at the player.
        Me.transform.SetPositionAndRotation(new Vector3(px, 2f, pz), Quaternion.Euler(0f, pyaw, 0f));
        var c = Find<Creep>();
        // Without this, the creep could walk off between frames and the staged distances and
        // headings would no longer hold.
        c._suppressWandererBehavior = true;
        c.transform.SetPositionAndRotation(new Vector3(cx, 1.5f, cz), Quaternion.Euler(0f, cyaw, 0f));
        return c;
    }

    // The creep 14 ahead of the player, facing away, in a bolt's line.
    static Creep InLine() => Stage(20f, 10f, 0f, 20f, 24f, 0f);

    // Enters with a fixed seed and exp (100: level 2, a skill point), ranking Flame Bolt up `ranks` times.
    static void Enter(int exp = 0, int ranks = 0)
    {
        // Seeding UnityEngine.Random makes spawn positions, drops and rolls repeat from run to
        // run, which the exact counts and ranges below depend on.
        Random.InitState(5);
        EnterGameAlone();
        if (exp > 0) Run($"call PlayerStats.Server_AddExperience {exp}", "frames 2");
        for (int i = 0; i < ranks; i++) Run("call SkillListDataEntry[1].Init_UpgradeSkillRank", "frames 2");
    }

    [Fact]
    public void SpawnersSpawnOnRangeOrLeverAndRemoveTheirCreeps()
    {
        Enter();
        var near = Spawner("CreepSpawner");
        // Assert.Single fails unless the near spawner holds exactly one creep at entry, and it
        // returns that creep for the later checks.
        var creep = Assert.Single(Spawned(near));
        // Compares name, base name, level 2, attack 6, health 40, condition and scene in one
        // tuple, so any single mismatch shows the whole set.
        Assert.Equal(("Slime", "Slime", 2, 6, 40, CreepCondition.Active, "Sanctum"),
            (creep._creepDisplayName, creep._creepBaseName, creep._creepLevel, creep._statStruct._attack, Health(creep), creep._currentCreepCondition, creep.gameObject.scene.name));
        // A non-zero netId shows the creep was spawned on the network, not just instantiated
        // locally.
        Assert.True(creep.netId > 0);
        // The third argument is decimal precision: the height must round to 1.5 at one decimal
        // place.
        Assert.Equal(1.5f, creep.transform.position.y, 1);

        var gated = Spawner("GatedCreepSpawner");
        Assert.Empty(Spawned(gated));
        // Moves the player onto the gated spawner's lever, waits for the move to settle, then
        // presses the interact key.
        Run("set Player._mainPlayer.transform.position (-10,2,8.5)", "frames 5", "press E", "frames 2");
        var second = Assert.Single(Spawned(gated));
        // The gated creep appears within 4 units of its spawner, measured flat.
        Assert.True(Flat(second.transform.position, gated.transform.position) <= 4f);
        Assert.True(second.transform.position.y > 3f); // dropped from above the ground
        Run("frames 60");
        Assert.Equal(1.5f, second.transform.position.y, 1);

        // Checking after 140 frames and again after 150 shows removal is delayed, and that the
        // delay falls between those two frame counts.
        gated.Clear_DisableSpawner();
        Run("frames 140");
        // This uses Unity's object truth test: a destroyed creep converts to false even though the
        // C# reference still exists.
        Assert.True(second);
        Run("frames 10");
        Assert.True(!second && Spawned(gated).Count == 0);

        // a spawn-by-distance spawner removes its creeps when no player is in range.
        Run("set Player._mainPlayer.transform.position (0,2,-150)", "frames 2");
        // The creep reference turning false and the list emptying together show the spawner
        // destroyed its creep and dropped it from its own list.
        Assert.True(!creep && Spawned(near).Count == 0);
    }

    [Fact]
    public void DeadCreepsRespawnAfterTheirTimeAndAFieldSpawnerSpawnsAllItsCreeps()
    {
        Enter();
        var creep = Find<Creep>();
        // 100 damage against 40 health kills the creep, and its visible object is hidden at once.
        creep.GetComponent<StatusEntity>().TakeDamage(new DamageStruct { _damageValue = 100 });
        Assert.False(creep._creepObject.activeSelf);
        // Still dead at 470 frames and active again by 485, with full health of 40, so the respawn
        // time lies between those frame counts.
        Run("frames 470");
        Assert.Equal(CreepCondition.Dead, creep._currentCreepCondition);
        Run("frames 15");
        Assert.Equal((CreepCondition.Active, 40, true), (creep._currentCreepCondition, Health(creep), creep._creepObject.activeSelf));

        // Outer Sanctum's spawner spawns its three creeps one after another, player near or not.
        Run("set Player._mainPlayer.transform.position (10,2,-1.5)", "frames 5", "press E", "frames 2");
        var field = Spawner("CreepSpawner");
        // With the player far off, 150 frames yields one or two creeps, and 400 more yields three.
        // This shows spawns are spaced in time and need no player nearby.
        Run("set Player._mainPlayer.transform.position (0,2,-190)", "frames 150");
        Assert.InRange(Spawned(field).Count, 1, 2);
        Run("frames 400");
        Assert.Equal(3, Spawned(field).Count);
        Assert.All(Spawned(field), c => Assert.Equal("OuterSanctum", c.gameObject.scene.name));
    }

    [Fact]
    public void ACreepThatSeesThePlayerAggroesAndChasesThem()
    {
        Enter();
        // The creep stands 12 units ahead and faces the player, putting the player in its sight.
        var creep = Stage(20f, 20f, 0f, 20f, 32f, 180f);
        // The aggro target is a Unity object, so the lambda's truth test turns true once it is
        // assigned.
        Until(() => creep._aggroedNetObj, 90);
        Assert.Equal(Me.netIdentity, creep._aggroedNetObj);
        Assert.True(creep._aggroIconAnim.GetCurrentAnimatorStateInfo(0).IsName("Aggro"));
        Run("frames 60");
        Assert.Equal(Me.transform, creep._pathFindCtrl._target);
        // Starting at z 32, the creep has closed in towards the player at z 20 by more than 6
        // units.
        Assert.True(creep.transform.position.z < 26f);
    }

    [Fact]
    public void FarFromItsSpawnerACreepDeAggroesWhereItCanAndHighLevelsOnlyDrawAwareness()
    {
        Enter();
        var creep = Stage(20f, 20f, 0f, 20f, 32f, 180f);
        Until(() => creep._aggroedNetObj, 90);
        // Teleporting far from the spawner puts the creep well outside its wandering radius.
        creep.transform.position = new Vector3(-190f, 1.5f, -190f);
        Run("frames 2");
        Assert.True(creep._isDeAggroed && creep._aggroedNetObj == null);
        // Once de-aggroed, pathfinding switches from the player to the spawner, sending the creep
        // home.
        Assert.Equal(creep._parentCreepSpawner.transform, creep._pathFindCtrl._target);
        Run("frames 400");
        Assert.False(creep._isDeAggroed); // back within its wandering radius
        Assert.True(Flat(creep.transform.position, creep._parentCreepSpawner.transform.position) < 46f);

        // Clearing this flag on the creep's script data makes the same teleport keep its aggro,
        // shown by the assertions below.
        creep._scriptCreep._canDeAggro = false;
        Stage(20f, 20f, 0f, 20f, 32f, 180f);
        Until(() => creep._aggroedNetObj, 90);
        creep.transform.position = new Vector3(-190f, 1.5f, -190f);
        Run("frames 2");
        Assert.True(!creep._isDeAggroed && creep._aggroedNetObj == Me.netIdentity);

        // five levels above the creep: its sight ignores the player, its awareness still turns it towards them.
        creep.Network_aggroedNetObj = null;
        Me.GetComponent<PlayerStats>()._currentLevel = 7;
        // The creep faces away (+z). A forward z below -0.9 afterwards means it turned to within
        // about 25 degrees of facing -z, towards the player.
        Stage(20f, 20f, 0f, 20f, 32f, 0f);
        Run("frames 240");
        Assert.Null(creep._aggroedNetObj);
        Assert.True(creep._aggroIconAnim.GetCurrentAnimatorStateInfo(0).IsName("Awareness"));
        Assert.True(creep.transform.forward.z < -0.9f);
    }

    [Fact]
    public void ACombatCreepNextToItsTargetSwingsAndItsAttackHurtsThePlayer()
    {
        Enter();
        // Four units apart and facing each other puts the creep close enough to stop and swing
        // without chasing.
        var creep = Stage(20f, 20f, 0f, 20f, 24f, 180f);
        int health = Health(Me), defense = Me.GetComponent<PlayerStats>()._statStruct._defense;
        Until(() => creep._aggroedNetObj, 90);
        Run("frames 150");
        Assert.True(creep._pathFindCtrl._isStoppedAndNearTarget);
        Assert.Equal(health, Health(Me)); // its first swing waits for the attack rate
        Until(() => Health(Me) < health, 60);
        Assert.Contains(new[] { "Attack01", "Attack02", "Attack03" }, s => Anim(creep, 1, s));
        // The creep's attack of 6 gives 36 = 6 × 6, divided by 6 plus the player's defense with
        // integer division. For example, defense 3 gives 36 / 9 = 4, so the loss must be between 5
        // and 9.
        Assert.InRange(health - Health(Me), 36 / (6 + defense) + 1, 36 / (6 + defense) + 5);
        Assert.True(Me._inIFrame && Me.GetComponent<PlayerMove>()._currentMovementAction == MovementAction.Jumping); // hurt, knocked up
        Run("frames 25");
        // Twenty-five frames after the hit, the creep's attack collider is flagged off, so one
        // swing does not keep hurting.
        Assert.True(creep._creepObject.GetComponentInChildren<DamageCollider>()._disableCollider);

        // in order, two swings at most: Attack01, Attack02, then Attack01 again.
        var combat = creep._creepObject.GetComponent<CombatCreep>();
        // Reflection sets private tuning fields: a fixed swing order, at most two swings, and an
        // attack rate of 0.5. This makes the sequence checkable within 300 frames.
        Field(combat, "_randomizeSwingState", false); Field(combat, "_maxAttackSwings", 2); Field(combat, "_attackRate", 0.5f);
        var seen = new HashSet<string>();
        // Polls layer 1 every frame and records each attack state seen. The set keeps each name
        // once, however long the state lasts.
        for (int i = 0; i < 300; i++) { Run("frames 1"); foreach (var s in new[] { "Attack01", "Attack02", "Attack03", "Attack04" }) if (Anim(creep, 1, s)) seen.Add(s); }
        // Sorting makes the check independent of the order the states were seen in. Attack03 or
        // Attack04 appearing would fail it.
        Assert.Equal(new[] { "Attack01", "Attack02" }, seen.OrderBy(s => s));
    }

    [Fact]
    public void TheAttackKeyDrawsThenSwingsTheWeaponWhoseHitsKillTheCreepAndItSoundsEachMoment()
    {
        Enter();
        // The creep stands 3 ahead facing away, so it cannot aggro on the player before the first
        // swing lands.
        var creep = Stage(20f, 20f, 0f, 20f, 23f, 0f);
        var stats = Me.GetComponent<PlayerStats>();
        // With no critical hits, the damage is always the base hit plus the weapon's range, so the
        // bounds below are exact.
        stats._statStruct._criticalRate = 0f;
        // Integer form of attack squared over attack plus 2. For example, attack 4 gives 16 / 6 =
        // 2, and the creep then loses between 2 plus range.x and 2 plus range.y.
        int hit = stats._statStruct._attack * stats._statStruct._attack / (stats._statStruct._attack + 2);
        var range = Me.GetComponent<PlayerCombat>()._equippedWeapon._damageRange;
        var sfx = creep._scriptCreep._generalCreepAudio;
        System.Func<AudioClip> heard = () => creep._creepDynamicASrc.lastPlayedClip;
        // The first press only draws the weapon, and the creep's health of 40 stays untouched.
        Run("press Mouse0", "frames 5");
        Assert.Equal(("Unsheathed", 40), (Get("PlayerCombat._currentSheathCondition"), Health(creep))); // drawn, not swung
        Run("press Mouse0", "frames 3");
        Assert.Equal(PlayerAction.Attacking, Me._currentPlayerAction);
        Assert.True(Me.GetComponent<PlayerVisual>()._visualAnimator.GetCurrentAnimatorStateInfo(3).IsName("Attack"));
        Assert.InRange(40 - Health(creep), hit + (int)range.x, hit + (int)range.y);
        Assert.Equal(sfx._aggroSfx, heard()); // hurt, then aggroed on its attacker
        Run("frames 30");
        Assert.Equal(PlayerAction.Idle, Me._currentPlayerAction);
        // Once the swing is over, the weapon's damage collider is disabled, so standing next to
        // the creep deals no further damage.
        Assert.False(Me.GetComponentInChildren<DamageCollider>().GetComponent<Collider>().enabled);

        Run("press Mouse0", "frames 3");
        // The creep is already aggroed, so a second hit plays the pain clip rather than the aggro
        // clip.
        Assert.Equal(sfx._painSfx, heard());
        while (Health(creep) > 0) Run("frames 30", "press Mouse0", "frames 3");
        // Experience rises from 0 to 60 with this kill, showing the creep's reward goes to the
        // player who hit it.
        Assert.Equal((CreepCondition.Dead, 60), (creep._currentCreepCondition, stats._currentExp));
        Assert.Equal(sfx._deathSfx, heard());
        // The dropped item is tagged with the killer's identity.
        Assert.Contains(Object.FindObjectsOfType<ItemObject>(), o => o._itemStruct._itemName == "Slime Gel" && o._taggedID == Me.netIdentity);
    }

    [Fact]
    public void AFlameBoltHitDamagesTheCreepByMagicAttackAndKnocksItBack()
    {
        // 100 experience reaches level 2 with a skill point, which the one rank of Flame Bolt then
        // uses.
        Enter(100, 1);
        var creep = InLine();
        int magic = Me.GetComponent<PlayerStats>()._statStruct._magicAttack, mine = Health(Me);
        Run("press Alpha1", "frames 40");
        // The int cast truncates. For example, magic 5 gives 10 × 5 × 0.132 = 6.6, which becomes
        // 6, leaving 34 health.
        Assert.Equal(40 - (int)(10 * magic * 0.132f), Health(creep));
        Assert.Equal(mine, Health(Me)); // no PvP: the bolt starting in its caster spares them
        // Layer 2 carries the hurt state. The creep is pushed along +z, away from the player
        // behind it.
        Assert.True(Anim(creep, 2, "Hurt") && creep._creepRB.velocity.z > 15f); // knocked back
        Assert.True(creep._playerTagged == Me && creep._aggroedNetObj == Me.netIdentity);
    }

    [Fact]
    public void DamageIsFilteredAsTheRulesSayAndPureOrPersistentDamageAppliesAsSet()
    {
        Enter(100, 1);
        // a de-aggroed creep (beyond its wandering radius, held) evades everything; a spawning one is not hit.
        var creep = Stage(-40f, 30f, 270f, -54f, 30f, 0f);
        creep._isDeAggroed = true;
        // Stops pathfinding so the de-aggroed creep stays where it was placed instead of walking
        // home during the bolt's flight.
        creep._pathFindCtrl.Disable_Pathfinding(2f);
        Run("press Alpha1", "frames 40");
        Assert.Equal(40, Health(creep));
        creep._isDeAggroed = false;
        // The network setter marks the creep as spawning; the first 150 frames below pass before
        // the bolt is cast.
        creep.Network_currentCreepCondition = CreepCondition.Spawning;
        InLine();
        Run("frames 150", "press Alpha1", "frames 40");
        Assert.Equal(40, Health(creep));

        // pure damage is dealt as given (once every bolt is back in the pool)
        Run("frames 250");
        // Passing true includes inactive children, so every pooled collider, not only active
        // bolts, is switched to pure damage of 7.
        foreach (var bolt in PoolManager._current.GetComponentsInChildren<DamageCollider>(true)) { Field(bolt, "_isPureDamage", true); Field(bolt, "_damage", 7); }
        creep.Network_currentCreepCondition = CreepCondition.Active;
        InLine();
        Run("press Alpha1", "frames 40");
        // 40 - 7 = 33: pure damage ignores the usual attack and defense formula.
        Assert.Equal(33, Health(creep));
        creep.Network_currentCreepCondition = CreepCondition.Spawning;

        // a spawning creep's swing hurts no one, and a creep's swing never hurts another creep or a spawning player.
        var attack = creep._creepObject.GetComponentInChildren<DamageCollider>();
        int health = Health(Me);
        Stage(20f, 20f, 0f, 20f, 22.5f, 180f);
        // Forces the swing animation directly instead of waiting for the creep to choose an
        // attack.
        creep.Server_CrossFadeAnim("Attack01", 0.1f, 1);
        Run("frames 2");
        Assert.Equal(health, Health(Me));
        creep.Network_currentCreepCondition = CreepCondition.Active;
        // Triggers the gated spawner from code. The 60 frames let its creep fall and land before
        // it is placed as a victim.
        Spawner("GatedCreepSpawner").Init_Trigger();
        Run("frames 60");
        var victim = Spawned(Spawner("GatedCreepSpawner"))[0];
        // Places the second creep 2.5 units in front of the attacker, inside its swing.
        victim.transform.position = creep.transform.position + creep.transform.forward * 2.5f;
        creep.Server_CrossFadeAnim("Attack02", 0.1f, 1);
        Run("frames 2");
        Assert.Equal(40, Health(victim));
        Me.Network_currentPlayerCondition = PlayerCondition.Spawning;
        Stage(20f, 20f, 0f, 20f, 22.5f, 180f);
        health = Health(Me);
        Run("frames 60");
        creep.Server_CrossFadeAnim("Attack01", 0.1f, 1);
        Run("frames 2");
        Assert.Equal(health, Health(Me));
        Me.Network_currentPlayerCondition = PlayerCondition.Active;

        // a persistent collider hits again once its interval has passed.
        Stage(20f, 20f, 0f, 20f, 22.5f, 180f);
        Run("frames 30");
        // A persistent collider that ignores invulnerability frames, with the attack collider time
        // raised to 5, keeps the swing's collider live long enough to hit twice.
        Field(attack, "_isPersistantDamage", true); Field(attack, "_ignoreIFrames", true); Field(creep, "_attackColliderTime", 5f);
        health = Health(Me);
        creep.Server_CrossFadeAnim("Attack01", 0.1f, 1);
        Run("frames 3");
        int once = Health(Me);
        Run("frames 30");
        // The first hit lands within 3 frames, but 30 frames later health is unchanged, so the
        // repeat interval has not passed yet.
        Assert.True(once < health && Health(Me) == once);
        Run("frames 15");
        // Health drops again 15 frames later, which puts the interval between 30 and 45 frames
        // after the first hit.
        Assert.True(Health(Me) < once);

        // a collider stopped by its hit limit hits again once re-enabled.
        var trap = new GameObject("Trap", typeof(SphereCollider), typeof(DamageCollider));
        trap.GetComponent<SphereCollider>().isTrigger = true;
        var dc = trap.GetComponent<DamageCollider>();
        dc._hitsToDisable = 1; Field(dc, "_isPureDamage", true); Field(dc, "_damage", 3);
        // Moved into the creep's scene and onto the creep, so it overlaps the creep as soon as it
        // is active.
        UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(trap, creep.gameObject.scene);
        trap.transform.position = creep.transform.position;
        health = Health(creep);
        Run("frames 3");
        int hit = health - Health(creep);
        trap.SetActive(false);
        Run("frames 1");
        trap.SetActive(true);
        Run("frames 3");
        // Toggling the object off and on resets the hit limit, so the creep takes the same damage
        // twice. For example, 3 per touch gives 6 in total.
        Assert.True(hit > 0 && Health(creep) == health - 2 * hit);

        // a bolt's particles break a breakable.
        var crate = new GameObject("Crate", typeof(BreakableObject));
        // SendMessage calls OnParticleCollision on the bolt's collider components as a particle
        // hit would, passing the crate as the object struck.
        PoolManager._current.RequestObject("FlameBoltProjectile", 0f).GetComponentInChildren<DamageCollider>().gameObject.SendMessage("OnParticleCollision", crate);
        Assert.False(crate.activeSelf);
    }

    [Fact]
    public void AKilledCreepRewardsItsTaggerWithExpCurrencyAndItemsAndLevelsThemUp()
    {
        Enter(100, 1);
        var stats = Me.GetComponent<PlayerStats>();
        int skill = stats._currentSkillPoints, attribute = stats._currentAttributePoints;
        var creep = InLine();
        // Five health makes one bolt fatal.
        creep.GetComponent<StatusEntity>()._currentHealth = 5;
        creep._statStruct._experience = 250;
        Run("press Alpha1", "frames 40");
        Assert.Equal(CreepCondition.Dead, creep._currentCreepCondition);
        Assert.Equal((3, 50, skill + 1), (stats._currentLevel, stats._currentExp, stats._currentSkillPoints)); // 200 of the 250 exp to level 3
        Assert.True(stats._currentAttributePoints > attribute);
        // Ordering by currency amount puts the item drop, with the smaller amount, first and the
        // currency drop second.
        var drops = Object.FindObjectsOfType<ItemObject>().Where(i => i._taggedID == Me.netIdentity).OrderBy(d => d._currencyDropAmount).ToList();
        Assert.Equal(2, drops.Count);
        Assert.Equal("Slime Gel", drops[0]._itemStruct._itemName);
        Assert.InRange(drops[1]._currencyDropAmount, 5, 11); // around the median of 8
        // Both drops appear within 1 unit of the corpse, measured flat.
        Assert.All(drops, d => Assert.True(Flat(d.transform.position, creep.transform.position) < 1f));
    }

    [Fact]
    public void PooledProjectilesFlyFallStopSpawnTheirChildAndReturnToThePool()
    {
        Enter(300, 2);
        // A spot away from the creeps, so the projectiles meet only the ground.
        Me.transform.SetPositionAndRotation(new Vector3(-60f, 2f, -60f), Quaternion.identity);
        Run("frames 2", "press Alpha1", "frames 30");
        var burst = Find<ProjectileObject>();
        Assert.Equal("FlameBurstProjectile", burst.name);
        Run("frames 10");
        // The burst climbs above 3 units shortly after firing.
        Assert.True(burst.transform.position.y > 3f); // lobbed upwards
        Assert.Single(Object.FindObjectsOfType<ProjectileObject>()); // the child waits for its delay
        Run("frames 12");
        // Single throws unless exactly one projectile other than the burst exists.
        var child = Object.FindObjectsOfType<ProjectileObject>().Single(p => p != burst);
        // The child starts in the same scene as the burst but is already further along z, ahead of
        // it.
        Assert.True(child.gameObject.scene == burst.gameObject.scene && child.transform.position.z > burst.transform.position.z); // straight, faster
        var stop = burst.transform.Find("StopEffect").GetComponent<ParticleSystem>();
        Assert.False(stop.isPlaying);
        Run("frames 30");
        // The private stopped flag, read through reflection, and the stop effect playing together
        // show the burst has landed.
        Assert.True((bool)F(burst, "_isStopped").GetValue(burst) && stop.isPlaying); // came down on the ground
        Assert.InRange(burst.transform.position.y, 0f, 1.6f);
        Run("frames 215");
        Assert.True(!burst.gameObject.activeSelf && child.gameObject.activeSelf);
        // A returned projectile is deactivated and reparented under the pool's first child.
        Assert.Equal(PoolManager._current.transform.GetChild(0), burst.transform.parent);
        Run("frames 300");
        Assert.False(child.gameObject.activeSelf); // its lifetime, then its return time
        Me.transform.position = new Vector3(-60f, 2f, -60f);
        Run("frames 60", "press Alpha1", "frames 32");
        // Firing again after the child's return yields the very same burst instance.
        Assert.Same(burst, Find<ProjectileObject>()); // taken from the pool again

        // an object returned before its return time and taken again is not returned by the old timer.
        var bolt = PoolManager._current.RequestObject("FlameBoltProjectile", 1f);
        PoolManager._current.Init_ReturnObjectToContainer(bolt);
        // Requesting again right after an early return hands back the same object.
        Assert.Same(bolt, PoolManager._current.RequestObject("FlameBoltProjectile", 0f));
        Run("frames 90");
        // Ninety frames later the object is still active, so the timer from the first request did
        // not return it.
        Assert.True(bolt.activeSelf);
    }

    [Fact]
    public void ABoltThatHitsBeforeItsMovementDelayStaysStopped()
    {
        Enter(100, 1);
        // The pool's first prefab gets a movement delay of 0.5. The test relies on the bolt fired
        // next carrying it.
        var prefab = ((GameObject[])F(PoolManager._current, "_poolPrefabs").GetValue(PoolManager._current))[0];
        Field(prefab.GetComponent<ProjectileObject>(), "_timeBeforeMovement", 0.5f);
        // The creep stands only 2 ahead, so the bolt touches it while still waiting to move.
        var creep = Stage(20f, 20f, 0f, 20f, 22f, 0f);
        Run("press Alpha1", "frames 40");
        var bolt = Find<ProjectileObject>();
        Assert.True(Health(creep) < 40 && (bool)F(bolt, "_isStopped").GetValue(bolt));
        Run("frames 40");
        // Forty frames later the bolt is still within 1 unit of the player, so it never flew after
        // hitting.
        Assert.True(Flat(bolt.transform.position, Me.transform.position) < 1f);
    }
}
