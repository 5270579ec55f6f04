// Stand-in for the AFIP SDK API that AfipAuthService, AfipBillingService, AfipConsultService and
// AfipPadronService call (POST afip/auth and afip/requests, JSON): it issues a ticket (token and
// sign) per CUIT and service, numbers and authorises vouchers per CUIT, point of sale and voucher
// type with a CAE and its due date, keeps them under data/afip, and answers the taxpayer registry
// (ws_sr_padron_a13, getPersona) from padron.json beside it. Testing ("dev") and production
// ("prod") are apart, as AFIP's are: a ticket serves only its environment, and each keeps its own
// vouchers.
using System.Security.Cryptography;
using System.Text.Json.Nodes;

static class AfipSdk
{
    record Ticket(string Sign, string Cuit, string Service, string Env, DateTime Expires);

    static readonly Dictionary<string, Ticket> tickets = new();
    static readonly object gate = new();

    public static void Map(WebApplication app, string data, string accessToken)
    {
        var padron = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "padron.json")))!.AsArray();
        string folder = Path.Combine(data, "afip");
        Directory.CreateDirectory(folder);
        var refused = Results.Json(new { message = "Access token inválido" }, statusCode: 401);

        app.MapPost("/afip/auth", async (HttpRequest req) =>
        {
            if (req.Headers.Authorization != "Bearer " + accessToken) return refused;
            var body = await JsonNode.ParseAsync(req.Body);
            string cuit = (string?)body?["tax_id"] ?? "", service = (string?)body?["service"] ?? "", env = (string?)body?["environment"] ?? "dev";
            if (!IsCuit(cuit)) return Results.Json(new { message = "CUIT inválido: " + cuit }, statusCode: 400);
            // Only wsfe and ws_sr_padron_a13 get a ticket in this stub, and any other service is
            // refused with 400, whereas the AFIP SDK issues tickets for other AFIP web services as
            // well.
            if (service is not ("wsfe" or "ws_sr_padron_a13")) return Results.Json(new { message = "Servicio desconocido: " + service }, statusCode: 400);
            string token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(48));
            var ticket = new Ticket(Convert.ToBase64String(RandomNumberGenerator.GetBytes(24)), cuit, service, env, DateTime.Now.AddHours(12));
            lock (gate) tickets[token] = ticket;
            return Results.Json(new { token, sign = ticket.Sign, expiration = ticket.Expires.ToString("s") });
        });

        app.MapPost("/afip/requests", async (HttpRequest req) =>
        {
            if (req.Headers.Authorization != "Bearer " + accessToken) return refused;
            var body = (await JsonNode.ParseAsync(req.Body))!;
            string method = (string?)body["method"] ?? "", env = (string?)body["environment"] ?? "dev";

            if ((string?)body["wsid"] == "ws_sr_padron_a13" && method == "getPersona")
            {
                var p = body["params"]!;
                if (!Valid((string?)p["TOKEN"], (string?)p["SIGN"], p["cuitRepresentada"]?.ToString(), "ws_sr_padron_a13", env))
                    return Results.Json(new { error = "Token o firma inválidos para el CUIT representado" });
                string id = p["idPersona"]?.ToString() ?? "";
                var persona = padron.FirstOrDefault(x => x!["idPersona"]!.ToString() == id);
                return persona == null
                    ? Results.Json(new { error = "No existe persona con ese Id: " + id })
                    : Results.Json(new JsonObject { ["persona"] = persona.DeepClone() });
            }
            if ((string?)body["wsid"] != "wsfe" || method is not ("FECompUltimoAutorizado" or "FECompConsultar" or "FECAESolicitar"))
                return Results.Json(new { message = $"Método desconocido: {body["wsid"]}/{method}" }, statusCode: 400);

            var prm = body["params"]!;
            var auth = prm["Auth"]!;
            string cuit = auth["Cuit"]!.ToString();
            if (!Valid((string?)auth["Token"], (string?)auth["Sign"], cuit, "wsfe", env))
                return Results.Json(new JsonObject { [method + "Result"] = Errors(600, "ValidacionDeToken: token o firma inválidos para el CUIT") });

            lock (gate)
            {
                string file = Path.Combine(folder, cuit + (env == "prod" ? ".prod.json" : ".json"));
                var vouchers = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file))!.AsArray() : new JsonArray();
                long Last(int pto, int tipo) => vouchers.Where(v => (int)v!["PtoVta"]! == pto && (int)v!["CbteTipo"]! == tipo)
                    .Select(v => (long)v!["CbteDesde"]!).DefaultIfEmpty(0).Max();

                if (method == "FECompUltimoAutorizado")
                {
                    int pto = (int)prm["PtoVta"]!, tipo = (int)prm["CbteTipo"]!;
                    return Results.Json(new JsonObject { ["FECompUltimoAutorizadoResult"] = new JsonObject { ["PtoVta"] = pto, ["CbteTipo"] = tipo, ["CbteNro"] = Last(pto, tipo) } });
                }
                if (method == "FECompConsultar")
                {
                    var q = prm["FeCompConsReq"]!;
                    var found = vouchers.FirstOrDefault(v => (int)v!["PtoVta"]! == (int)q["PtoVta"]! && (int)v!["CbteTipo"]! == (int)q["CbteTipo"]! && (long)v!["CbteDesde"]! == (long)q["CbteNro"]!);
                    return Results.Json(new JsonObject { ["FECompConsultarResult"] = found == null
                        ? Errors(602, "No existen datos en nuestros registros para los parametros ingresados.")
                        : new JsonObject { ["ResultGet"] = found.DeepClone() } });
                }

                // FECAESolicitar: each detail must carry the next number and add up; it then gets a CAE.
                var cab = prm["FeCAEReq"]!["FeCabReq"]!;
                int ptoVta = (int)cab["PtoVta"]!, cbteTipo = (int)cab["CbteTipo"]!;
                long next = Last(ptoVta, cbteTipo) + 1;
                var detalles = new JsonArray();
                foreach (var d in prm["FeCAEReq"]!["FeDetReq"]!["FECAEDetRequest"]!.AsArray())
                {
                    var r = new JsonObject();
                    foreach (var k in new[] { "Concepto", "DocTipo", "DocNro", "CbteDesde", "CbteHasta", "CbteFch" }) r[k] = d![k]?.DeepClone();
                    double suma = new[] { "ImpTotConc", "ImpNeto", "ImpOpEx", "ImpTrib", "ImpIVA" }.Sum(k => (double?)d![k] ?? 0);
                    // Only the voucher number is checked here, although the message for 10016 also
                    // names the date: CbteFch is copied and used for the CAE due date but never
                    // compared with today, whereas AFIP also rejects under this code a voucher
                    // date outside its allowed range. The only other check is the total against
                    // the five amounts; AFIP validates many more fields, such as the IVA detail
                    // against ImpIVA.
                    var (code, msg) = (long)d!["CbteDesde"]! != next || (long)d["CbteHasta"]! != next
                        ? (10016, $"El numero o fecha del comprobante no se corresponde con el proximo a autorizar ({next}). Consultar metodo FECompUltimoAutorizado.")
                        : Math.Abs((double)d["ImpTotal"]! - suma) > 0.01
                            ? (10048, "El campo 'Importe Total' ImpTotal, debe ser igual a la suma de ImpTotConc + ImpNeto + ImpOpEx + ImpTrib + ImpIVA.")
                            : (0, "");
                    if (code != 0)
                    {
                        r["Resultado"] = "R"; r["CAE"] = ""; r["CAEFchVto"] = "";
                        r["Observaciones"] = new JsonObject { ["Obs"] = new JsonArray(new JsonObject { ["Code"] = code, ["Msg"] = msg }) };
                    }
                    else
                    {
                        string cae = Random.Shared.NextInt64(10_000_000_000_000, 100_000_000_000_000).ToString();
                        string vto = DateTime.ParseExact((string)d["CbteFch"]!, "yyyyMMdd", null).AddDays(10).ToString("yyyyMMdd");
                        var v = d.DeepClone().AsObject();
                        v["PtoVta"] = ptoVta; v["CbteTipo"] = cbteTipo; v["Resultado"] = "A";
                        v["CodAutorizacion"] = cae; v["EmisionTipo"] = "CAE"; v["FchVto"] = vto; v["FchProceso"] = DateTime.Now.ToString("yyyyMMddHHmmss");
                        vouchers.Add(v);
                        next++;
                        r["Resultado"] = "A"; r["CAE"] = cae; r["CAEFchVto"] = vto;
                    }
                    detalles.Add(r);
                }
                File.WriteAllText(file, vouchers.ToJsonString());
                return Results.Json(new JsonObject { ["FECAESolicitarResult"] = new JsonObject
                {
                    ["FeCabResp"] = new JsonObject { ["Cuit"] = long.Parse(cuit), ["PtoVta"] = ptoVta, ["CbteTipo"] = cbteTipo, ["FchProceso"] = DateTime.Now.ToString("yyyyMMddHHmmss"), ["CantReg"] = detalles.Count,
                        ["Resultado"] = detalles.All(x => (string)x!["Resultado"]! == "A") ? "A" : detalles.Any(x => (string)x!["Resultado"]! == "A") ? "P" : "R" },
                    ["FeDetResp"] = new JsonObject { ["FECAEDetResponse"] = detalles }
                } });
            }
        });
    }

    static bool Valid(string? token, string? sign, string? cuit, string service, string env)
    {
        lock (gate)
            return token != null && tickets.TryGetValue(token, out var t) && t.Sign == sign && t.Cuit == cuit && t.Service == service && t.Env == env && t.Expires > DateTime.Now;
    }

    static JsonObject Errors(int code, string msg) => new() { ["Errors"] = new JsonObject { ["Err"] = new JsonArray(new JsonObject { ["Code"] = code, ["Msg"] = msg }) } };

    // A CUIT is 11 digits whose last one is the check digit over the first ten.
    static bool IsCuit(string cuit)
    {
        if (cuit.Length != 11 || !cuit.All(char.IsDigit)) return false;
        int[] w = { 5, 4, 3, 2, 7, 6, 5, 4, 3, 2 };
        int dv = 11 - w.Select((x, i) => x * (cuit[i] - '0')).Sum() % 11;
        return (dv == 11 ? 0 : dv) == cuit[10] - '0';
    }
}
