// Stand-in for the anonymization service that part 002 calls (POST {address}/AnagraficaAnonym/GetListaPazienti).
// The real service holds the patients' demographic data apart from the clinical record; this one holds its
// own small patient list, read from a JSON file at start, and really filters it by each request.
//
// Usage: dotnet AnagraficaAnonym.dll <port> <token> <patients.json>
//   patients.json: [{"IdAna":1,"Cognome":"Rossi","Nome":"Mario","Sesso":"M","DDN":"1950-03-04","CodFiscale":"…","IdCentro":1}, …]
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{args[0]}/");
string token = args[1];
JsonArray patients = JsonNode.Parse(File.ReadAllText(args[2])).AsArray();
listener.Start();
Console.WriteLine($"Anonymization service stand-in on 127.0.0.1:{args[0]} with {patients.Count} patients");

while (true)
{
    HttpListenerContext context = listener.GetContext();
    string reply;
    int status = 200;
    try
    {
        if (context.Request.HttpMethod != "POST" || !context.Request.Url.AbsolutePath.Equals("/AnagraficaAnonym/GetListaPazienti", StringComparison.OrdinalIgnoreCase))
        {
            status = 404;
            reply = "Not found";
        }
        else
        {
            using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
            reply = Search(JsonNode.Parse(reader.ReadToEnd())["_Model"]).ToJsonString();
        }
    }
    catch (Exception ex)
    {
        reply = Result(null, "Richiesta non valida", ex.Message).ToJsonString();
    }
    byte[] body = Encoding.UTF8.GetBytes(reply);
    context.Response.StatusCode = status;
    context.Response.ContentType = "application/json";
    context.Response.OutputStream.Write(body);
    context.Response.Close();
}

JsonObject Search(JsonNode model)
{
    if ((string)model["Token"] != token)
        return Result(null, "Token non valido", "Il token dell'installazione non è riconosciuto");

    JsonNode input = model["InputRicerca"];
    bool like = (bool?)input["CondizioneLike"] ?? false;
    JsonArray ids = model["ListaIdAna"] as JsonArray;
    var fields = (input["CampiDaLeggere"] as JsonArray)?.Select(f => (string)f).ToList() ?? new();

    bool Matches(string value, string wanted) =>
        string.IsNullOrWhiteSpace(wanted) ||
        (value != null && (like ? value.StartsWith(wanted.Trim(), StringComparison.OrdinalIgnoreCase) : value.Equals(wanted.Trim(), StringComparison.OrdinalIgnoreCase)));

    var found = new JsonArray();
    foreach (JsonNode patient in patients)
    {
        int idAna = (int)patient["IdAna"];
        int index = ids == null ? -1 : ids.Select(i => (int)i).ToList().IndexOf(idAna);
        if (ids != null && index < 0) continue;
        if (input["IdCentro"] != null && (int?)patient["IdCentro"] != (int)input["IdCentro"]) continue;
        if (!Matches((string)patient["Cognome"], (string)input["Cognome"]) || !Matches((string)patient["Nome"], (string)input["Nome"])) continue;
        if (!string.IsNullOrWhiteSpace((string)input["CodiceFiscale"]) && !string.Equals((string)patient["CodFiscale"], ((string)input["CodiceFiscale"]).Trim(), StringComparison.OrdinalIgnoreCase)) continue;
        bool free = true;
        foreach (JsonNode campo in (input["CampiLiberi"] as JsonArray) ?? new JsonArray())
        {
            string name = ((string)campo["Key"]["Nome"]).Trim();
            string stored = patient[patients.First().AsObject().Select(p => p.Key).FirstOrDefault(k => k.Equals(name, StringComparison.OrdinalIgnoreCase)) ?? name]?.ToString();
            string wanted = campo["Value"]?.ToString();
            free &= name.Equals("DDN", StringComparison.OrdinalIgnoreCase)
                ? stored != null && DateTime.Parse(stored).Date == DateTime.Parse(wanted).Date
                : string.Equals(stored, wanted, StringComparison.OrdinalIgnoreCase);
        }
        if (!free) continue;

        var selected = new JsonObject();
        foreach (var property in patient.AsObject().Where(p => fields.Contains(p.Key)))
            selected[property.Key] = property.Value?.DeepClone();
        if (ids != null) selected["Indice"] = index;
        found.Add(selected.ToJsonString());
    }
    return new JsonObject
    {
        ["Result"] = new JsonObject { ["NumeroPazientiTrovati"] = found.Count, ["PazientiJson"] = found },
        ["Status"] = 0
    };
}

static JsonObject Result(JsonNode result, string message, string error) => new JsonObject
{
    ["Result"] = result,
    ["Status"] = 1,
    ["StatusMessage"] = message,
    // The fields of a serialized .NET exception, so that the caller can rebuild it.
    ["ThrownException"] = new JsonObject
    {
        ["ClassName"] = "System.Exception", ["Message"] = error, ["Data"] = null, ["InnerException"] = null, ["HelpURL"] = null,
        ["StackTraceString"] = null, ["RemoteStackTraceString"] = null, ["RemoteStackIndex"] = 0, ["ExceptionMethod"] = null,
        ["HResult"] = -2146233088, ["Source"] = null, ["WatsonBuckets"] = null
    }
};
