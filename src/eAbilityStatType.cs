/// <summary>
/// A room's related ability as RoomManager.RoomsData.m_iRelationAbilityType holds it (1 Con, 2 Dex,
/// 3 Str, 4 Luck, as GetProductionAmount reads it).
/// </summary>
public enum eAbilityStatType
{
    CON = 1,
    DEX = 2,
    STR = 3,
    LUCK = 4,
}
