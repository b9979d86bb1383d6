/*
 * Serializable set of creep sound clips and a pitch value held by ScriptableCreep; CreepBehavior
 * plays _attackSfx entries by index at 0.45 volume.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[Serializable]
public class GeneralCreepAudio
{
	public AudioClip _aggroSfx;

	public AudioClip _painSfx;

	public AudioClip _deathSfx;

	public AudioClip[] _idleSfx = new AudioClip[1];

	public AudioClip[] _attackSfx = new AudioClip[1];

	[Range(-3f, 3f)]
	public float _dynamicAudioPitch = 1f;
}
