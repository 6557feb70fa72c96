// Stand-in for UnityEngine.Networking (UnityWebRequest, WWWForm) and UnityEngine.SceneManagement.
// A POST is real HTTP; the setting JUDO_WEB (unset: the server stand-in, http://127.0.0.1:5080)
// replaces the scheme and host of the code's URLs and keeps their path.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Requests here give up after 20 seconds, while a Unity UnityWebRequest has no timeout by
    /// default.
    /// </summary>
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> campos = new List<KeyValuePair<string, string>>();
        public void AddField(string nome, string valor) => campos.Add(new KeyValuePair<string, string>(nome, valor ?? ""));
        public void AddField(string nome, int valor) => AddField(nome, valor.ToString());
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task tarefa;
        public override bool isDone => tarefa.IsCompleted;
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient cliente = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        public static string Servidor => Environment.GetEnvironmentVariable("JUDO_WEB") ?? "http://127.0.0.1:5080";

        string url;
        WWWForm form;
        public Result result { get; private set; } = Result.InProgress;
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Post(string url, WWWForm form) => new UnityWebRequest { url = url, form = form };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var destino = Servidor.TrimEnd('/') + new Uri(url).PathAndQuery;
            return new UnityWebRequestAsyncOperation { tarefa = Enviar(destino) };
        }

        async Task Enviar(string destino)
        {
            try
            {
                var resposta = await cliente.PostAsync(destino, new FormUrlEncodedContent(form.campos));
                downloadHandler.text = await resposta.Content.ReadAsStringAsync();
                result = resposta.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
            }
            catch (Exception)
            {
                result = Result.ConnectionError;
            }
        }

        /// <summary>
        /// Dispose does nothing in this stub, unlike Unity, where it releases the request's native
        /// resources.
        /// </summary>
        public void Dispose() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads at the start of the next frame, with the builder that the host registered.</summary>
        public static void LoadScene(string nome) => Motor.CarregarCena(nome);
    }
}
