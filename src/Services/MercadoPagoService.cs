/*
 * Connects the app to the Mercado Pago API for QR charges. The constructor picks the test or
 * production access token from Configuracion and stores it in the SDK's static MercadoPagoConfig.
 * Every later call reads that static token, whether it goes through an SDK client or a raw
 * HttpClient request with a Bearer header. Dynamic QR charges go through a payment preference.
 * Fixed QR charges need a collector user id and a POS external id, which GetMerchantUserIdAsync,
 * CreatePosAsync and GetPosExternalIdsAsync help obtain, before CreateInstoreOrderAsync places an
 * order on that POS. CheckPaymentStatusAsync then looks up payments by the same external
 * reference.
 */
using MercadoPago.Client;
using MercadoPago.Client.Payment;
using MercadoPago.Client.Preference;
using MercadoPago.Config;
using MercadoPago.Resource;
using MercadoPago.Resource.Payment;
using MercadoPago.Resource.Preference;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PrivaNo.Core.Entities;
using System.Net.Http;
using System.Text.Json;
using System.Text;


namespace PrivaNo.Services
{
    public class MercadoPagoService
    {
        /// <summary>
        /// Read from the environment on each access; when the variable is unset, the public API
        /// base is used. Only the raw HTTP calls build URLs from it, while the preference and
        /// payment SDK calls do not.
        /// </summary>
        private static string ApiUrl => Environment.GetEnvironmentVariable("PRIVANO_MP_URL") ?? "https://api.mercadopago.com";
        private readonly Configuracion _config;

        public MercadoPagoService(Configuracion config)
        {
            _config = config;
            Initialize();
        }

        /// <summary>
        /// MercadoPagoConfig.AccessToken is static, so the token set here is shared by every
        /// instance and by all calls in the process. When the chosen token is null or empty, the
        /// method returns without touching it, leaving whatever token was set before.
        /// </summary>
        private void Initialize()
        {
            // Usar Token de Test por defecto si IsProduction es false
            string token = _config.MPIsProduction ? _config.MPAccessTokenProd : _config.MPAccessTokenTest;

            if (string.IsNullOrEmpty(token))
            {
                return;
            }

            MercadoPagoConfig.AccessToken = token;
        }

        /// <summary>
        /// Creates a one-item preference tagged with externalReference and returns its InitPoint
        /// link. That item has quantity 1, currency ARS and a unit price equal to the whole amount.
        /// The window uses local time, so a preference created at 10:00 stops accepting payment at
        /// 10:15. Any failure is rethrown as a plain Exception that carries only the original
        /// message.
        /// </summary>
        public async Task<string> CreateQrPaymentAsync(decimal amount, string description, string externalReference)
        {
            try
            {
                var request = new PreferenceRequest
                {
                    Items = new List<PreferenceItemRequest>
                    {
                        new PreferenceItemRequest
                        {
                            Title = description,
                            Quantity = 1,
                            CurrencyId = "ARS",
                            UnitPrice = amount
                        }
                    },
                    ExternalReference = externalReference, // ID de venta interno
                    Expires = true,
                    ExpirationDateFrom = DateTime.Now,
                    ExpirationDateTo = DateTime.Now.AddMinutes(15) // QR válido por 15 min
                };

                var client = new PreferenceClient();
                Preference preference = await client.CreateAsync(request);

                return preference.InitPoint; // URL para generar el QR
            }
            catch (Exception ex)
            {
                throw new Exception($"Error al generar Preferencia MP: {ex.Message}");
            }
        }

        /// <summary>
        /// Searches payments by external_reference and returns the status string of the first one
        /// on the result page. Callers get either a status reported by the API, "not_found" when
        /// the search is empty, or "error" when anything throws, since every exception is swallowed
        /// here.
        /// </summary>
        public async Task<string> CheckPaymentStatusAsync(string externalReference)
        {
            try
            {
                var request = new SearchRequest
                {
                    Filters = new Dictionary<string, object>
                    {
                        { "external_reference", externalReference }
                    }
                };

                var client = new PaymentClient();
                ResultsResourcesPage<Payment> result = await client.SearchAsync(request);

                if (result.Results.Count > 0)
                {
                    return result.Results[0].Status; // approved, pending, rejected
                }

                return "not_found";
            }
            catch (Exception)
            {
                return "error";
            }
        }
        /// <summary>
        /// Places an order on a fixed QR POS with a PUT, so the amount shows when that POS's code
        /// is scanned. The user id and POS external id from configuration must both be non-empty
        /// before any request is made. The single item has quantity 1 and a unit price and total
        /// equal to the full amount, so the item total and the order total match. A non-success
        /// status throws with the status code and the response body.
        /// </summary>
        public async Task CreateInstoreOrderAsync(decimal amount, string description, string externalReference)
        {
            string userId = _config.MpUserId;
            string posId = _config.MpPosId;

            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(posId))
                throw new Exception("Debe configurar User ID y POS ID para usar QR Fijo.");

