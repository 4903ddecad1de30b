/*
 * A WebException that keeps the HTTP status, web exception status, response and message of a
 * failed request, read back through getters. None of the constructors pass a message to the base
 * class, so the inherited Message is the default text. The wrapped text is only available through
 * GetWebExceptionMessage, and only when the instance was built from a WebException.
 */
using System.Net;

namespace Mivolin.Integ.Domain
{
    public class WebRequestException : System.Net.WebException
    {
        private readonly System.Net.HttpStatusCode _httpStatus;
        private readonly WebExceptionStatus _webExceptionStatus;
        private readonly WebResponse _response;
        private readonly string _webExceptionMessage;

        public WebRequestException(WebResponse response, HttpStatusCode httpStatus)
        {
            _response = response;
            _httpStatus = httpStatus;

            _webExceptionStatus = WebExceptionStatus.ProtocolError;
        }

        public WebRequestException(WebException e)
        {
            _webExceptionMessage = e.Message;
            _webExceptionStatus = e.Status;
            _response = e.Response;
            // The HTTP status is copied only when the response's runtime type is exactly
            // HttpWebResponse; otherwise it stays 0.
            if (e.Response != null && e.Response.GetType() == typeof(HttpWebResponse))
                _httpStatus = ((HttpWebResponse)e.Response).StatusCode;
        }

        /// <summary>
        /// The HTTP status stays 0, and the response and message stay null.
        /// </summary>
        public WebRequestException(WebExceptionStatus webExceptionStatus)
        {
            _webExceptionStatus = webExceptionStatus;
        }

        public WebRequestException(HttpStatusCode httpStatusCode)
        {
            _httpStatus = httpStatusCode;
            _webExceptionStatus = WebExceptionStatus.ProtocolError;
        }

        public WebResponse Response
        {
            get
            {
                return _response;
            }
        }

        public WebExceptionStatus GetWebExceptionStatus()
        {
            return _webExceptionStatus;
        }
        public HttpStatusCode GetHttpExceptionStatus()
        {
            return _httpStatus;
        }

        public string GetWebExceptionMessage()
        {
            return _webExceptionMessage;
        }

    }


}
