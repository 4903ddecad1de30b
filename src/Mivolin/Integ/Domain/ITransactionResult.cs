namespace Mivolin.Integ.Domain
{
    /// <summary>
    /// What a synchronous adapter call returns. The transaction is there also on error, with what
    /// the server reported of it.
    /// </summary>
    public interface ITransactionResult
    {
        bool ErrorOccurred();

        Error GetError();

        Transaction GetTransaction();
    }
}
