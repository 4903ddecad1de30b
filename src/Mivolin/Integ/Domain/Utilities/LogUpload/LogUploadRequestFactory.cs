/*
 * Builds an HTTP POST request whose body is one file sent as multipart/form-data. CreateRequest
 * first creates the request with the boundary in its Content-Type header. It then reads the whole
 * file into memory. Last, it writes four pieces into the request stream in order: the opening
 * boundary, the part headers, the file bytes and the closing boundary.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using Mivolin.Common.Network;
using Mivolin.Common.Utility;

namespace Mivolin.Integ.Domain.Utilities.LogUpload
{
    public class LogUploadRequestFactory : ILogUploadRequestFactory
    {

        /// <summary>
        /// Computed once, when the type is initialized, from the current tick count in hex. Every
        /// request made in the same process therefore shares this boundary. By the multipart rules,
        /// the boundary must not occur inside the uploaded bytes, or the server cannot find where
        /// the part ends.
        /// </summary>
        private static readonly string Boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
        /// <summary>
        /// The leading CRLF ends whatever precedes the delimiter. The delimiter itself is two
        /// dashes plus the boundary, and the trailing CRLF comes before the part headers.
        /// </summary>
        private static readonly byte[] HeaderBoundaryBytes = Encoding.ASCII.GetBytes("\r\n--" + Boundary + "\r\n");
        /// <summary>
        /// The two extra dashes after the boundary mark the closing delimiter, which tells the
        /// server that no more parts follow.
        /// </summary>
        private static readonly byte[] TrailerBoundaryBytes = Encoding.ASCII.GetBytes("\r\n--" + Boundary + "--\r\n");


        public virtual HttpWebRequest CreateRequest(string url, FileInfo file)
        {
            var request = CreateFileUploadWebRequest(url, Boundary);

            var bytes = ReadBytesFromFile(file);
            using (Stream memStream = request.GetRequestStream())
            {
                var fileHeaderBytes = AssembleFileHeaderBytes(file);

                // These four writes must stay in this order, because that order is the multipart
                // layout the Content-Type header announces.
                memStream.Write(HeaderBoundaryBytes, 0, HeaderBoundaryBytes.Length);
                memStream.Write(fileHeaderBytes, 0, fileHeaderBytes.Length);
                memStream.Write(bytes, 0, bytes.Length);
                memStream.Write(TrailerBoundaryBytes, 0, TrailerBoundaryBytes.Length);
            }

            return request;
        }

        /// <summary>
        /// Builds the part headers: form field "file", the file's name without its directory, and a
        /// fixed octet-stream type. The blank line at the end of the template separates the headers
        /// from the file bytes. UTF-8 keeps a non-ASCII file name intact.
        /// </summary>
        private byte[] AssembleFileHeaderBytes(FileInfo file)
        {
            string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\n" +
                                    "Content-Type: {2}\r\n\r\n";

            // Everything else, use application/octet-stream
            string header = string.Format(headerTemplate, "file", file.Name, "application/octet-stream");
            var bytes = Encoding.UTF8.GetBytes(header);

            return bytes;
        }

        private byte[] ReadBytesFromFile(FileInfo file)
        {
            using (var fileStream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
            {
                var binaryReader = new BinaryReader(fileStream);
                // Reads the length FileInfo reports in a single call. ReadBytes returns fewer
                // bytes if the stream ends sooner.
                var bytes = binaryReader.ReadBytes((int)file.Length);
                return bytes;
            }
        }

        /// <summary>
        /// The boundary in this header must be the same one that CreateRequest writes into the
        /// body, so both use the static Boundary.
        /// </summary>
        private static HttpWebRequest CreateFileUploadWebRequest(string url, string boundary)
        {

            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = HTTP.POST;
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.UserAgent = "MivolinTerminalAdapter/" + MivolinVersion.VersionNumber();
            request.KeepAlive = true;
            return request;
        }
    }
}
