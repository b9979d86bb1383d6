/// <summary>
/// Serializable input settings, holding the interact key's label as text.
/// </summary>
[System.Serializable]
public class InputControlProfile
{
    public string interactInput = "E";
}
