// Stand-in for UnityEngine.Networking: UnityWebRequest makes real HTTP GET requests with HttpClient (which honours http_proxy) on a background task.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient();

        readonly string m_Url;
        Task m_Task;
        volatile bool m_Done;

        UnityWebRequest(string url)
        {
            m_Url = url;
            downloadHandler = new DownloadHandler();
        }

        public string url => m_Url;
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation();
            operation.doneCheck = () => m_Done;
            // A second call here returns a new operation over the same fetch, whereas Unity throws
            // InvalidOperationException when a request is sent twice.
            if (m_Task == null) m_Task = Task.Run(Fetch);
            return operation;
        }

        async Task Fetch()
        {
            try
            {
                using (HttpResponseMessage response = await s_Client.GetAsync(m_Url))
                {
                    downloadHandler.text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                        error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            finally
            {
                m_Done = true;
            }
        }

        /// <summary>
        /// Dispose does nothing here, so a fetch already started keeps running; Unity's Dispose
        /// releases the request's resources.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }
}
