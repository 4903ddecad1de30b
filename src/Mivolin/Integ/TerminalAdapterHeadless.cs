using System;
using System.Threading;
using Mivolin.Integ.Domain;
using Mivolin.Integ.Domain.RequestManagers.Requests;

namespace Mivolin.Integ
{
    /// <summary>
    /// Runs one transaction at a time on a worker thread. The events are raised on the thread that
    /// created the adapter when it has a synchronization context (a form's UI thread), otherwise on
    /// the worker, in order.
    /// </summary>
    public class TerminalAdapterHeadless : TerminalAdapter, ITerminalAdapterHeadless
    {
        public event Action<string> NewMessage;
        public event Action<Error> ErrorOccured;
        public event Action<Transaction> TransactionCompleted;
        public event Action<Receipt> ReceiptReturned;
        public event Action<Question> QuestionAsked;

        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        private readonly object _lock = new object();
        private bool _inProgress;

        /// <summary>
        /// The transaction waiting for an answer, which may instead be cancelled.
        /// </summary>
        private string _waitingTransactionID;

        public TerminalAdapterHeadless(POSInformation posInformation) : base(posInformation)
        {
        }

        public bool Purchase(int amount, int cashout)
        {
            return PurchaseAdditionalData(amount, cashout, null);
        }

        /// <summary>
        /// The terminal may ask questions, since this POS answers them.
        /// </summary>
        public bool PurchaseAdditionalData(int amount, int cashout, string additionalData)
        {
            return Start(() => Send(new TransactionRequest(TransactionRequest.PURCHASE).Add("amount", amount).Add("cashout", cashout)
                .Add("additionalData", additionalData).Add("askQuestions", true)));
        }

        public bool Refund(int amount)
        {
            return Start(() => Send(new TransactionRequest(TransactionRequest.REFUND).Add("amount", amount)));
        }

        public bool PurchaseWithAlternativePayment(string paymentType, string request)
        {
            return Start(() => SendAlternativePayment(paymentType, "purchase", request));
        }

        public bool RefundWithAlternativePayment(string paymentType, string request)
        {
            return Start(() => SendAlternativePayment(paymentType, "refund", request));
        }

        /// <summary>
        /// Does nothing unless a question is waiting.
        /// </summary>
        public void AnswerQuestion(string answer)
        {
            var id = TakeWaitingTransactionID();
            if (id != null)
                Run(() => Post("transactions/" + id + "/answer", "answer=" + Uri.EscapeDataString(answer), null, null, false));
        }

        /// <summary>
        /// Only a transaction waiting at the terminal can be cancelled; otherwise nothing happens.
        /// </summary>
        public void AttemptCancel()
        {
            var id = TakeWaitingTransactionID();
            if (id != null)
                Run(() => Post("transactions/" + id + "/cancel", "", null, null, false));
        }

        private bool Start(Func<TransactionResult> send)
        {
            lock (_lock)
            {
                if (_inProgress)
                    return false;
                _inProgress = true;
            }
            Run(send);
            return true;
        }

        private string TakeWaitingTransactionID()
        {
            lock (_lock)
            {
                var id = _waitingTransactionID;
                _waitingTransactionID = null;
                return id;
            }
        }

        private void Run(Func<TransactionResult> send)
        {
            ThreadPool.QueueUserWorkItem(_ => Report(send()));
        }

        /// <summary>
        /// The step's events are raised together, so they arrive in order in any context.
        /// </summary>
        private void Report(TransactionResult result)
        {
            var transaction = result.GetTransaction();
            var waiting = !result.ErrorOccurred() && transaction.Question != null;
            lock (_lock)
            {
                _inProgress = waiting;
                _waitingTransactionID = waiting ? transaction.ID : null;
            }
            InContext(() =>
            {
                foreach (var message in transaction.Messages)
                    NewMessage?.Invoke(message.Text);
                if (result.ErrorOccurred())
                    ErrorOccured?.Invoke(result.GetError());
                else if (waiting)
                    QuestionAsked?.Invoke(transaction.Question);
                else
                {
                    foreach (var receipt in transaction.Receipts)
                        ReceiptReturned?.Invoke(receipt);
                    TransactionCompleted?.Invoke(transaction);
                }
            });
        }

        private void InContext(Action raise)
        {
            if (_context == null)
                raise();
            else
                _context.Post(_ => raise(), null);
        }
    }
}
