// The race model prefab (as the art team's rig would hold it): renderers, bones and display slots that the scripts use.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Example
{
    public static partial class Boot
    {
        /// <summary>
        /// Builds n shader-less materials named name_0 to name_(n-1). Mats("Body", 5) yields Body_0
        /// to Body_4, and n = 0 yields an empty array.
        /// </summary>
        static Material[] Mats(string name, int n)
        {
            var m = new Material[n];
            for (int i = 0; i < n; i++) m[i] = new Material((Shader)null) { name = $"{name}_{i}" };
            return m;
        }

        static T Mesh<T>(string name, Transform parent, int materials) where T : Renderer
        {
            // Adds a child with renderer T and gives it fresh materials, one per slot, so no two
            // renderers share a Material instance.
            var r = Go(name, parent, typeof(T)).GetComponent<T>();
            r.sharedMaterials = Mats(name, materials);
            return r;
        }

        // Each display under its own parent object, as the ear and tail scripts switch the parent on and off.
        static void Parts<T>(string name, Transform container, int count, bool ownParent) where T : Renderer
        {
            // With ownParent, each renderer sits under its own slot object: Parts("ear", ears, 2,
            // true) builds earSlot_0/ear_0 and earSlot_1/ear_1. Without it, hair_0 and hair_1 sit
            // straight under the container. A count of 0 adds nothing.
            for (int i = 0; i < count; i++)
                Mesh<T>($"{name}_{i}", ownParent ? Go($"{name}Slot_{i}", container).transform : container, 1);
        }

        static GameObject WeaponSlot(string name, Transform parent)
        {
            var g = Go(name, parent, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeleeWeaponTrail));
            g.GetComponent<MeshRenderer>().sharedMaterials = Mats(name, 1);
            return g;
        }

        public static GameObject RaceModelPrefab(ScriptablePlayerRace race)
        {
            // The root carries PlayerRaceModel, RaceModelEquipDisplay and RenderModify, and
            // everything else hangs under it. Bones sit under Armature, so any mesh parented to a
            // bone moves with that bone.
            var root = Prefab($"raceModel_{race._raceName}", false, typeof(PlayerRaceModel), typeof(RaceModelEquipDisplay), typeof(RenderModify));
            var t = root.transform;
            Go("Animator", t, typeof(Animator), typeof(PlayerModelAnimManager));
            var armature = Go("Armature", t).transform;
            var head = Go("Head", armature).transform;
            // The head is 4.2 units up and the hands are 1.2 to either side at 2.4. Face, ears,
            // hair, misc and helms parented to the head sit at that height.
            head.localPosition = new Vector3(0f, 4.2f, 0f);
            var handL = Go("Hand_L", armature).transform;
            var handR = Go("Hand_R", armature).transform;
            handL.localPosition = new Vector3(-1.2f, 2.4f, 0f);
            handR.localPosition = new Vector3(1.2f, 2.4f, 0f);

            var m = root.GetComponent<PlayerRaceModel>();
            m._scriptablePlayerRace = race;
            m._armatureTransform = armature;
            m._headBoneTransform = head;
            m._leftHandBone = handL;
            m._rightHandBone = handR;
            // The body takes five material slots and each other base mesh takes one; the armour
            // body below also has five.
            m._baseBodyMesh = Mesh<SkinnedMeshRenderer>("Body", t, 5);
            m._baseArmMesh = Mesh<SkinnedMeshRenderer>("Arms", t, 1);
            m._baseBoobMesh = Mesh<SkinnedMeshRenderer>("Boobs", t, 1);
            m._baseFeetMesh = Mesh<SkinnedMeshRenderer>("Feet", t, 1);
            m._faceMesh = Mesh<SkinnedMeshRenderer>("Face", head, 2);
            m._boobDynamicBones = new[] { Go("Boob_L", armature, typeof(DynamicBone)).GetComponent<DynamicBone>(), Go("Boob_R", armature, typeof(DynamicBone)).GetComponent<DynamicBone>() };
            m._assDynamicBones = new[] { Go("Butt_L", armature, typeof(DynamicBone)).GetComponent<DynamicBone>(), Go("Butt_R", armature, typeof(DynamicBone)).GetComponent<DynamicBone>() };
            // The belly field is an array too, holding one bone.
            m._bellyDynamicBone = new[] { Go("Belly", armature, typeof(DynamicBone)).GetComponent<DynamicBone>() };

            var ears = Go("Ears", head).transform;
            Parts<SkinnedMeshRenderer>("ear", ears, 2, true);
            var hair = Go("Hair", head).transform;
            Parts<MeshRenderer>("hair", hair, 2, false);
            // helmHair goes under the same Hair container as the styles, so that container holds
            // three renderers: hair_0, hair_1 and helmHair.
            m._helmHair = Mesh<MeshRenderer>("helmHair", hair, 1).gameObject;
            var misc = Go("Misc", head).transform;
            Parts<MeshRenderer>("misc", misc, 2, false);
            var tails = Go("Tails", armature).transform;
            Parts<SkinnedMeshRenderer>("tail", tails, 2, true);
            // The ear, misc and tail containers are private and set by name, while the hair
            // container is a public field.
            Set(m, "_earDisplayContainer", ears);
            Set(m, "_miscDisplayContainer", misc);
            Set(m, "_tailDisplayContainer", tails);
            m._hairStyleDisplayContainer = hair;

            var e = root.GetComponent<RaceModelEquipDisplay>();
            e._armorBodyMesh = Mesh<SkinnedMeshRenderer>("ArmorBody", t, 5);
            e._armorArmMesh = Mesh<SkinnedMeshRenderer>("ArmorArms", t, 1);
            e._armorBoobMesh = Mesh<SkinnedMeshRenderer>("ArmorBoobs", t, 1);
            e._armorFeetMesh = Mesh<SkinnedMeshRenderer>("ArmorFeet", t, 1);
            Set(e, "_clearTexture", Art<Texture2D>("clear"));
            var helms = Go("Helms", head, typeof(EquipDisplayArray)).GetComponent<EquipDisplayArray>();
            // The helms hang on the head with one material each, listed helm_0 then helm_1 in the
            // display array.
            helms._displayArray = new[] { Mesh<MeshRenderer>("helm_0", helms.transform, 1).gameObject, Mesh<MeshRenderer>("helm_1", helms.transform, 1).gameObject };
            e._helms = helms;
            var skirts = Go("RobeSkirts", armature).transform;
            // Robe skirts, arm cuffs and boot cuffs sit straight under their containers: two, one
            // and one of them.
            Parts<SkinnedMeshRenderer>("robeSkirt", skirts, 2, false);
            var cuffs = Go("ArmCuffs", armature).transform;
            Parts<SkinnedMeshRenderer>("armCuff", cuffs, 1, false);
            var boots = Go("BootCuffs", armature).transform;
            Parts<SkinnedMeshRenderer>("bootCuff", boots, 1, false);
            Set(e, "_robeSkirtObjectContainer", skirts);
            Set(e, "_armCuffObjectContainer", cuffs);
            Set(e, "_bootCuffObjectContainer", boots);
            // The field keeps a MeshFilter added to the renderer's own object, so the filter and
            // the renderer share one object. The shoulder pads follow the same pattern, left then
            // right.
            e._neckCollarMesh = Mesh<MeshRenderer>("NeckCollar", armature, 1).gameObject.AddComponent<MeshFilter>();
            e._shoulderPadRenders = new[] { Mesh<MeshRenderer>("ShoulderPad_L", armature, 1).gameObject.AddComponent<MeshFilter>(), Mesh<MeshRenderer>("ShoulderPad_R", armature, 1).gameObject.AddComponent<MeshFilter>() };
            e._capeContainer = Go("Cape", armature);
            e._backWeaponRenderContainer = Go("BackWeapons", armature).transform;
            e._hipWeaponRenderContainer = Go("HipWeapons", armature).transform;
            // The hand weapon containers hang on the hand bones and move with them, while the back
            // and hip containers hang on the armature.
            e._rightHandWeaponRenderContainer = Go("RightHandWeapons", handR).transform;
            e._leftHandWeaponRenderContainer = Go("LeftHandWeapons", handL).transform;
            // Each of the four containers gets two slots, making eight WeaponSlot objects in all,
            // numbered 0 and 1 per container.
            for (int i = 0; i < 2; i++)
            {
                WeaponSlot($"backWeapon_{i}", e._backWeaponRenderContainer);
                WeaponSlot($"hipWeapon_{i}", e._hipWeaponRenderContainer);
                WeaponSlot($"rightHandWeapon_{i}", e._rightHandWeaponRenderContainer);
                WeaponSlot($"leftHandWeapon_{i}", e._leftHandWeaponRenderContainer);
            }
            e._hipWeaponPos_skinny = Go("HipPos_skinny", armature).transform;
            e._hipWeaponPos_medium = Go("HipPos_medium", armature).transform;
            e._hipWeaponPos_fat = Go("HipPos_fat", armature).transform;
            e._sheathedShieldRender = Mesh<MeshRenderer>("Shield_sheathed", armature, 1);
            // The unsheathed shield hangs on the left hand bone, and the sheathed one hangs on the
            // armature.
            e._unsheathedShieldRender = Mesh<MeshRenderer>("Shield_unsheathed", handL, 1);
            return root;
        }

        // Sets a private serialized field, as the inspector does.
        public static void Set(object target, string field, object value) => Field(target, field).SetValue(target, value);

        // A field of the target's class or its bases, private ones included (the host's own member lookup).
        static System.Reflection.FieldInfo Field(object target, string field) =>
            Host.Member(target.GetType(), field) as System.Reflection.FieldInfo ?? throw new ArgumentException($"{target.GetType().Name} has no field {field}");
    }
}
