/// <summary>
/// Separates player-scoped game event logs (1) from world-scoped ones (2).
/// </summary>
public enum EN_PlayerGetGameEvent_Type
{
	EventPlayerLog = 1,
	EventWorldLog=2,
};
