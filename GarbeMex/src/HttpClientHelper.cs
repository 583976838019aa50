using System.Net;
using System.Text;

/// <summary>Plain HTTP POST of a body; the reply is read as UTF-8 text.</summary>
public class HttpClientHelper
{
    private static readonly HttpClientHelper instance = new HttpClientHelper();

    public static HttpClientHelper Instance()
    {
        return instance;
    }

    public string Post(string url, byte[] body)
    {
        // A new WebClient is made for each call and disposed once the reply is read. A failed
        // request throws to the caller.
        using (WebClient client = new WebClient())
        {
            return Encoding.UTF8.GetString(client.UploadData(url, body));
        }
    }
}
