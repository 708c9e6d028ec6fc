// Stand-in for Unity's UnityEngine.Networking.DownloadHandler and DownloadHandlerBuffer: keeps the
// downloaded bytes; text decodes them as UTF-8.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        volatile byte[] _data;

        public byte[] data => _data;

        public string text
        {
            get
            {
                byte[] d = _data;
                return d == null ? null : Encoding.UTF8.GetString(d);
            }
        }

        internal void ReceiveData(byte[] bytes)
        {
            _data = bytes;
        }

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }
}
