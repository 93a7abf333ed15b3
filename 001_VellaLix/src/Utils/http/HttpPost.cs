using System;

namespace VellaLix.Utils.http
{
    /// <summary>
    /// A request with an optional body, sent by HttpConnector.postExecute or putExecute.
    /// </summary>
    public class HttpPost : Request
    {
        public Uri Url;
        public string ContentType = "application/json";
        private byte[] mData;

        public HttpPost(Uri url)
        {
            Url = url;
        }

        public void setData(byte[] data)
        {
            mData = data;
        }

        public byte[] getData()
        {
            return mData;
        }

        public bool hasData()
        {
            return mData != null && mData.Length > 0;
        }
    }
}
