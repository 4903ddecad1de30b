using System;
using Mivolin.Integ.Domain;

namespace Mivolin.Integ
{
    /// <summary>
    /// Transactions for a POS that shows the terminal's messages, questions and receipts itself.
    /// The calls return at once, true when the transaction was started; the outcome comes through
    /// the events. Amounts are in cents.
    /// </summary>
    public interface ITerminalAdapterHeadless
    {
        event Action<string> NewMessage;
        event Action<Error> ErrorOccured;
        event Action<Transaction> TransactionCompleted;
        event Action<Receipt> ReceiptReturned;
        event Action<Question> QuestionAsked;

        bool Purchase(int amount, int cashout);

        /// <summary>
        /// The additional data is JSON, such as {"enableSurcharge":true}.
        /// </summary>
        bool PurchaseAdditionalData(int amount, int cashout, string additionalData);

        bool Refund(int amount);

        /// <summary>
        /// The request is the payment type's own JSON, sent as it is.
        /// </summary>
        bool PurchaseWithAlternativePayment(string paymentType, string request);

        bool RefundWithAlternativePayment(string paymentType, string request);

        void AnswerQuestion(string answer);

        void AttemptCancel();
    }
}
