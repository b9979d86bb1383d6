/// <summary>
/// Serializable pair of a condition asset and a float current duration.
/// </summary>
[System.Serializable]
public class ConditionData
{
	public ScriptableCondition _scriptableCondition;

	public float _currentDuration;
}
