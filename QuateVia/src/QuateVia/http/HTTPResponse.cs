using System.Text;

namespace QuateVia.http
{
    public class HTTPResponse
    {
        /// <summary>
        /// The HTTP status code; 0 when no response came.
        /// </summary>
        public int status;
        public byte[] bytes;

        public string Text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }
    }
}
