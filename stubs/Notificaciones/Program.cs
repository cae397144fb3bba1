// Sustituto de la plataforma de notificaciones: recibe el PUT JSON de ServicioGeneracionPin.EnviarNotificacion
// ({headerRequest:{…}, message:"<JSON en texto>"}), escribe una línea JSON por mensaje en el archivo de salida
// (canal, cliente, destino, asunto, contenido, variables y el adjunto) y responde {"isValid":…,"message":…}.
// Uso: dotnet Notificaciones.dll [--port 8081] [--outbox /tmp/gpin-outbox.jsonl]
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

int puerto = 8081;
string salida = Path.Combine(Path.GetTempPath(), "gpin-outbox.jsonl");
for (int i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--port") puerto = int.Parse(args[i + 1]);
    else if (args[i] == "--outbox") salida = args[i + 1];
}

var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{puerto}/");
listener.Start();
Console.WriteLine($"Notificaciones en http://127.0.0.1:{puerto}/, salida {salida}");

while (true)
{
    HttpListenerContext contexto = await listener.GetContextAsync();
    string cuerpo;
    using (var lector = new StreamReader(contexto.Request.InputStream, Encoding.UTF8))
        cuerpo = await lector.ReadToEndAsync();

    var (valido, mensaje) = Registrar(cuerpo, salida);
    byte[] respuesta = Encoding.UTF8.GetBytes(new JsonObject { ["isValid"] = valido, ["message"] = mensaje }.ToJsonString());
    contexto.Response.ContentType = "application/json";
    contexto.Response.OutputStream.Write(respuesta);
    contexto.Response.Close();
}

static (bool, string) Registrar(string cuerpo, string salida)
{
    JsonNode mensaje;
    try
    {
        mensaje = JsonNode.Parse(JsonNode.Parse(cuerpo)?["message"]?.GetValue<string>() ?? "");
    }
    catch (Exception ex) when (ex is JsonException || ex is InvalidOperationException)
    {
        return (false, "El cuerpo no es JSON válido: " + ex.Message);
    }

    var lineas = new List<string>();
    string adjunto = (string)mensaje?["attach"]?[0]?["content"];
    int tamanoAdjunto = adjunto == null ? 0 : Convert.FromBase64String(adjunto).Length;
    foreach (JsonNode canal in mensaje?["messageBox"]?.AsArray() ?? new JsonArray())
    {
        string nombreCanal = (string)canal?["messageChannel"];
        foreach (JsonNode destino in canal?["messageBox"]?.AsArray() ?? new JsonArray())
        {
            string cliente = (string)destino?["customerId"], buzon = (string)destino?["customerBox"];
            if (string.IsNullOrWhiteSpace(nombreCanal) || string.IsNullOrWhiteSpace(buzon))
                return (false, "El mensaje no tiene canal o destino (messageChannel / customerBox)");

            lineas.Add(new JsonObject
            {
                ["channel"] = nombreCanal,
                ["customerId"] = cliente,
                ["customerBox"] = buzon,
                ["subject"] = (string)mensaje["subject"],
                ["messageContent"] = (string)mensaje["messageContent"],
                ["variableMap"] = mensaje["variableMap"]?.DeepClone(),
                ["attachment"] = adjunto,
                ["attachmentSize"] = tamanoAdjunto
            }.ToJsonString());
        }
    }
    if (lineas.Count == 0)
        return (false, "El mensaje no tiene canal o destino (messageChannel / customerBox)");

    File.AppendAllLines(salida, lineas);
    return (true, "Notificación recibida: " + lineas.Count + " mensaje(s)");
}
