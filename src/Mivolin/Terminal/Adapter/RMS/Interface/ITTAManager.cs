/// <summary>
/// Runs terminal purchases, optionally with cashout, and refunds, reporting success as bool.
/// </summary>
public interface ITTAManager
{
    bool Purchase(double amount, double cashoutAmount);
    bool Refund(double amount);
}
