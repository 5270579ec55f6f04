/*
 * Queries a taxpayer registry web service through a JSON HTTP API and maps the reply into a
 * ContribuyenteInfo. The issuer CUIT and access token come from AfipConfig, while the caller
 * supplies the token and sign for the registry request. Failures are returned as the error half of
 * the tuple instead of thrown: a null info means the error text explains why. Each block of the
 * response mapping has its own try, so one malformed field leaves that value at its default and
 * the rest is still filled.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PrivaNo.Data;

namespace PrivaNo.Services
{
    public class AfipPadronService
    {
        /// <summary>
        /// Read on every access, so a change to PRIVANO_AFIP_URL takes effect on the next call;
        /// "/requests" is appended to either the override or the default base.
        /// </summary>
        private static string ApiUrl => (Environment.GetEnvironmentVariable("PRIVANO_AFIP_URL") ?? "https://app.afipsdk.com/api/v1/afip") + "/requests";

        public async Task<(ContribuyenteInfo info, string error)> ConsultarContribuyenteAsync(
            string token, string sign, string cuitConsultar)
        {
            try
            {
                // Both settings are checked before any parsing or network work, so a missing
                // configuration fails fast with a message pointing to the settings screen.
                string cuitEmisor = PrivaNo.Data.AfipConfig.Cuit;
                string accessToken = PrivaNo.Data.AfipConfig.AccessToken;

                if (string.IsNullOrEmpty(accessToken))
                    return (null, "No hay Access Token configurado. Vaya a Configuración AFIP.");
                if (string.IsNullOrEmpty(cuitEmisor))
                    return (null, "No hay CUIT emisor configurado. Vaya a Configuración AFIP.");

                long cuitNum = 0;
                // Dashes and spaces are stripped, so a 13-character dashed CUIT becomes 11 digits;
                // a null argument throws here and ends up in the outer catch.
                string limpio = cuitConsultar.Replace("-", "").Replace(" ", "").Trim();
                if (limpio.Length != 11 || !long.TryParse(limpio, out cuitNum))
                    return (null, "El CUIT debe tener 11 dígitos.");

                using var http = new HttpClient();
                http.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                var payload = new
                {
                    environment = PrivaNo.Data.AfipConfig.IsProduction ? "prod" : "dev",
                    tax_id = cuitEmisor,
                    wsid = "ws_sr_padron_a13",
                    method = "getPersona",
                    @params = new
                    {
                        TOKEN = token,
                        SIGN = sign,
                        cuitRepresentada = long.Parse(cuitEmisor),
                        idPersona = cuitNum
                    }
                };

                string jsonPayload = JsonConvert.SerializeObject(payload);
                var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                var response = await http.PostAsync(ApiUrl, content);
                string raw = await response.Content.ReadAsStringAsync();

                // On a non-success status the raw body is returned alongside the status code.
                if (!response.IsSuccessStatusCode)
                    return (null, $"Error HTTP: {response.StatusCode}\n{raw}");

                dynamic json = JsonConvert.DeserializeObject(raw);

                if (json.error != null)
                    return (null, $"Error AFIP: {json.error}");

                dynamic persona = null;
                // Three reply shapes are accepted: a top-level persona, one nested under
                // personaReturn, or the root itself when it carries datosGenerales.
                if (json.persona != null)
                    persona = json.persona;
                else if (json.personaReturn != null && json.personaReturn.persona != null)
                    persona = json.personaReturn.persona;
                else if (json.datosGenerales != null)
                    persona = json;

                if (persona == null)
                    return (null, "No se encontraron datos para el CUIT.\nRespuesta: " + raw.Substring(0, Math.Min(500, raw.Length)));

                var info = new ContribuyenteInfo();

                try
                {
                    if (persona.tipoPersona != null && persona.tipoPersona.ToString() == "JURIDICA")
                        info.Nombre = persona.razonSocial ?? "Sin Nombre";
                    else
                    {
                        string ape = persona.apellido ?? "";
                        string nom = persona.nombre ?? "";
                        // With an empty surname only the given name is used; otherwise surname
                        // comes first, e.g. "Perez" and "Ana" give "Perez, Ana".
                        info.Nombre = string.IsNullOrEmpty(ape) ? nom : ape + ", " + nom;
                    }
                }
                catch { info.Nombre = "Sin Nombre"; }

                try
                {
                    if (persona.domicilioFiscal != null)
                    {
                        var dom = persona.domicilioFiscal;
                        info.Domicilio = dom.direccion ?? "";
                        info.Localidad = dom.localidad ?? "";
                        // Falls back to the numeric province id as text when no description is
                        // present.
                        info.Provincia = dom.descripcionProvincia
                                       ?? dom.idProvincia?.ToString()
                                       ?? "";
                        info.CodigoPostal = dom.codPostal ?? "";
                    }
                }
                catch { }

                try
                {
                    string estado = persona.estadoClave?.ToString() ?? "";
                    info.EsActivo = estado.ToUpper() == "ACTIVO";
                }
                catch { info.EsActivo = true; }

                try
                {
                    if (persona.impuestos != null)
                    {
                        // Ids 30 and 32 always overwrite the condition, while 20 only fills it
                        // when empty, so 20 then 30 yields Responsable Inscripto with id 1. If 30
                        // and 32 both appear, whichever comes later in the list wins.
                        foreach (var imp in persona.impuestos)
                        {
                            int idImp = imp.idImpuesto ?? 0;
                            if (idImp == 30)
                            {
                                info.EsResponsableInscripto = true;
                                info.CondicionIva = "Responsable Inscripto";
                                info.CondicionIvaId = 1;
                            }
                            else if (idImp == 32)
                            {
                                info.EsExento = true;
                                info.CondicionIva = "IVA Exento";
                                info.CondicionIvaId = 4;
                            }
                            else if (idImp == 20)
                            {
                                info.EsMonotributista = true;
                                if (string.IsNullOrEmpty(info.CondicionIva))
                                {
                                    info.CondicionIva = "Monotributista";
                                    info.CondicionIvaId = 6;
                                }
                            }
                        }
                    }
                }
                catch { }

                try
                {
                    // Like id 20, a monotributo category sets the flag but only supplies the
                    // condition text and id 6 when nothing earlier set one.
                    if (persona.categoriaMonotributo != null)
                    {
                        info.EsMonotributista = true;
                        if (string.IsNullOrEmpty(info.CondicionIva))
                        {
                            info.CondicionIva = $"Monotributo Cat. {persona.categoriaMonotributo.categoria}";
                            info.CondicionIvaId = 6;
                        }
                    }
                }
                catch { }

                // When no tax or category matched, condition id 5 marks the taxpayer as
                // unclassified.
                if (string.IsNullOrEmpty(info.CondicionIva))
                {
                    info.CondicionIva = "Sin clasificar";
                    info.CondicionIvaId = 5;
                }

                return (info, null);
            }
            catch (Exception ex)
            {
                return (null, "Excepción: " + ex.Message);
            }
        }
    }
}
