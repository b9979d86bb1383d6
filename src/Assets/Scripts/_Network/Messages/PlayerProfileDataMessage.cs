/*
 * Mirror network message carrying a password string plus a player's nickname, currency, weapon
 * flag, appearance, stats, skills and inventory items.
 */
using Mirror;

public struct PlayerProfileDataMessage : NetworkMessage
{
    public string _sentPassword;

    // Player Nickname -- Inventory
    public string _nickName;
    public int _currency;
    public bool _isAltWeaponEquipped;
    public PlayerAppearance_Profile _appearanceProfile;
    public PlayerStats_Profile _statsProfile;
    public PlayerCasting_SkillsProfile _skillsProfile;
    public ItemData[] _inventoryProfile;
}
