// Stand-in for Unity's UnityEngine.Networking: UnityWebRequest doing real HTTP on a worker thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task tarea;
        public override bool isDone => tarea.IsCompleted;
    }

    public class UnityWebRequest : IDisposable
    {
        public string url;
        public string method;
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;
        readonly Dictionary<string, string> cabeceras = new Dictionary<string, string>();

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public void SetRequestHeader(string name, string value) => cabeceras[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest() =>
            new UnityWebRequestAsyncOperation { tarea = Task.Run(Enviar) };

        void Enviar()
        {
            string respuesta = "";
            try
            {
                var pedido = (HttpWebRequest)WebRequest.Create(url);
                pedido.Method = method;
                foreach (var c in cabeceras)
                {
                    if (c.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) pedido.ContentType = c.Value;
                    else pedido.Headers[c.Key] = c.Value;
                }
                if (uploadHandler?.data != null)
                    using (Stream cuerpo = pedido.GetRequestStream()) cuerpo.Write(uploadHandler.data, 0, uploadHandler.data.Length);
                using (WebResponse r = pedido.GetResponse()) respuesta = Leer(r);
            }
            catch (WebException ex) when (ex.Response != null) { respuesta = Leer(ex.Response); }
            catch (Exception) { }
            // A failure without an HTTP response just leaves text empty here, while Unity's
            // request also reports it through result and error.
            if (downloadHandler != null) downloadHandler.text = respuesta;
        }

        static string Leer(WebResponse r)
        {
            using (var lector = new StreamReader(r.GetResponseStream())) return lector.ReadToEnd();
        }

        /// <summary>
        /// Does nothing here, while Unity's Dispose releases the request's native resources and its
        /// handlers.
        /// </summary>
        public void Dispose() { }
    }
}
