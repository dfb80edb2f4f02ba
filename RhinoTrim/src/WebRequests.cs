/*
 * Opens a link by starting a process and fetches or posts data over HTTP through one shared
 * HttpClient. The HTTP helpers catch every exception and return null, so callers must treat null
 * as a failure rather than as a response.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

internal static class WebRequests
{
    /// <summary>
    /// 跨平台打开外部链接的帮助方法。
    /// </summary>
    internal static void OpenUrl(string url)
    {
        // Any exception from the first attempt triggers a platform-specific retry. On platforms
        // other than Windows and macOS the failure is dropped silently, and an exception thrown by
        // the retry itself is not caught.
        try
        {
            // 最通用，适用于大多数 .NET App
            Process.Start(url);
        }
        catch
        {
            // 如果出异常，针对不同系统进行备用处理
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                url = url.Replace(StringTable.gyy(57953), StringTable.gyy(57955)); // Windows 下 URL 需要转义
                Process.Start(new ProcessStartInfo(StringTable.gyy(57982), StringTable.gyy(57978) + url)
                {
                    CreateNoWindow = true
                });
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                Process.Start(StringTable.gyy(57868), url);
            }
        }
    }

    /// <summary>
    /// Shared by both HTTP helpers, so the five-second timeout applies to every request; a slower
    /// request throws and comes back as null.
    /// </summary>
    static readonly HttpClient Client = new HttpClient() { Timeout = TimeSpan.FromSeconds(5) };

    /// <summary>
    /// 异步HTTP/GET请求并获取返回的字符串
    /// </summary>
    internal static async Task<string> FetchTextAsync(string url)
    {
        // This sets a process-wide static, so it affects every later connection made through
        // ServicePointManager, not only this request.
        ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
        try
        {
            // A non-success status makes GetStringAsync throw, which also ends in null.
            // ConfigureAwait(false) lets the rest of the method run without returning to the
            // caller's synchronization context.
            return await Client.GetStringAsync(url).ConfigureAwait(false);
        }
        catch (Exception)
        {
            return null;
        }
    }


    /// <summary>
    /// HTTP/POST 异步请求并返回对象
    /// </summary>
    internal static async Task<object> PostJsonAsync(string url, object postData)
    {
        try
        {
            var content = new StringContent(JsonConvert.SerializeObject(postData), Encoding.UTF8, StringTable.gyy(57865));
            var response = await Client.PostAsync(url, content).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                var responseString = await response.Content.ReadAsStringAsync();
                // Without a target type, Json.NET returns JSON objects and arrays as JObject and
                // JArray values.
                return JsonConvert.DeserializeObject(responseString);
            }
        }
        catch (Exception)
        {
        }
        return null;
    }
}
