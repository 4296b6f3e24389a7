/// <summary>
/// Match data send mode: reliable is 0, unreliable is 1.
/// </summary>
public enum GK_MatchSendDataMode {
RELIABLE = 0,
UNRELIABLE = 1,
}