            // API: https://api.mercadopago.com/instore/qr/seller/collectors/{user_id}/pos/{external_pos_id}/orders
            var url = $"{ApiUrl}/instore/qr/seller/collectors/{userId}/pos/{posId}/orders";
            
            // Enviamos la orden con el monto total como un "item"
            var payload = new
            {
                external_reference = externalReference,
                title = description,
                description = description,
                total_amount = amount,
                notification_url = "https://www.google.com",
                items = new[]
                {
                    new 
                    {
                        sku_number = "1",
                        category = "marketplace",
                        title = description,
                        description = description,
                        unit_price = amount,
                        quantity = 1,
                        unit_measure = "unit",
                        total_amount = amount
                    }
                }
            };

            // A new HttpClient is made per call and disposed when the method ends; the Bearer
            // token is whatever MercadoPagoConfig holds at that moment.
            using var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", MercadoPagoConfig.AccessToken);

            var content = new StringContent(JsonSerializer.Serialize(payload), Encoding.UTF8, "application/json");
            var response = await httpClient.PutAsync(url, content);

            if (!response.IsSuccessStatusCode)
            {
                var errorContent = await response.Content.ReadAsStringAsync();
                throw new Exception($"Error MP Order: {response.StatusCode} - {errorContent}");
            }
        }

        /// <summary>
        /// Obtiene el User ID (Collector ID) del Cliente MP usando su Access Token.
        /// </summary>
        public async Task<long> GetMerchantUserIdAsync()
        {
            // Returns the numeric id of the account that owns the current token. GetProperty
            // throws if the response has no id field, and GetInt64 throws if it is not an integer.
            var url = ApiUrl + "/users/me";
            using var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", MercadoPagoConfig.AccessToken);

            var response = await httpClient.GetAsync(url);
            if (response.IsSuccessStatusCode)
            {
                var jsonString = await response.Content.ReadAsStringAsync();
                using var doc = JsonDocument.Parse(jsonString);
                return doc.RootElement.GetProperty("id").GetInt64();
            }
            else
            {
                throw new Exception("Error al obtener User ID: " + response.ReasonPhrase);
            }
        }

        /// <summary>
        /// Obtiene todos los IDs externos de los POS del usuario.
        /// </summary>
        public async Task<List<string>> GetPosExternalIdsAsync()
        {
            // Only one page of up to 50 POS is requested. A response without a results field
            // yields an empty list.
            var url = ApiUrl + "/pos?limit=50";
            using var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", MercadoPagoConfig.AccessToken);

            var response = await httpClient.GetAsync(url);
            if (response.IsSuccessStatusCode)
            {
                var jsonString = await response.Content.ReadAsStringAsync();
                var list = new List<string>();
                using var doc = JsonDocument.Parse(jsonString);
                
                if (doc.RootElement.TryGetProperty("results", out JsonElement results))
                {
                    foreach (var pos in results.EnumerateArray())
                    {
                        // Each entry is either "name|external_id", which callers can split on the
                        // bar, or a label marking the POS as unusable. A JSON null external_id
                        // gives null from GetString and lands in the unusable branch. Example:
                        // name "Caja 1" with external_id "C1" gives "Caja 1|C1", while the same
                        // POS with id 77 and no external_id gives "Caja 1 (ID Interno: 77) [NO
                        // APTO - Falta External ID]".
                        var name = pos.TryGetProperty("name", out var nameProp) ? nameProp.GetString() : "Sin Nombre";
                        var extIdValue = pos.TryGetProperty("external_id", out var extIdProp) ? extIdProp.GetString() : "SIN_ID";
                        var id = pos.TryGetProperty("id", out var idProp) ? idProp.GetInt64().ToString() : "0";

                        if (string.IsNullOrEmpty(extIdValue) || extIdValue == "SIN_ID")
                        {
                            list.Add($"{name} (ID Interno: {id}) [NO APTO - Falta External ID]");
                        }
                        else
                        {
                            list.Add($"{name}|{extIdValue}");
                        }
                    }
                }
                return list;
            }
            throw new Exception("Error al listar POS: " + response.ReasonPhrase);
        }

        /// <summary>
        /// Crea un nuevo POS en MP.
        /// </summary>
        public async Task<string> CreatePosAsync()
        {
            // Antes de crear POS, necesitamos User ID y una Store (Sucursal)
            long userId = await GetMerchantUserIdAsync();
            string storeId = await GetOrCreateStoreAsync(userId);

            var url = ApiUrl + "/pos";
            // Generar alfanumérico puro
            string extId = "NEXUSPOS" + Guid.NewGuid().ToString().Replace("-", "").Substring(0, 10);
            
            // extId is a prefix plus the first 10 hex characters of a dashless GUID, so it is
            // letters and digits only, and each call creates a distinct POS. The store id arrives
            // as text and is parsed back to a number, so a non-numeric id throws FormatException.
            // The result is the external_id echoed by the API, the form of id that
            // GetPosQrUrlAsync searches by.
            var payload = new
            {
                name = "NexusPOS",
                fixed_amount = true,
                store_id = long.Parse(storeId), // API usa store_id numérico
                external_id = extId,
                category = 621102
            };

            using var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", MercadoPagoConfig.AccessToken);

            var content = new StringContent(JsonSerializer.Serialize(payload), Encoding.UTF8, "application/json");
            var response = await httpClient.PostAsync(url, content);

            if (response.IsSuccessStatusCode)
            {
                var jsonString = await response.Content.ReadAsStringAsync();
                using var doc = JsonDocument.Parse(jsonString);
                return doc.RootElement.GetProperty("external_id").GetString();
            }
            
            // Si falla, intentamos mostrar el error detallado
            var errorContent = await response.Content.ReadAsStringAsync();
            throw new Exception("Error al crear POS: " + errorContent);
        }

