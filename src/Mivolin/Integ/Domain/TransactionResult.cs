/*
 * Holds the transaction and the error from one adapter call, both set once in the constructor.
 */
namespace Mivolin.Integ.Domain
{
    public class TransactionResult : ITransactionResult
    {
        private readonly Transaction _transaction;
        private readonly Error _error;

        public TransactionResult(Transaction transaction, Error error)
        {
            _transaction = transaction;
            _error = error;
        }

        public bool ErrorOccurred()
        {
            // An error is signalled solely by a non-null Error.
            return _error != null;
        }

        public Error GetError()
        {
            return _error;
        }

        public Transaction GetTransaction()
        {
            return _transaction;
        }
    }
}
