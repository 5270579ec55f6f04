// Stand-in for the outside servers PrivaNo calls, which cannot be reached here, in one program on
// 127.0.0.1: the AFIP SDK API (AfipSdk.cs), MercadoPago's REST API (MercadoPagoApi.cs), the backup
// upload endpoint and the update feed (this file). What it is sent stays under its data folder.
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
if (builder.Configuration["urls"] == null) builder.WebHost.UseUrls("http://127.0.0.1:5080");
builder.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = null);
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();

static string Setting(string name, string def) => Environment.GetEnvironmentVariable(name) is { Length: > 0 } v ? v : def;
string data = Setting("PRIVANO_SERVERS_DATA", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PrivaNo.Servers"));
Directory.CreateDirectory(data);

AfipSdk.Map(app, data, Setting("PRIVANO_SERVERS_AFIP_TOKEN", "privano-afip-token"));
MercadoPagoApi.Map(app, data, Setting("PRIVANO_SERVERS_MP_TOKEN", "TEST-privano-mp-token"), long.Parse(Setting("PRIVANO_SERVERS_MP_USER", "100200300")));

// Backup upload (BackupService): a form with the token, the machine's identifier and the file.
string backupToken = Setting("PRIVANO_SERVERS_BACKUP_TOKEN", "YOUR_BACKUP_TOKEN");
app.MapPost("/backup/upload", async (HttpRequest req) =>
{
    var form = await req.ReadFormAsync();
    if (form["token"] != backupToken) return Results.Text("Token inválido", statusCode: 403);
    string id = form["identifier"].ToString();
    var file = form.Files["backup"];
    if (file == null || file.Length == 0 || id.Length == 0 || !id.All(char.IsLetterOrDigit))
        return Results.Text("Faltan el identificador o el archivo", statusCode: 400);
    string dir = Path.Combine(data, "backups", id);
    Directory.CreateDirectory(dir);
    using (var f = File.Create(Path.Combine(dir, $"{DateTime.Now:yyyyMMdd_HHmmss_fff}_{Path.GetFileName(file.FileName)}")))
        await file.CopyToAsync(f);
    return Results.Text("OK");
});

// Update feed: the release described by releases/release.json, and its file.
string releases = Path.Combine(AppContext.BaseDirectory, "releases");
app.MapGet("/update/manifest.json", (HttpRequest req) =>
{
    var release = JsonNode.Parse(File.ReadAllText(Path.Combine(releases, "release.json")))!.AsObject();
    string file = (string)release["File"]!;
    release.Remove("File");
    release["DownloadUrl"] = $"{req.Scheme}://{req.Host}/update/files/{Uri.EscapeDataString(file)}";
    return Results.Json(release);
});
app.MapGet("/update/files/{name}", (string name) =>
{
    string path = Path.Combine(releases, Path.GetFileName(name));
    return name != "release.json" && File.Exists(path) ? Results.File(path, "application/octet-stream", name) : Results.NotFound();
});

// The address really bound (the port may be chosen by the system) goes to data/url once listening.
app.Lifetime.ApplicationStarted.Register(() => File.WriteAllText(Path.Combine(data, "url"), app.Urls.First()));
app.Run();
