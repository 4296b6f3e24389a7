/// <summary>
/// Invite recipient responses, from Accepted (0) through NoAnswer (5).
/// </summary>
public enum GK_InviteRecipientResponse {
Accepted = 0,
Declined = 1,
Failed = 2,
Incompatible = 3,
UnableToConnect = 4,
NoAnswer = 5,
}
