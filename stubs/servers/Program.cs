// Stand-in servers for the vendor web services that 005 (corp services) calls and that can't be had
// here: the licence server (SOAP activation7/activation6/Registration and the REST licence lookup),
// which always refuses; the product-info REST endpoint and the promo service, which answer from
// data/products.json and data/promo.json, and the download link that the product info names, which
// serves data/setup.sh as the setup; and the feedback services (reportissue and reportissue2),
// which accept a report, write what they received to RECEIVED_DIR (one JSON file a report, named by
// case id) and answer with that case id. HTTPS on 127.0.0.1 and ::1 port 443
// with the certificate that start-servers.sh makes (STUB_CERT / STUB_KEY).
using System.Text.Json;
using System.Xml.Linq;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.ConfigureKestrel(k => k.ListenLocalhost(443, o => o.UseHttps(
    System.Security.Cryptography.X509Certificates.X509Certificate2.CreateFromPemFile(
        Environment.GetEnvironmentVariable("STUB_CERT"), Environment.GetEnvironmentVariable("STUB_KEY")))));
var app = builder.Build();

var dataDir = Path.Combine(AppContext.BaseDirectory, "data");
var receivedDir = Environment.GetEnvironmentVariable("RECEIVED_DIR") ?? "/tmp/galrolio-stubs/received";
Directory.CreateDirectory(receivedDir);
var products = JsonDocument.Parse(File.ReadAllText(Path.Combine(dataDir, "products.json"))).RootElement;
var promo = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(Path.Combine(dataDir, "promo.json")));
var caseLock = new object();

// Licence server: a licence key is never found.
app.MapGet("/api/licenses/product/{key?}", () => Results.NotFound());
app.MapGet("/api/products/{id}/{alias}/{key}", () => Results.NotFound());
app.MapGet("/api/products/{id}/{alias}", (string id, string alias) =>
{
    foreach (var p in products.EnumerateArray())
    {
        if (string.Equals(p.GetProperty("productID").GetString(), id, StringComparison.OrdinalIgnoreCase)
            && string.Equals(p.GetProperty("alias").GetString(), alias, StringComparison.OrdinalIgnoreCase))
        {
            return Results.Json(p);
        }
    }
    return Results.NotFound();
});

// The release's download: the stand-in setup.
app.MapGet("/galrolio/download", () => Results.File(Path.Combine(dataDir, "setup.sh"), "application/octet-stream"));

// Error codes the client reads as a refusal: 16 = licence key does not exist, 1 = refused (trial
// or free licence already requested).
const int KeyDoesNotExist = 16, Refused = 1;

app.MapPost("/{**path}", async (HttpRequest request) =>
{
    var envelope = await XDocument.LoadAsync(request.Body, LoadOptions.None, CancellationToken.None);
    var call = envelope.Root.Elements().First(e => e.Name.LocalName == "Body").Elements().First();
    XNamespace ns = call.Name.Namespace;
    string op = call.Name.LocalName;
    string Arg(string name) => call.Descendants().FirstOrDefault(e => e.Name.LocalName == name)?.Value;
    var answer = new XElement(ns + (op + "Response"));
    switch (op)
    {
        case "ActivateLicense":
        case "ReleaseLicenseActivation":
            answer.Add(new XElement(ns + "errorCode", KeyDoesNotExist));
            break;
        case "RequestTrial":
        case "RequestFreeware":
        case "RequestFreewareOp":
            answer.Add(new XElement(ns + "errorCode", Refused));
            break;
        case "RegisterProduct2":
            answer.Add(new XElement(ns + "RegisterProduct2Result", false), new XElement(ns + "message", "Registration is refused."));
            break;
        case "GetPromoLineTextV2":
        case "GetPromoLineTextByPositionV2":
        {
            var lines = promo.GetValueOrDefault(Arg("alias") ?? string.Empty, Array.Empty<string>());
            int pos = int.TryParse(Arg("pos"), out var p) ? p : 0;
            pos = lines.Length == 0 ? 0 : ((pos % lines.Length) + lines.Length) % lines.Length;
            answer.Add(new XElement(ns + (op + "Result"), lines.Length == 0 ? string.Empty : lines[pos]), new XElement(ns + "pos", pos));
            break;
        }
        case "SubmitNotRegistered5":
            answer.Add(new XElement(ns + "SubmitNotRegistered5Result", true), new XElement(ns + "supportCaseID", Keep(op, call)));
            break;
        case "ReportIssue":
        {
            // The client reads the result's fields in the namespace of its ReportIssueSubmitResponse type.
            XNamespace t = "http://mbs.torbero.com/v2";
            answer.Add(new XElement(ns + "ReportIssueResult", new XElement(t + "Result", true), new XElement(t + "SupportCaseId", Keep(op, call))));
            break;
        }
        case "ReportIssueSTS":
        case "ReportIssueEmail":
        {
            // Their result types are in this namespace; the email call gives back only the result.
            XNamespace t = "http://mbs.backupvendor.example/v2";
            var result = new XElement(ns + (op + "Result"), new XElement(t + "Result", true));
            if (op == "ReportIssueSTS") result.Add(new XElement(t + "SupportCaseId", Keep(op, call)));
            else Keep(op, call);
            answer.Add(result);
            break;
        }
        default:
            return Results.Text(Fault($"{op} is not served here"), "text/xml; charset=utf-8", statusCode: 500);
    }
    XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
    return Results.Text(new XDocument(new XElement(soap + "Envelope", new XElement(soap + "Body", answer))).ToString(SaveOptions.DisableFormatting),
        "text/xml; charset=utf-8");
});

app.Run();

// Writes the call's fields (by local name) to RECEIVED_DIR and gives the new case id.
int Keep(string op, XElement call)
{
    lock (caseLock)
    {
        int caseId = Directory.GetFiles(receivedDir, "*.json").Length + 1;
        var fields = call.Descendants().Where(e => !e.HasElements).GroupBy(e => e.Name.LocalName).ToDictionary(g => g.Key, g => g.First().Value);
        fields["operation"] = op;
        File.WriteAllText(Path.Combine(receivedDir, $"{caseId}.json"), JsonSerializer.Serialize(fields));
        return caseId;
    }
}

static string Fault(string text)
{
    XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
    return new XDocument(new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap), new XElement(soap + "Body",
        new XElement(soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", text))))).ToString();
}
