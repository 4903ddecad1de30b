/*
 * Describes one failure for callers, including COM clients: a message plus an optional HTTP
 * status, web exception status, severity and transaction details. Each constructor sets the
 * message and at most one of the two status sources. The HTTP status and web status can still be
 * changed later through their setters. ErrorMessage builds on StatusCode, so whichever status is
 * set is appended to the text the caller sees.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;

namespace Mivolin.Integ.Domain
{
    [Guid("E9B6B590-891D-41ce-8267-0C9CEAC28EA4")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class Error : IError
    {
        private string _errorMessage;
        /// <summary>
        /// Readonly, so severity can only come from a constructor; constructors without a severity
        /// argument leave it at the enum's default value.
        /// </summary>
        private readonly ErrorSeverity _severity;
        private HttpStatusCode _httpStatusCode;
        private string _transactionID;
        private WebExceptionStatus _webExceptionStatusCode;

        public string ErrorMessage
        {
            get
            {
                // When StatusCode is not empty it is appended in brackets with a closing full
                // stop, e.g. message "Send failed" with HttpStatusCode 503 gives "Send failed
                // (503).". With no status the stored message is returned unchanged, even if null.
                if (String.IsNullOrEmpty(StatusCode))
                    return _errorMessage;
                else
                    return String.Format("{0} ({1}).", _errorMessage, StatusCode);
            }
        }

        public Error(string errorMessage, bool transactionStarted)
        {
            _errorMessage = errorMessage;
            TransactionStarted = transactionStarted;
        }
        public Error(string errorMessage)
        {
            _errorMessage = errorMessage;
        }
        public Error(string errorMessage, HttpStatusCode httpStatusCode)
        {
            _errorMessage = errorMessage;
            _httpStatusCode = httpStatusCode;
        }
        public Error(string errorMessage, WebExceptionStatus webExceptionStatusCode)
        {
            _errorMessage = errorMessage;
            _webExceptionStatusCode = webExceptionStatusCode;
        }
        public Error(string errorMessage, WebExceptionStatus webExceptionStatus, ErrorSeverity severity)
        {
            _errorMessage = errorMessage;
            _webExceptionStatusCode = webExceptionStatus;
            _severity = severity;
        }
        public Error(string errorMessage, HttpStatusCode httpStatusCode, ErrorSeverity severity)
        {
            _errorMessage = errorMessage;
            _httpStatusCode = httpStatusCode;
            _severity = severity;
        }
        public Error(string errorMessage, ErrorSeverity severity)
        {
            _errorMessage = errorMessage;
            _severity = severity;
        }

        public HttpStatusCode HttpStatusCode
        {
            get
            {
                return _httpStatusCode;
            }
            set
            {
                _httpStatusCode = value;
            }
        }

        /// <summary>
        /// Defaults to true, so every constructor except the one taking a bool reports the
        /// transaction as started.
        /// </summary>
        public bool TransactionStarted { get; set; } = true;

        public WebExceptionStatus WebExceptionStatusCode
        {
            get
            {
                return _webExceptionStatusCode;
            }
            set
            {
                _webExceptionStatusCode = value;
            }
        }
        public ErrorSeverity Severity
        {
            get
            {
                return _severity;
            }
        }

        public string StatusCode
        {
            get
            {
                // The HTTP status wins whenever it is non-zero and is shown as its number, e.g.
                // NotFound gives "404". The web status is used, by enum name, only when there is
                // no HTTP status, e.g. Timeout gives "Timeout". With HTTP status 0 and web status
                // Success, the default for both fields, the result is empty and ErrorMessage adds
                // nothing.
                if (HttpStatusCode == 0 && WebExceptionStatusCode != WebExceptionStatus.Success)
                    return WebExceptionStatusCode.ToString();

                if (HttpStatusCode != 0)
                    return ((int)HttpStatusCode).ToString();

                return string.Empty;
            }
        }

        public string TransactionID
        {
            get
            {
                return _transactionID;
            }
            set
            {
                _transactionID = value;
            }
        }

        // Helper methods provided for COM clients, as these do not provide a way to access
        // non-static properties.  No other reason for existance.
        public string GetErrorMessage()
        {
            return ErrorMessage;
        }

        public bool IsTransactionStarted()
        {
            return TransactionStarted;
        }

        public string GetTransactionID()
        {
            return TransactionID;
        }
    }


}
