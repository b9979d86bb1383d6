// The network prefabs as Unity would hold them: the player, a creep and its model, a dropped item and a projectile.
using Mirror;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Boot
    {
        /// <summary>
        /// Fx and Audio each add a named child holding one ParticleSystem or AudioSource and return
        /// that component. The prefabs below use them for every effect and sound slot.
        /// </summary>
        static ParticleSystem Fx(string name, Transform parent) => Go(name, parent, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        static AudioSource Audio(string name, Transform parent) => Go(name, parent, typeof(AudioSource)).GetComponent<AudioSource>();

        static GameObject PlayerPrefab(Data d)
        {
            // One root carries the NetworkIdentity and every player component, and the children
            // built below are wired into their fields. The method reads d.Skills[2], so the data
            // needs at least three skills or that index fails.
            var g = Prefab("_player", false, typeof(NetworkIdentity), typeof(Player), typeof(CharacterController), typeof(PlayerMove), typeof(PlayerVisual),
                typeof(PlayerStats), typeof(PlayerCombat), typeof(StatusEntity), typeof(PlayerInventory), typeof(PlayerEquipment), typeof(PlayerCasting),
                typeof(PlayerInteract), typeof(PlayerTargeting), typeof(PlayerClimbing), typeof(PlayerGroundConstraint), typeof(PlayerDungeoneering),
                typeof(ChatBehaviour), typeof(PlayerSound));
            var t = g.transform;
            // CreepPrefab's line-of-sight mask includes PlayerObject, so a change of this layer
            // has to be matched there.
            g.layer = LayerMask.NameToLayer("PlayerObject");
            var cc = g.GetComponent<CharacterController>();
            // A 4-tall capsule centred at the origin spans local y -2 to 2. The ModelRotator below
            // sits at y -2, which puts the model's origin at the capsule's bottom.
            cc.height = 4f; cc.radius = 0.8f; cc.center = Vector3.zero;
            Set(g.GetComponent<PlayerMove>(), "_playerController", cc);
            Set(g.GetComponent<PlayerMove>(), "_baseGravityMultiplier", 2.5f);
            Set(g.GetComponent<PlayerMove>(), "dashSpeed", 3f);

            var tag = Ui("NameTag", t);
            Set(g.GetComponent<Player>(), "_nicknameText", Ui("Nickname", tag.transform, typeof(Text)).GetComponent<Text>());
            Set(g.GetComponent<Player>(), "_NonLocalPlayerDisableObjects", new[] { Go("LocalOnly", t) });

            var v = g.GetComponent<PlayerVisual>();
            var rotator = Go("ModelRotator", t, typeof(RotateObject));
            rotator.transform.localPosition = new Vector3(0f, -2f, 0f);
            v._raceModelRotater = rotator.GetComponent<RotateObject>();
            Set(v, "_raceModelContainer", Go("ModelContainer", rotator.transform).transform);
            Set(v, "_teleportEffect", Fx("TeleportEffect", t));
            v._doubleJumpRingEffect = Fx("DoubleJumpRing", t); v._blockShatterEffect = Fx("BlockShatter", t); v._dashEffect = Fx("DashEffect", t);
            v._levelupEffect = Fx("LevelUpEffect", t); v._hurtCloudEffect = Fx("HurtCloud", t); v._knockbackCloudEffect = Fx("KnockbackCloud", t);
            v._waterEnterEffect = Fx("WaterEnter", t); v._waterExitEffect = Fx("WaterExit", t);
            v._waterRippleEffect = Fx("WaterRipple", t); v._waterRippleEffectFoot = Fx("WaterRippleFoot", t);
            v._footStepEffects = new[] { Fx("FootStep_L", t), Fx("FootStep_R", t) };
            v._blockOrbEffect = Go("BlockOrb", t, typeof(LerpScale)).GetComponent<LerpScale>();

            var cast = Go("CastEffect", t, typeof(PlayerCastEffect));
            var fx = cast.GetComponent<PlayerCastEffect>();
            // The ground glyph object gets a Light and a RotateObject, and the field keeps its
            // Light.
            Set(fx, "_groundGlyphObject", Go("GroundGlyph", cast.transform, typeof(Light), typeof(RotateObject)).GetComponent<Light>());
            Set(fx, "_interruptCastEffect", Fx("InterruptEffect", cast.transform));
            Set(fx, "_chargeAsrc", Audio("ChargeAudio", cast.transform));
            Set(fx, "_castAsrc", Audio("CastAudio", cast.transform));
            Set(fx, "_castInterruptAsrc", Audio("InterruptAudio", cast.transform));
            var casting = g.GetComponent<PlayerCasting>();
            // The cast effect lives on its own child, and PlayerCasting reaches it through this
            // field.
            casting._playerCastEffect = fx;
            casting._recallSkill = d.Skills[2];

            var interact = g.GetComponent<PlayerInteract>();
            Set(interact, "_interactReticleObject", Go("InteractReticle", t).transform);
            Set(interact, "_interactReticleContainer", Go("ReticleContainer", t).transform);
            // This is a separate prefab from the InteractReticle child above, though both share
            // the name.
            Set(interact, "_interactReticlePrefab", Prefab("InteractReticle", false));

            var sound = g.GetComponent<PlayerSound>();
            sound._aSrcGeneral = Audio("GeneralAudio", t); sound._aSrcInteractBlip = Audio("InteractBlip", t); sound._aSrcItemPickup = Audio("ItemPickup", t);
            sound._teleport = Art<AudioClip>("teleport"); sound._portalInteract = Art<AudioClip>("portalInteract");
            sound._waterEnter = Art<AudioClip>("waterEnter"); sound._waterExit = Art<AudioClip>("waterExit");

            var water = Go("Water", t, typeof(PlayerWater), typeof(SphereCollider));
            var ws = water.GetComponent<SphereCollider>();
            // A trigger sphere of radius 1 around the player's origin carries PlayerWater.
            ws.isTrigger = true; ws.radius = 1f;

            var weapon = Go("WeaponCollider", t, typeof(DamageCollider), typeof(SphereCollider));
            weapon.layer = LayerMask.NameToLayer("Hitbox");
            // Centred 1.5 units forward with radius 1.5, the hit sphere reaches from the player's
            // centre to 3 units ahead. It starts disabled, and _parentObject ties it back to the
            // player root.
            weapon.transform.localPosition = new Vector3(0f, 0f, 1.5f);
            weapon.GetComponent<SphereCollider>().isTrigger = true;
            weapon.GetComponent<SphereCollider>().radius = 1.5f;
            weapon.GetComponent<SphereCollider>().enabled = false;
            weapon.GetComponent<DamageCollider>()._parentObject = g;
            Set(g.GetComponent<PlayerCombat>(), "_weaponDamageCollider", weapon.GetComponent<DamageCollider>());

            var snap = Go("GroundShadow", t, typeof(GroundSnapPosition));
            var shadow = Go("Shadow", snap.transform, typeof(MeshRenderer));
            Set(snap.GetComponent<GroundSnapPosition>(), "_transformObject", shadow.transform);
            Set(snap.GetComponent<GroundSnapPosition>(), "_objectRend", shadow.GetComponent<MeshRenderer>());
            return g;
        }

        static GameObject CreepPrefab()
        {
            // The creep root has a solid capsule 3 tall with radius 1.2 on the Creep layer and a
            // Rigidbody. A separate 1.5-radius trigger sphere on the Hitbox layer becomes the
            // Creep's sub collider.
            var g = Prefab("_creep", false, typeof(NetworkIdentity), typeof(Creep), typeof(StatusEntity), typeof(RaycastPathFinder), typeof(Rigidbody), typeof(CapsuleCollider));
            g.layer = LayerMask.NameToLayer("Creep");
            var body = g.GetComponent<CapsuleCollider>();
            body.height = 3f; body.radius = 1.2f;
            var creep = g.GetComponent<Creep>();
            var hitbox = Go("Hitbox", g.transform, typeof(SphereCollider));
            hitbox.layer = LayerMask.NameToLayer("Hitbox");
            hitbox.GetComponent<SphereCollider>().radius = 1.5f;
            hitbox.GetComponent<SphereCollider>().isTrigger = true;
            creep._creepSubCollider = hitbox.GetComponent<SphereCollider>();
            creep._creepRB = g.GetComponent<Rigidbody>();
            creep._creepDynamicASrc = Audio("CreepAudio", g.transform);
            creep._aggroIconAnim = Go("AggroIcon", g.transform, typeof(Animator)).GetComponent<Animator>();

            var sight = Go("LineOfSight", g.transform, typeof(CreepLineOfSight), typeof(CustomPrimitiveColliders.ConeCollider), typeof(MeshCollider));
            // Ignore Raycast is Unity's built-in layer that physics raycasts skip by default, so
            // default raycasts pass through the sight volume.
            sight.layer = LayerMask.NameToLayer("Ignore Raycast");
            var cone = sight.GetComponent<MeshCollider>();
            // A z size of 25 with a z centre of 12.5 makes the volume run from the creep's origin
            // to 25 units ahead; it is 10 wide and 4 tall.
            cone.isTrigger = true; cone.size = new Vector3(10f, 4f, 25f); cone.center = new Vector3(0f, 0f, 12.5f);
            var los = sight.GetComponent<CreepLineOfSight>();
            Set(los, "_baseCreep", creep);
            los._coneCollider = sight.GetComponent<CustomPrimitiveColliders.ConeCollider>();
            los._layerMask = LayerMask.GetMask("Default", "Ground", "PlayerObject");
            return g;
        }

        // The creep's visual model (ScriptableCreep._creepObject): its behaviour, animator and attack collider.
        public static GameObject CreepModelPrefab(ScriptableCreep creep)
        {
            // The model carries no NetworkIdentity of its own. Its attack sphere sits 2 units
            // ahead with radius 1.5, so it reaches from 0.5 to 3.5 units in front.
            var g = Prefab($"model_{creep._creepName}", false, typeof(CombatCreep), typeof(Animator));
            var attack = Go("AttackCollider", g.transform, typeof(DamageCollider), typeof(SphereCollider));
            attack.transform.localPosition = new Vector3(0f, 0f, 2f);
            attack.GetComponent<SphereCollider>().isTrigger = true;
            attack.GetComponent<SphereCollider>().radius = 1.5f;
            var dmg = attack.GetComponent<DamageCollider>();
            dmg._parentObject = g;
            dmg._dmgType = DamageType.Physical;
            dmg._damageForce = 10f;
            Set(dmg, "_applyDirectionalForce", true);
            return g;
        }

        static GameObject ItemObjectPrefab()
        {
            // Scene interactables built by Interactable<T> get a BoxCollider, but dropped items
            // use a sphere of radius 0.5.
            var g = Prefab("_itemObject", false, typeof(NetworkIdentity), typeof(ItemObject), typeof(SphereCollider));
            g.layer = LayerMask.NameToLayer("Interactable");
            g.GetComponent<SphereCollider>().radius = 0.5f;
            return g;
        }

        // A straight bolt; with a child, a lobbed burst that falls under its gravity and spawns the child after a delay.
        public static GameObject ProjectilePrefab(string name, GameObject child = null)
        {
            var g = Prefab(name, false, typeof(ProjectileObject));
            g.layer = LayerMask.NameToLayer("Projectile");
            // Gravity is off on the Rigidbody; the lobbed variant sets its fall through the
            // _gravity field instead.
            g.GetComponent<Rigidbody>().useGravity = false;
            var hit = Go("Damage", g.transform, typeof(DamageCollider), typeof(SphereCollider));
            hit.layer = g.layer;
            hit.GetComponent<SphereCollider>().isTrigger = true;
            hit.GetComponent<SphereCollider>().radius = 1f;
            var dmg = hit.GetComponent<DamageCollider>();
            dmg._dmgType = DamageType.Magical;
            // Every projectile deals 10 magical damage with force 20. The lobbed variant changes
            // only the movement settings and the delayed spawn.
            Set(dmg, "_damage", 10);
            dmg._damageForce = 20f;
            Set(dmg, "_applyDirectionalForce", true);
            var p = g.GetComponent<ProjectileObject>();
            Set(p, "_disableDamageColliderOnStop", true);
            var visual = Fx("Visual", g.transform);
            Set(p, "_projectileVisual", visual.gameObject);
            // The single Visual particle system serves as the projectile's visual object and as
            // the damage collider's particle system.
            Set(dmg, "_particleSystem", visual);
            var stop = Fx("StopEffect", g.transform);
            var main = stop.main;
            // main is a module handle into the ParticleSystem, so setting playOnAwake on this
            // local still changes the stop effect itself.
            main.playOnAwake = false;
            Set(p, "_projectileOnStopEffect", stop);
            // Unity's bool conversion treats null or a destroyed object as false, so without a
            // child the straight bolt returns with the settings above.
            if (!child) return g;
            Set(p, "_projectileForwardSpeed", 30f); Set(p, "_gravity", 40f); Set(p, "_projectileUpwardsForce", 10f);
            // A single DelaySpawn entry pairs the 0.3 delay with the child.
            p._delaySpawns = new[] { new DelaySpawn { _timeDelay = 0.3f, _objectToSpawn = child } };
            return g;
        }
    }
}
