/// <summary>
/// Match kind: turn-based is 0, real-time is 1.
/// </summary>
public enum GK_MatchType {
TurnBased = 0,
RealTime = 1,
}
