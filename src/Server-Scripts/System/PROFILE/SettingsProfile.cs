/*
 * Serializable set of user settings with defaults: mute flags, video and camera options, content
 * toggles and audio volumes. Unity serializes its public fields, and the Header attributes only
 * group them in the Inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class SettingsProfile
{
    public bool _muteApplication = false;
    public bool _muteMusic = false;

    [Header("Video Settings")]
    public int _textureFilterSetting = 0;
    public int _antiAliasingSetting = 0;
    public bool _isVsync = true;
    public float _cameraFieldOfView = 90;
    public float _cameraSensitivity = 5;
    public float _cameraSmoothing = 15;
    public float _cameraHoriz = 0;
    public float _cameraVert = 0;
    public bool _cameraBitCrushEnabled = false;
    public bool _cameraUnderwaterShaderEnabled = true;
    public bool _cameraShakeEnabled = true;
    public bool _disableJiggleBones = false;
    public bool _disableGore = false;
    public bool _limitProportions = false;

    [Header("Audio Settings")]
    public float _masterVolume = 1;
    public float _gameVolume = 1.00F;
    public float _guiVolume = 0.85F;
    public float _ambienceVolume = 0.65F;
    public float _musicVolume = 0.75F;
    public float _voiceVolume = 1;
    public bool _fadeMusicOutOfWindow = true;
}
