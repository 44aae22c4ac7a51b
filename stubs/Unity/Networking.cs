// Stand-in for UnityEngine.Networking (UnityWebRequest and its handlers): really sends HTTP through HttpClient
// (Google's Gemini host goes to GEMINI_HOST when set), reads file:// addresses from disk, and hands back an AsyncOperation
// already done with the answer. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        internal byte[] dados;
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { dados = data; }
    }

    public class DownloadHandler
    {
        internal byte[] dados;
        public string text => dados == null ? "" : Encoding.UTF8.GetString(dados);
        internal virtual void Receber(byte[] data) => dados = data;
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly AudioType _tipo;
        AudioClip _clip;
        /// <summary>
        /// compressed and streamAudio are only stored here and do not change how the clip is
        /// decoded; in Unity they decide whether the clip stays compressed in memory and whether it
        /// plays while it downloads.
        /// </summary>
        public bool compressed { get; set; }
        public bool streamAudio { get; set; }

        public DownloadHandlerAudioClip(AudioType audioType) { _tipo = audioType; }

        internal override void Receber(byte[] data)
        {
            base.Receber(data);
            _clip = AudioClip.Decode(data, _tipo);
        }

        public static AudioClip GetContent(UnityWebRequest www) => (www?.downloadHandler as DownloadHandlerAudioClip)?._clip;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
            => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAudioClip(audioType) };
    }

    public class UnityWebRequest : IDisposable
    {
        // ProtocolError: an HTTP answer of 400 or more.
        public enum Result { Success = 1, ConnectionError, ProtocolError }

        static readonly HttpClient s_http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        readonly string _url, _metodo;
        readonly Dictionary<string, string> _cabecalhos = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public int timeout { get; set; }   // seconds, 0 = none
        public long responseCode { get; private set; }
        public Result result { get; private set; }
        public string error { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            _url = url;
            _metodo = method;
        }

        public void SetRequestHeader(string name, string value) => _cabecalhos[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Done before it returns: the host's frames don't follow the wall clock, so a request takes no game time.
            try { Task.Run(Enviar).Wait(); }
            catch (AggregateException e)
            {
                Terminar(Result.ConnectionError, e.InnerException is OperationCanceledException ? "Request timeout" : "Cannot connect to destination host");
            }
            return new UnityWebRequestAsyncOperation();
        }

        void Terminar(Result r, string erro)
        {
            result = r;
            error = erro;
        }

        async Task Enviar()
        {
            string arquivo = Arquivo(_url);
            if (arquivo != null)
            {
                if (!File.Exists(arquivo))
                {
                    Terminar(Result.ConnectionError, "Cannot connect to destination host");
                    return;
                }
                downloadHandler?.Receber(File.ReadAllBytes(arquivo));
                Terminar(Result.Success, null);
                return;
            }
            // GEMINI_HOST set: Google's Gemini host is replaced by that address (the Gemini stand-in, stubs/Gemini).
            const string google = "https://generativelanguage.googleapis.com";
            string host = Environment.GetEnvironmentVariable(ServidorGemini.Variavel), url = _url;
            if (!string.IsNullOrEmpty(host) && url.StartsWith(google + "/")) url = host.TrimEnd('/') + url.Substring(google.Length);
            using var pedido = new HttpRequestMessage(new HttpMethod(_metodo), url);
            if (uploadHandler?.dados != null) pedido.Content = new ByteArrayContent(uploadHandler.dados);
            foreach (var c in _cabecalhos)
            {
                if (c.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    if (pedido.Content != null) pedido.Content.Headers.TryAddWithoutValidation(c.Key, c.Value);
                }
                else pedido.Headers.TryAddWithoutValidation(c.Key, c.Value);
            }
            using var prazo = new CancellationTokenSource();
            if (timeout > 0) prazo.CancelAfter(TimeSpan.FromSeconds(timeout));
            using HttpResponseMessage resposta = await s_http.SendAsync(pedido, prazo.Token);
            byte[] corpo = await resposta.Content.ReadAsByteArrayAsync();
            responseCode = (long)resposta.StatusCode;
            downloadHandler?.Receber(corpo);
            if (responseCode >= 400) Terminar(Result.ProtocolError, "HTTP/1.1 " + responseCode + " " + resposta.ReasonPhrase);
            else Terminar(Result.Success, null);
        }

        // Local path of a file:// address ("C:/..." on Windows); null for anything else.
        static string Arquivo(string url)
        {
            if (!url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) return null;
            string p = url.Substring(5).TrimStart('/');
            return p.Length > 1 && p[1] == ':' ? p : "/" + p;
        }

        /// <summary>
        /// Dispose does nothing here; Unity's releases the request and, by default, its upload and
        /// download handlers.
        /// </summary>
        public void Dispose() { }
    }
}
