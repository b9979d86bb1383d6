/*
 * Asset data for a playable race: its name, description, default names, voice clips and model, its
 * racial skills, its starting gear and items, material indexes for its body parts, and texture
 * sets for skin, eyes and mouth. Each of the three serializable groups holds one texture set, and
 * the race keeps an array of each group. Every array field starts empty rather than null.
 */
using UnityEngine;

[System.Serializable]
public class SkinTextureGroup
{
	public Texture _headTexture;
	public Texture _bodyTexture;
	public Texture _legTexture;
	public Texture _earTexture;
	public Texture _tailTexture;
}

[System.Serializable]
public class EyeTextureGroup
{
	public Texture _center;
	public Texture _up;
	public Texture _down;
	public Texture _left;
	public Texture _right;
	public Texture _hurt;
	public Texture _happy;
	public Texture _pissed;
	public Texture _closed;
}

[System.Serializable]
public class MouthTextureGroup
{
	public Texture _closed;
	public Texture _open;
	public Texture _hurt;
	public Texture _happy;
	public Texture _pissed;
}

/// <summary>
/// CreateAssetMenu adds an editor menu entry that creates assets of this type with a file name
/// starting race_.
/// </summary>
[CreateAssetMenu(fileName = "race_", menuName = "ScriptableObjects/Entity/Player Race", order = 1)]
public class ScriptablePlayerRace : ScriptableObject
{
	[Header("Race Info")]
	public string _raceName;

	public string _raceDescription;

	public string[] _raceDefaultNames = new string[0];

	public AudioClip[] _chatVoiceClips = new AudioClip[0];

	public GameObject _raceModel;

	[Header("Race Skills")]
	public ScriptableSkill[] _racialFreelancerSkills = new ScriptableSkill[0];

	[Header("Starting Gear")]
	public ScriptableWeapon[] _startingWeapons = new ScriptableWeapon[0];

	public ScriptableArmor[] _startingChestpieces = new ScriptableArmor[0];

	public ScriptableArmor[] _startingLeggings = new ScriptableArmor[0];

	public ScriptableItem[] _startingItems = new ScriptableItem[0];

	[Header("Model Material Indexes")]
	public int _headMaterialIndex;

	public int _bodyMaterialIndex;

	public int _armMaterialIndex;

	public int _upperLegMaterialIndex;

	public int _lowerLegMaterialIndex;

	[Header("Textures")]
	public SkinTextureGroup[] _skinTextureGroups = new SkinTextureGroup[0];

	public EyeTextureGroup[] _eyeTextures = new EyeTextureGroup[0];

	public MouthTextureGroup[] _mouthTextures = new MouthTextureGroup[0];
}
