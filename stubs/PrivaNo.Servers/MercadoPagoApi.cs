// Stand-in for MercadoPago's REST API as MercadoPagoService calls it: the account behind the access
// token (users/me), its stores, its points of sale with their fixed QR image, and the orders put on
// a fixed QR. A billing service: an order stays unpaid, since nobody pays here. Kept in
// data/mercadopago.json.
using System.Text.Json.Nodes;
using QRCoder;

static class MercadoPagoApi
{
    public static void Map(WebApplication app, string data, string accessToken, long userId)
    {
        string file = Path.Combine(data, "mercadopago.json");
        var gate = new object();
        JsonObject Load() => File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file))!.AsObject()
            : new JsonObject { ["next_id"] = 1L, ["stores"] = new JsonArray(), ["pos"] = new JsonArray() };
        long NewId(JsonObject s) { long id = (long)s["next_id"]!; s["next_id"] = id + 1; return id; }
        static object Page(IEnumerable<JsonNode?> results, int limit)
        {
            // Paging here ignores any offset, always reports offset 0, and gives as total the
            // number of results on this page after the limit, whereas MercadoPago's paging.total
            // counts every match and an offset pages through them.
            var list = results.Take(limit).Select(x => x!.DeepClone()).ToArray();
            return new { paging = new { total = list.Length, offset = 0, limit }, results = new JsonArray(list) };
        }
        static IResult Error(int status, string message) => Results.Json(new { message, error = status switch { 403 => "forbidden", 404 => "not_found", _ => "bad_request" }, status }, statusCode: status);
        IResult? WrongUser(long uid) => uid == userId ? null : Error(403, "the collector does not belong to the access token");

        // The fixed QR image of a POS, as its qr.image URL points at; it needs no token, like a picture link.
        app.MapGet("/mp/qr/{externalId}.png", (string externalId, HttpRequest req) =>
        {
            lock (gate)
                if (!Load()["pos"]!.AsArray().Any(p => (string?)p!["external_id"] == externalId)) return Results.NotFound();
            string order = $"{req.Scheme}://{req.Host}/mp/instore/qr/seller/collectors/{userId}/pos/{externalId}/orders";
            return Results.File(new PngByteQRCode(new QRCodeGenerator().CreateQrCode(order, QRCodeGenerator.ECCLevel.M)).GetGraphic(10), "image/png");
        });

        var mp = app.MapGroup("/mp").AddEndpointFilter(async (ctx, next) =>
            ctx.HttpContext.Request.Headers.Authorization == "Bearer " + accessToken ? await next(ctx)
                : Results.Json(new { message = "invalid access token", error = "unauthorized", status = 401 }, statusCode: 401));

        // This stub's users/me answers only id, a made-up nickname and site_id, whatever the
        // account; MercadoPago returns many more fields for the account behind the token.
        mp.MapGet("/users/me", () => Results.Json(new { id = userId, nickname = "TESTUSER" + userId, site_id = "MLA" }));

        mp.MapGet("/users/{uid}/stores/search", (long uid, string? external_id) =>
        {
            lock (gate)
                return WrongUser(uid) ?? Results.Json(Page(Load()["stores"]!.AsArray().Where(s => external_id == null || (string?)s!["external_id"] == external_id), 50));
        });

        mp.MapPost("/users/{uid}/stores", async (long uid, HttpRequest req) =>
        {
            var store = (await JsonNode.ParseAsync(req.Body))!.AsObject();
            lock (gate)
            {
                var s = Load();
                if (WrongUser(uid) is { } wrong) return wrong;
                if (string.IsNullOrEmpty((string?)store["name"]) || store["location"] == null) return Error(400, "name and location are required");
                if (s["stores"]!.AsArray().Any(x => store["external_id"] != null && (string?)x!["external_id"] == (string?)store["external_id"]))
                    return Error(400, "external_id already in use");
                store["id"] = NewId(s).ToString();
                store["date_creation"] = DateTime.UtcNow.ToString("o");
                s["stores"]!.AsArray().Add(store.DeepClone());
                File.WriteAllText(file, s.ToJsonString());
                return Results.Json(store);
            }
        });

        mp.MapGet("/pos", (string? external_id, int? limit) =>
        {
            lock (gate)
                return Results.Json(Page(Load()["pos"]!.AsArray().Where(p => external_id == null || (string?)p!["external_id"] == external_id), limit ?? 50));
        });

        mp.MapPost("/pos", async (HttpRequest req) =>
        {
            var pos = (await JsonNode.ParseAsync(req.Body))!.AsObject();
            string ext = (string?)pos["external_id"] ?? "";
            lock (gate)
            {
                var s = Load();
                if (string.IsNullOrEmpty((string?)pos["name"]) || ext.Length == 0 || !ext.All(char.IsLetterOrDigit))
                    return Error(400, "name and an alphanumeric external_id are required");
                if (!s["stores"]!.AsArray().Any(x => x!["id"]!.ToString() == pos["store_id"]?.ToString())) return Error(400, "store_id not found");
                if (s["pos"]!.AsArray().Any(x => (string?)x!["external_id"] == ext)) return Error(400, "external_id already in use");
                pos["id"] = NewId(s);
                pos["qr"] = new JsonObject { ["image"] = $"{req.Scheme}://{req.Host}/mp/qr/{ext}.png" };
                pos["date_created"] = DateTime.UtcNow.ToString("o");
                s["pos"]!.AsArray().Add(pos.DeepClone());
                File.WriteAllText(file, s.ToJsonString());
                return Results.Json(pos);
            }
        });

        // An order on a fixed QR replaces the pending one; it must add up. Nobody pays it here.
        mp.MapPut("/instore/qr/seller/collectors/{uid}/pos/{ext}/orders", async (long uid, string ext, HttpRequest req) =>
        {
            var order = (await JsonNode.ParseAsync(req.Body))!.AsObject();
            lock (gate)
            {
                var s = Load();
                if (WrongUser(uid) is { } wrong) return wrong;
                var pos = s["pos"]!.AsArray().FirstOrDefault(p => (string?)p!["external_id"] == ext);
                if (pos == null) return Error(404, "point of sale not found");
                var items = order["items"]?.AsArray() ?? new JsonArray();
                decimal total = (decimal?)order["total_amount"] ?? 0;
                if (items.Count == 0 || total <= 0 || items.Sum(i => (decimal)i!["unit_price"]! * (decimal)i["quantity"]!) != total)
                    return Error(400, "total_amount must be positive and equal the sum of the items");
                pos["order"] = order.DeepClone();
                File.WriteAllText(file, s.ToJsonString());
                return Results.NoContent();
            }
        });

        mp.MapGet("/instore/qr/seller/collectors/{uid}/pos/{ext}/orders", (long uid, string ext) =>
        {
            lock (gate)
            {
                var order = Load()["pos"]!.AsArray().FirstOrDefault(p => (string?)p!["external_id"] == ext)?["order"];
                return WrongUser(uid) ?? (order == null ? Error(404, "no pending order") : Results.Json(order.DeepClone()));
            }
        });
    }
}
