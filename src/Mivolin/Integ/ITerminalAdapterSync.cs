using Mivolin.Integ.Domain;

namespace Mivolin.Integ
{
    /// <summary>
    /// Card transactions that return when the terminal has finished. Amounts are in cents.
    /// </summary>
    public interface ITerminalAdapterSync
    {
        ITransactionResult Purchase(int amount, int cashout);

        ITransactionResult Refund(int amount);
    }
}
