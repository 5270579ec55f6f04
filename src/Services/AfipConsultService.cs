/*
 * Queries an electronic-invoicing web service through an HTTP JSON endpoint, either for one
 * voucher's details or for the last authorized voucher number for a point of sale and voucher
 * type. Each method builds its own HttpClient and adds a bearer header when AfipConfig holds an
 * access token. It then posts a body naming environment, tax id, service and method, and returns a
 * result-and-error tuple instead of throwing. The two methods share no state besides the endpoint
 * and AfipConfig.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace PrivaNo.Services
{
    public class AfipConsultService
    {
        /// <summary>
        /// Evaluated on each access, so a change to PRIVANO_AFIP_URL applies to the next call;
        /// "/requests" is appended whether the base came from the variable or the default.
        /// </summary>
        private static string WsfeUrl => (Environment.GetEnvironmentVariable("PRIVANO_AFIP_URL") ?? "https://app.afipsdk.com/api/v1/afip") + "/requests";

        /// <summary>
        /// On success the error is null; on a non-success status or any exception the response is
        /// null, so callers should test error before using the response.
        /// </summary>
        public async Task<(dynamic response, string error)> ConsultarComprobanteAsync(
            string token, string sign, string cuitEmisor,
            int cbteTipo, int ptoVta, long cbteNro)
        {
            // Any failure, including a FormatException from long.Parse on a non-numeric
            // cuitEmisor, ends in the catch below and comes back as a message rather than an
            // exception.
            try
            {
                using var client = new HttpClient();

                // With a null or empty token the request goes out with no Authorization header.
                if (!string.IsNullOrEmpty(PrivaNo.Data.AfipConfig.AccessToken))
                {
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + PrivaNo.Data.AfipConfig.AccessToken);
                }

                // Only @params of this object is sent; its method and wsid are repeated in the
                // outer body below, which names the environment AfipConfig.IsProduction selects.
                var reqBody = new
                {
                    environment = "dev",
                    method = "FECompConsultar",
                    wsid = "wsfe",
                    @params = new
                    {
                        Auth = new { Token = token, Sign = sign, Cuit = long.Parse(cuitEmisor) },
                        FeCompConsReq = new { CbteTipo = cbteTipo, CbteNro = cbteNro, PtoVta = ptoVta }
                    }
                };

                // tax_id sends the CUIT as the caller's string, while Auth.Cuit inside params
                // sends it parsed to a long.
                var json = JsonConvert.SerializeObject(new
                {
                    environment = PrivaNo.Data.AfipConfig.IsProduction ? "prod" : "dev",
                    tax_id = cuitEmisor,
                    wsid = "wsfe",
                    method = "FECompConsultar",
                    @params = reqBody.@params
                });
                var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
                var response = await client.PostAsync(WsfeUrl, content);

                // Only the status code is reported; the response body is not read.
                if (!response.IsSuccessStatusCode)
                {
                     return (null, $"Error HTTP: {response.StatusCode}");
                }

                var result = await response.Content.ReadAsStringAsync();
                // With no target type this yields a JToken, so callers reach its members
                // dynamically.
                var data = JsonConvert.DeserializeObject(result);
                return (data, null);
            }
            catch (Exception ex)
            {
                return (null, "Excepción: " + ex.Message);
            }
        }

        /// <summary>
        /// Every failure path returns -1, which therefore acts as a sentinel rather than a voucher
        /// number.
        /// </summary>
        public async Task<(long ultimoNro, string error)> ObtenerUltimoComprobanteAsync(
            string token, string sign, string cuitEmisor,
            int cbteTipo, int ptoVta)
        {
            try
            {
                using var client = new HttpClient();

                if (!string.IsNullOrEmpty(PrivaNo.Data.AfipConfig.AccessToken))
                {
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + PrivaNo.Data.AfipConfig.AccessToken);
                }

                var reqBody = new
                {
                    environment = "dev",
                    method = "FECompUltimoAutorizado",
                    wsid = "wsfe",
                    @params = new
                    {
                        Auth = new { Token = token, Sign = sign, Cuit = long.Parse(cuitEmisor) },
                        PtoVta = ptoVta,
                        CbteTipo = cbteTipo
                    }
                };

                var json = JsonConvert.SerializeObject(new
                {
                    environment = PrivaNo.Data.AfipConfig.IsProduction ? "prod" : "dev",
                    tax_id = cuitEmisor,
                    wsid = "wsfe",
                    method = "FECompUltimoAutorizado",
                    @params = reqBody.@params
                });
                var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
                var response = await client.PostAsync(WsfeUrl, content);

                if (!response.IsSuccessStatusCode)
                {
                    return (-1, $"Error HTTP: {response.StatusCode}");
                }
                var result = await response.Content.ReadAsStringAsync();
                dynamic data = JsonConvert.DeserializeObject(result);

                // For example {"FECompUltimoAutorizadoResult":{"CbteNro":42}} gives (42, null); a
                // missing object or field falls through to -1 with the raw JSON in the message.
                if (data.FECompUltimoAutorizadoResult != null && data.FECompUltimoAutorizadoResult.CbteNro != null)
                    return ((long)data.FECompUltimoAutorizadoResult.CbteNro, null);

                return (-1, "No se pudo leer CbteNro de la respuesta: " + data.ToString());
            }
            catch (Exception ex)
            {
                return (-1, "Excepción: " + ex.Message);
            }
        }
    }
}
