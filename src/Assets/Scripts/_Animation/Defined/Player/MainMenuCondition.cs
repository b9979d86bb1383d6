/// <summary>
/// Byte-backed list of seven menu and game states, valued 0 to 6 in order.
/// </summary>
public enum MainMenuCondition : byte
{
    MainMenu, CharacterSelect, CharacterCreation, ServerMenu, AboutMenu, In_Game, Dedicated_Server
}
