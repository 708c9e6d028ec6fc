// Replacement for BestHTTP's BestHTTP.HTTPResponse: the status, reason phrase and body of
// a finished request (filled by the System.Net.Http transport of the stand-in HTTPRequest).
using System.Text;

namespace BestHTTP
{
    public class HTTPResponse
    {
        string _dataAsText;

        internal HTTPResponse(int statusCode, string message, byte[] data)
        {
            StatusCode = statusCode;
            Message = message ?? "";
            Data = data ?? new byte[0];
        }

        public int StatusCode { get; private set; }
        public string Message { get; private set; }
        public byte[] Data { get; private set; }

        /// <summary>2xx, or 304 Not Modified.</summary>
        public bool IsSuccess => (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304;

        /// <summary>The body decoded as UTF-8 ("" for an empty body).</summary>
        public string DataAsText
        {
            get
            {
                if (_dataAsText == null) _dataAsText = Data.Length == 0 ? string.Empty : Encoding.UTF8.GetString(Data);
                return _dataAsText;
            }
        }
    }
}
