/*
 * Requests an authorization token and sign from the AFIP auth endpoint by posting the CUIT, the
 * target service and, optionally, a certificate and key. Callers set AccessToken and then await
 * GetTokenAsync. On success the error message is null and token and sign hold the response fields.
 * On failure both are null and the message explains why.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace PrivaNo.Services
{
    public class AfipAuthService
    {
        /// <summary>
        /// The base can be overridden by the PRIVANO_AFIP_URL environment variable, and "/auth" is
        /// appended to whichever base is used.
        /// </summary>
        private static string AuthUrl => (Environment.GetEnvironmentVariable("PRIVANO_AFIP_URL") ?? "https://app.afipsdk.com/api/v1/afip") + "/auth";
        
        // El usuario ingresará su AccessToken.
        public string? AccessToken { get; set; } = "TU_TOKEN_AQUI";

        /// <summary>
        /// Lógica de requerimiento oficial: POST /afip/auth
        /// </summary>
        public async Task<(string token, string sign, string errorMsg)> GetTokenAsync(string cuit, string? certPath = null, string? keyPath = null, bool isProduction = false, string service = "wsfe")
        {
            try
            {
                // A new HttpClient is created and disposed on every call.
                using (var client = new HttpClient())
                {
                    // A null or empty token sends the request without an Authorization header.
                    if (!string.IsNullOrEmpty(AccessToken))
                    {
                        client.DefaultRequestHeaders.Add("Authorization", "Bearer " + AccessToken);
                    }

                    dynamic requestData;
                    
                    // Si hay certificados reales (rutas), leer los archivos
                    if (!string.IsNullOrEmpty(certPath) && !string.IsNullOrEmpty(keyPath))
                    {
                        // Each path is read as a file only if it exists; otherwise the argument
                        // itself is sent as the certificate or key text.
                        string certContent = System.IO.File.Exists(certPath) ? System.IO.File.ReadAllText(certPath) : certPath;
                        string keyContent = System.IO.File.Exists(keyPath) ? System.IO.File.ReadAllText(keyPath) : keyPath;
                        
                        // The property names become the JSON keys, and isProduction selects "prod"
                        // or "dev".
                        requestData = new {
                            environment = isProduction ? "prod" : "dev",
                            tax_id = cuit,
                            service = service,
                            cert = certContent,
                            key = keyContent
                        };
                    }
                    else
                    {
                        // Autogestionado si los certificados ya están en AfipSDK
                        requestData = new {
                            environment = isProduction ? "prod" : "dev",
                            tax_id = cuit,
                            service = service
                        };
                    }
                    
                    var jsonPayload = JsonConvert.SerializeObject(requestData);
                    var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                    var response = await client.PostAsync(AuthUrl, content);
                    
                    // Only the status code is reported, and the response body is not read.
                    if (!response.IsSuccessStatusCode)
                        return (null, null, $"Error en la autorización: {response.StatusCode}");

                    var result = await response.Content.ReadAsStringAsync();
                    // The response is parsed without a schema, and token and sign are read by name
                    // from the top-level object.
                    dynamic data = JsonConvert.DeserializeObject(result);
                    
                    string token = data.token;
                    string sign = data.sign;
                    
                    return (token, sign, null);
                }
            }
            catch (Exception ex)
            {
                // Network errors, unreadable files and unexpected JSON all end here and are
                // returned as a message instead of thrown.
                return (null, null, $"Excepción: {ex.Message}");
            }
        }

    }
}
