using Mirror;
using UnityEngine;

[System.Serializable]
public class PlayerCasting_SkillsProfile
{
	public SkillStruct[] _skillStructs;
}
[System.Serializable]
public class SkillLoadOutSlot
{
	public ScriptableSkill _scriptSkill;
	public SkillStruct _skillStruct;
}
