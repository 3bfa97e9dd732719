// Stands in for the game's time server: a local HTTP listener answering GET <path>?t=… with the current UTC ticks.
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;

public sealed class TimeServer : IDisposable
{
    private readonly HttpListener listener = new HttpListener();

    /// <summary>Added to the machine's clock in every answer, for a server whose clock differs.</summary>
    public long OffsetTicks;

    /// <summary>Listens at url, else at GameSettings' default TimeServiceUrl.</summary>
    public TimeServer(string url = null)
    {
        listener.Prefixes.Add((url ?? new GameSettings().TimeServiceUrl).TrimEnd('/') + "/");
        listener.Start();
        Task.Run(Serve);
    }

    private async Task Serve()
    {
        while (true) {
            HttpListenerContext context;
            try {
                context = await listener.GetContextAsync();
            } catch (Exception) {
                return;
            }
            byte[] body = Encoding.ASCII.GetBytes((DateTime.UtcNow.Ticks + OffsetTicks).ToString());
            context.Response.ContentType = "text/plain";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        listener.Close();
    }
}
