// Stand-in for BestHTTP's HTTPResponse: the status and body text of a finished request.
namespace BestHTTP
{
    public class HTTPResponse
    {
        public int StatusCode { get; }
        public string DataAsText { get; }

        public HTTPResponse(int statusCode, string dataAsText)
        {
            StatusCode = statusCode;
            DataAsText = dataAsText;
        }
    }
}
