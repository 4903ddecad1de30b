/// <summary>
/// Processes one tender by reference, given whether cashout is turned on.
/// </summary>
public interface ITenderProcessor
{
    bool ProcessTender(ref object tender, bool cashoutTurnedOn);
}
