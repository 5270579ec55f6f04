/*
 * Requests an authorization code for one electronic voucher from a remote JSON web service.
 * GenerarFacturaAsync first asks AfipConsultService for the last issued number. It then builds a
 * one-detail request for the next number and posts it, with an optional bearer token, to the URL
 * from PRIVANO_AFIP_URL or the default. The dynamic JSON reply is checked against several possible
 * shapes in a fixed order. Every outcome, exceptions included, comes back as a (Cae, VtoCae,
 * Error) tuple rather than being thrown.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace PrivaNo.Services
{
    /// <summary>
    /// Holds no state. Each call creates its own HttpClient and consult service, and WsfeUrl is
    /// expression-bodied, so the environment variable is read again on every access.
    /// </summary>
    public class AfipBillingService
    {
        // Endpoint para facturación WSFEv1
        private static string WsfeUrl => (Environment.GetEnvironmentVariable("PRIVANO_AFIP_URL") ?? "https://app.afipsdk.com/api/v1/afip") + "/requests";

        /// <summary>
        /// cuitEmisor must parse as a long, and importeTotal is the gross amount. Every failure
        /// returns null Cae and VtoCae with a message in Error, and every approval returns a null
        /// Error, so callers should test Error.
        /// </summary>
        public async Task<(string Cae, string VtoCae, string Error)> GenerarFacturaAsync(
            string token, string sign, string cuitEmisor,
            int docTipo, long docNro, double importeTotal,
            int cbteTipo = 6 /* Factura B por defecto */,
            int condIvaReceptor = 5)
        {
            try
            {
                // The Authorization header goes on this client's DefaultRequestHeaders, so it
                // applies only to the single PostAsync below, and the using block disposes the
                // client when the call ends.
                using (var http = new HttpClient())
                {
                    // Token de acceso del servicio, si está configurado
                    if (!string.IsNullOrEmpty(PrivaNo.Data.AfipConfig.AccessToken)) {
                        // When AccessToken is null or empty, the request is sent with no
                        // Authorization header at all.
                        http.DefaultRequestHeaders.Add("Authorization", $"Bearer {PrivaNo.Data.AfipConfig.AccessToken}");
                    }

                    var consultSvc = new AfipConsultService();
                    // Called with cbteTipo and the literal 1, the same values sent below as
                    // CbteTipo and PtoVta. Keep them in step so the new number continues the
                    // series that was queried.
                    var (ultimo, err) = await consultSvc.ObtenerUltimoComprobanteAsync(token, sign, cuitEmisor, cbteTipo, 1);

                    // Returns before anything is posted, so a failed lookup never issues a
                    // voucher.
                    if (err != null)
                        return (null, null, $"No se pudo obtener el último comprobante: {err}");

                    // Example: a last number of 41 gives 42, sent as both CbteDesde and CbteHasta,
                    // so exactly one voucher is requested.
                    long nuevoNro = ultimo + 1;

                    // Factura C (tipo 11) es solo total.
                    var requestData = new
                    {
                        application = "dev",
                        endpoint = "FECAESolicitar",
                        service = "wsfe",
                        params_ = new
                        {
                            Auth = new { Token = token, Sign = sign, Cuit = long.Parse(cuitEmisor) },
                            FeCAEReq = new
                            {
                                FeCabReq = new
                                {
                                    CantReg = 1,
                                    PtoVta = 1,
                                    CbteTipo = cbteTipo
                                },
                                FeDetReq = new
                                {
                                    FECAEDetRequest = new[]
                                    {
                                        new
                                        {
                                            // For types other than 11, importeTotal is split into
                                            // net and tax. With a total of 100, the net is
                                            // Round(82.6446) = 82.64 and the tax is Round(100 -
                                            // 82.64) = 17.36. Because the tax is taken as the
                                            // remainder, the two add back to the total. Type 11
                                            // sends the whole total as net, zero tax and a null
                                            // Iva.
                                            Concepto = 1,
                                            DocTipo = docTipo,
                                            DocNro = docNro,
                                            CbteDesde = nuevoNro,
                                            CbteHasta = nuevoNro,
                                            CbteFch = DateTime.Now.ToString("yyyyMMdd"),
                                            ImpTotal = importeTotal,
                                            ImpTotConc = 0.0,
                                            ImpNeto = cbteTipo == 11 ? importeTotal : Math.Round(importeTotal / 1.21, 2),
                                            ImpOpEx = 0.0,
                                            ImpTrib = 0.0,
                                            ImpIVA = cbteTipo == 11 ? 0.0 : Math.Round(importeTotal - Math.Round(importeTotal / 1.21, 2), 2),
                                            MonId = "PES",
                                            MonCotiz = 1.0,
                                            Iva = cbteTipo == 11 ? null : (object)new
                                            {
                                                // BaseImp and Importe repeat the ImpNeto and ImpIVA
                                                // formulas, so the single rate entry matches the
                                                // detail amounts; change both places together.
                                                AlicIva = new[]
                                                {
                                                    new { Id = 5, BaseImp = Math.Round(importeTotal / 1.21, 2), Importe = Math.Round(importeTotal - Math.Round(importeTotal / 1.21, 2), 2) }
                                                }
                                            },
                                            CondicionIvaReceptorId = condIvaReceptor
                                        }
                                    }
                                }
                            }
                        }
                    };

                    // The posted body wraps only the params_ object under the key params, and
                    // environment is prod or dev depending on AfipConfig.IsProduction.
                    var payload = new
                    {
                        environment = PrivaNo.Data.AfipConfig.IsProduction ? "prod" : "dev",
                        tax_id = cuitEmisor,
                        wsid = "wsfe",
                        method = "FECAESolicitar",
                        @params = requestData.params_
                    };

                    // Default Newtonsoft settings keep member names as keys, with the exact casing
                    // (for example FeCAEReq), and write the null Iva as an explicit null.
                    var jsonContent = new StringContent(
                        JsonConvert.SerializeObject(payload),
                        Encoding.UTF8,
                        "application/json"
                    );

                    var response = await http.PostAsync(WsfeUrl, jsonContent);

                    // A non-success status returns only the status code; the body is not read.
                    if (!response.IsSuccessStatusCode)
                        return (null, null, $"Error HTTP: {response.StatusCode}");

                    var respBody = await response.Content.ReadAsStringAsync();
                    // With no target type this yields a JToken. An empty body yields null, which
                    // makes the dynamic access below throw and land in the catch.
                    var result = JsonConvert.DeserializeObject(respBody);

                    // Dynamic access to a missing JObject key returns null, which is what each !=
                    // null check relies on to fall through to the next shape.
                    dynamic dRes = result;
                    if (dRes.FECAESolicitarResult != null)
                    {
                        // The first shape nests an array under FeDetResp.FECAEDetResponse. Only
                        // element 0 is read, matching the single record requested.
                        if (dRes.FECAESolicitarResult.FeDetResp != null && dRes.FECAESolicitarResult.FeDetResp.FECAEDetResponse != null)
                        {
                            dynamic feDetResp = dRes.FECAESolicitarResult.FeDetResp.FECAEDetResponse[0];
                            // Only "A" counts as approval; any other Resultado is returned as a
                            // rejection.
                            if ((string)feDetResp.Resultado == "A")
                            {
                                return (
                                    (string)feDetResp.CAE,
                                    (string)feDetResp.CAEFchVto,
                                    null
                                );
                            }
                            else
                            {
                                string obs = "";
                                // The whole Observaciones token is serialized, and it stays empty
                                // unless an Obs child exists.
                                if (feDetResp.Observaciones != null && feDetResp.Observaciones.Obs != null)
                                    obs = (string)feDetResp.Observaciones.ToString();
                                return (null, null, $"Rechazado: {obs}");
                            }
                        }

                        // The second shape has FeDetResp itself as an array.
                        if (dRes.FECAESolicitarResult.FeDetResp != null && dRes.FECAESolicitarResult.FeDetResp.Count > 0)
                        {
                            dynamic feDet = dRes.FECAESolicitarResult.FeDetResp[0];
                            // CAE and the expiry date are read before the result check but
                            // returned only when Resultado is "A".
                            string cae = (string)feDet.CAE;
                            string fch = (string)feDet.CAEFchVto;
                            if ((string)feDet.Resultado == "A")
                            {
                                return (cae, fch, null);
                            }
                            string obs = "";
                            if (feDet.Observaciones != null)
                                obs = (string)feDet.Observaciones.ToString();
                            return (null, null, $"Rechazado (Detalle). Obs: {obs}");
                        }

                        // Error global de AFIP (ej: Medida: xxxx no cuenta con el Medio de pago y/o datos suficientes)
                        if (dRes.FECAESolicitarResult.Errors != null)
                        {
                            // Reached when no detail shape matched; the full Errors token text is
                            // returned.
                            return (null, null, $"Rechazado (Cabecera): {dRes.FECAESolicitarResult.Errors.ToString()}");
                        }
                    }

                    // Respuesta de CAEA
                    if (dRes.FECAEASolicitarResult != null)
                    {
                        // In the CAEA shape, the code and its date come from the result level, not
                        // the detail.
                        if (dRes.FECAEASolicitarResult.FeDetResp != null && dRes.FECAEASolicitarResult.FeDetResp.FECAEDetResponse != null)
                        {
                            dynamic feDetResp = dRes.FECAEASolicitarResult.FeDetResp.FECAEDetResponse[0];
                            // These start as empty strings, so an approval missing either field
                            // returns "" instead of null.
                            string cae = "";
                            string fch = "";
                            string resultado = (string)feDetResp.Resultado;
                            if (dRes.FECAEASolicitarResult.CAE != null)
                                cae = (string)dRes.FECAEASolicitarResult.CAE;
                            if (dRes.FECAEASolicitarResult.CAEFchVto != null)
                                fch = (string)dRes.FECAEASolicitarResult.CAEFchVto;
                            if (resultado == "A")
                            {
                                return (cae, fch, null);
                            }
                            else
                            {
                                string obs = "";
                                // Unlike the first shape, only the Obs child is serialized here.
                                if (feDetResp.Observaciones != null && feDetResp.Observaciones.Obs != null)
                                    obs = (string)feDetResp.Observaciones.Obs.ToString();
                                return (null, null, $"Rechazado (Detalle CAEA): {obs}");
                            }
                        }

                        if (dRes.FECAEASolicitarResult.Errors != null)
                        {
                            return (null, null, $"Rechazado (CAEA): {dRes.FECAEASolicitarResult.Errors.ToString()}");
                        }
                    }

                    // Checks a top-level Errors key, reached when neither result key produced a
                    // return.
                    if (dRes.Errors != null) {
                        return (null, null, $"Error API: {dRes.Errors.ToString()}");
                    }

                    // The raw JSON text is included so that an unrecognized reply can still be
                    // inspected.
                    return (null, null, $"Respuesta inesperada: {result}");
                }
            }
            catch (Exception ex)
            {
                // Network failures, parsing of cuitEmisor, JSON errors and dynamic binding errors
                // all end here, and only the message is kept.
                return (null, null, "Excepción: " + ex.Message);
            }
        }
    }
}
