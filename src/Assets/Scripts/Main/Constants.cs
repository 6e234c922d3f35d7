using System;

public static class Constants
{
    // http(s)://host[:port][/path] -> ws(s)://host[:port]/socket.io/
    public static string InferWebsocketAdd(string httpAddress)
    {
        Uri uri = new Uri(httpAddress);
        return (uri.Scheme == Uri.UriSchemeHttps ? "wss" : "ws") + "://" + uri.Authority + "/socket.io/";
    }
}