        /// <summary>
        /// Helper para obtener o crear una sucursal obligatoria para el QR.
        /// </summary>
        private async Task<string> GetOrCreateStoreAsync(long userId)
        {
            // Resolves a store id in three steps, stopping at the first that yields one. It tries
            // a store tagged with the fixed external id, then the first store of any kind, then a
            // new default store tagged with that id, so the first step finds it next time. Failed
            // searches are not thrown; they fall through to the next step. JsonElement.ToString
            // returns a numeric id's raw text, e.g. 12345 becomes "12345".
            using var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", MercadoPagoConfig.AccessToken);

            // 1. Intentar buscar sucursal existente por external_id
            var searchUrl = $"{ApiUrl}/users/{userId}/stores/search?external_id=NEXUS_STORE_DEF";
            var searchResponse = await httpClient.GetAsync(searchUrl);
            
            if (searchResponse.IsSuccessStatusCode)
            {
                using var searchDoc = JsonDocument.Parse(await searchResponse.Content.ReadAsStringAsync());
                var searchResults = searchDoc.RootElement.GetProperty("results");
                if (searchResults.GetArrayLength() > 0)
                {
                    return searchResults[0].GetProperty("id").ToString();
                }
            }

            // 2. Si no existe, buscar cualquier sucursal (fallback por si ya cambió el external_id)
            var anySearchUrl = $"{ApiUrl}/users/{userId}/stores/search";
            var anySearchResponse = await httpClient.GetAsync(anySearchUrl);
            if (anySearchResponse.IsSuccessStatusCode)
            {
                using var searchDoc = JsonDocument.Parse(await anySearchResponse.Content.ReadAsStringAsync());
                var searchResults = searchDoc.RootElement.GetProperty("results");
                if (searchResults.GetArrayLength() > 0)
                {
                    return searchResults[0].GetProperty("id").ToString();
                }
            }

            // 3. Crear una sucursal por defecto
            var createUrl = $"{ApiUrl}/users/{userId}/stores";
            // Only the external_id of this payload is read back by the searches above.
            var storePayload = new
            {
                name = "Sucursal Principal",
                opening_hours = new
                {
                    monday = new[] { new { open = "08:00", close = "20:00" } }
                },
                location = new
                {
                    street_number = "123",
                    street_name = "Calle Principal",
                    city_name = "Ciudad",
                    state_name = "Provincia",
                    latitude = -34.6,
                    longitude = -58.4,
                    reference = "Centro"
                },
                external_id = "NEXUS_STORE_DEF"
            };

            var storeContent = new StringContent(JsonSerializer.Serialize(storePayload), Encoding.UTF8, "application/json");
            var createResponse = await httpClient.PostAsync(createUrl, storeContent);

            if (createResponse.IsSuccessStatusCode)
            {
                using var createDoc = JsonDocument.Parse(await createResponse.Content.ReadAsStringAsync());
                return createDoc.RootElement.GetProperty("id").ToString();
            }

            var errorMsg = await createResponse.Content.ReadAsStringAsync();
            throw new Exception("Error al crear Sucursal (Store): " + errorMsg);
        }

        /// <summary>
        /// Obtiene la URL de la imagen QR generada por Mercado Pago para un POS.
        /// </summary>
        public async Task<string?> GetPosQrUrlAsync(string externalId)
        {
            // externalId is appended without URL encoding, so it must be URL-safe, as ids from
            // CreatePosAsync are. The method returns null on a non-success status, an empty result
            // list, or a POS with no qr.image, so callers handle null rather than catch.
            var url = ApiUrl + "/pos?external_id=" + externalId;
            using var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", MercadoPagoConfig.AccessToken);

            var response = await httpClient.GetAsync(url);
            if (response.IsSuccessStatusCode)
            {
                var jsonString = await response.Content.ReadAsStringAsync();
                using var doc = JsonDocument.Parse(jsonString);
                if (doc.RootElement.GetProperty("results").GetArrayLength() > 0)
                {
                    var res = doc.RootElement.GetProperty("results")[0];
                    if (res.TryGetProperty("qr", out var qrProp) && qrProp.TryGetProperty("image", out var imageProp))
                    {
                        return imageProp.GetString();
                    }
                }
            }
            return null;
        }
    }
}
