using System;
using System.Net;
using System.Text;
using System.Threading;

/// <summary>
/// The HTTP server of the Moneylender API: an HttpListener on a port of every address, whose
/// worker threads hand each request to the callback and send back the text it returns as HTML,
/// JSON or plain text.
/// </summary>
public class ApiHttpServer
{
    public delegate string ApiRequestCallback(HttpListenerRequest request);

    private readonly int workers;
    private ApiRequestCallback callback;
    private HttpListener listener;

    /// <summary>
    /// The server answers that many requests at once.
    /// </summary>
    public ApiHttpServer(int workers)
    {
        this.workers = workers;
    }

    /// <summary>
    /// Sets the callback that answers the requests.
    /// </summary>
    public void SetRequestCallback(ApiRequestCallback requestCallback)
    {
        callback = requestCallback;
    }

    /// <summary>
    /// Starts listening on the port.
    /// </summary>
    public void StartListening(int port)
    {
        listener = new HttpListener();
        listener.Prefixes.Add("http://+:" + port + "/");
        listener.Start();
        for (int i = 0; i < workers; i++)
            new Thread(Serve) { IsBackground = true, Name = "Moneylender API " + port }.Start(listener);
    }

    /// <summary>
    /// Stops listening.
    /// </summary>
    public void StopListening()
    {
        listener.Close();
    }

    private void Serve(object state)
    {
        var served = (HttpListener)state;
        while (served.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = served.GetContext();
            }
            catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
            {
                return;
            }

            string text;
            try
            {
                text = callback(context.Request) ?? "";
            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 500;
                text = ex.Message;
            }
            string start = text.TrimStart();
            context.Response.ContentType = (start.StartsWith("<") ? "text/html" : start.StartsWith("{") || start.StartsWith("[") ? "application/json" : "text/plain") + "; charset=utf-8";
            byte[] body = Encoding.UTF8.GetBytes(text);
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
