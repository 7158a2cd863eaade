using UnityEngine;

/// <summary>
/// Downloads from the web for the configs kept on the web server.
/// </summary>
public class WwwLoaderMgr : MonoBehaviour
{
    /// <summary>
    /// Waits for the whole download. Returns null on failure, with the HTTP status (or -1 when
    /// no answer came) in errCode; errCode is 0 on success.
    /// </summary>
    public byte[] DownLoadByte(string url, out int errCode)
    {
        try
        {
            using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
            using (System.Net.Http.HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult())
            {
                if (!response.IsSuccessStatusCode)
                {
                    errCode = (int)response.StatusCode;
                    return null;
                }
                errCode = 0;
                return response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
            }
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("[WwwLoaderMgr]: " + url + " " + e.Message);
            errCode = -1;
            return null;
        }
    }
}
