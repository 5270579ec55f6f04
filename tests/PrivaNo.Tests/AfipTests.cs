/*
 * Issues and queries electronic invoices through the AFIP client services against the local server
 * started for the tests. The constructor fails every test when that server's URL is not set, and
 * fills the static `AfipConfig` with the token, CUIT and testing mode. `Conectar` obtains a token
 * and sign the way the program does at start, and every call after it passes them on explicitly.
 * Because `AfipConfig` is static, any test that changes it sets it back in a `finally` block.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using PrivaNo.Data;
using PrivaNo.Services;
using Xunit;

namespace PrivaNo.Tests
{
    /// <summary>
    /// Electronic invoicing through the AFIP services against the stand-in server that
    /// ./run.sh test starts (PRIVANO_AFIP_URL), with the access token it accepts.
    /// </summary>
    [Collection("Profile")]
    public class AfipTests
    {
        private const string Cuit = "20000000001";

        public AfipTests()
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PRIVANO_AFIP_URL")))
                throw new InvalidOperationException("PRIVANO_AFIP_URL no apunta al servidor local: ejecute ./run.sh test");
            // Uses the token the server was started with, or falls back to a fixed one when the
            // variable is unset.
            AfipConfig.AccessToken = Environment.GetEnvironmentVariable("PRIVANO_SERVERS_AFIP_TOKEN") ?? "privano-afip-token";
            AfipConfig.Cuit = Cuit;
            AfipConfig.IsProduction = false;
        }

        // Como Form1 al arrancar: token y firma para wsfe con el Access Token configurado.
        private static async Task<(string token, string sign)> Conectar(string service = "wsfe")
        {
            // `GetTokenAsync` takes no values for its two middle arguments here; the last argument
            // selects the service the ticket is for. A ticket for "wsfe" covers invoicing, and the
            // registry lookup asks for its own.
            var (token, sign, error) = await new AfipAuthService { AccessToken = AfipConfig.AccessToken }.GetTokenAsync(Cuit, null, null, AfipConfig.IsProduction, service);
            Assert.Null(error);
            // A test fails here, before anything is invoiced, if either the token or the sign is
            // missing.
            Assert.False(string.IsNullOrEmpty(token) || string.IsNullOrEmpty(sign));
            return (token, sign);
        }

        [Fact]
        public async Task FacturasByC_ObtienenCaeConNumerosConsecutivosYSeConsultan()
        {
            var (token, sign) = await Conectar();
            var consultas = new AfipConsultService();
            var facturacion = new AfipBillingService();

            // Type 6 is the B invoice and type 11 the C invoice, matching the window tests'
            // mapping of B to 6 and C to 11.
            foreach (int tipo in new[] { 6, 11 })
            {
                var (ultimo, err) = await consultas.ObtenerUltimoComprobanteAsync(token, sign, Cuit, tipo, 1);
                Assert.Null(err);

                var (cae1, vto1, e1) = await facturacion.GenerarFacturaAsync(token, sign, Cuit, 99, 0, 1210.0, tipo, 5);
                var (cae2, _, e2) = await facturacion.GenerarFacturaAsync(token, sign, Cuit, 99, 0, 500.0, tipo, 5);
                Assert.Null(e1);
                Assert.Null(e2);
                Assert.Matches("^[0-9]{14}$", cae1);
                // The CAE expires ten days from today, written as yyyyMMdd.
                Assert.Equal(DateTime.Today.AddDays(10).ToString("yyyyMMdd"), vto1);

                var (ultimoAhora, _) = await consultas.ObtenerUltimoComprobanteAsync(token, sign, Cuit, tipo, 1);
                // Two invoices move the last number up by exactly 2. With a last number of 41,
                // they get 42 and 43 and the query returns 43.
                Assert.Equal(ultimo + 2, ultimoAhora);

                // Como FormConsultarComprobantes lee cada comprobante.
                var (resp, errC) = await consultas.ConsultarComprobanteAsync(token, sign, Cuit, tipo, 1, ultimo + 1);
                Assert.Null(errC);
                var r = ((JObject)resp)["FECompConsultarResult"]["ResultGet"];
                Assert.Equal(ultimo + 1, (long)r["CbteDesde"]);
                Assert.Equal(tipo, (int)r["CbteTipo"]);
                Assert.Equal(1210.0, (double)r["ImpTotal"]);
                Assert.Equal(cae1, (string)r["CodAutorizacion"]);
                // A B invoice for 1210 is read back with 210 of VAT, that is 1000 net plus 210. A
                // C invoice carries no VAT.
                Assert.Equal(tipo == 11 ? 0.0 : 210.0, (double)r["ImpIVA"]);
            }
        }

        [Fact]
        public async Task EnProduccion_LaFacturaYSuConsultaVanAProduccion()
        {
            // Production is switched on before the session is opened, so the token request also
            // goes to production.
            AfipConfig.IsProduction = true;
            try
            {
                var (token, sign) = await Conectar();
                var consultas = new AfipConsultService();
                var (ultimo, err) = await consultas.ObtenerUltimoComprobanteAsync(token, sign, Cuit, 6, 1);
                Assert.Null(err);
                var (cae, _, e) = await new AfipBillingService().GenerarFacturaAsync(token, sign, Cuit, 99, 0, 100.0, 6, 5);
                Assert.Null(e);
                var (resp, errC) = await consultas.ConsultarComprobanteAsync(token, sign, Cuit, 6, 1, ultimo + 1);
                Assert.Null(errC);
                Assert.Equal(cae, (string)((JObject)resp)["FECompConsultarResult"]["ResultGet"]["CodAutorizacion"]);
            }
            finally { AfipConfig.IsProduction = false; }
        }

        [Fact]
        public async Task ConsultaDeCuit_LlenaLosDatosYUnCuitDesconocidoDaError()
        {
            // Como FormGenerarFactura: un ticket propio del padrón para la consulta.
            var (token, sign) = await Conectar("ws_sr_padron_a13");
            var padron = new AfipPadronService();

            // Dashes in the CUIT are accepted.
            var (empresa, err) = await padron.ConsultarContribuyenteAsync(token, sign, "30-71234567-1");
            Assert.Null(err);
            Assert.Equal("DISTRIBUIDORA DEL SUR S.A.", empresa.Nombre);
            Assert.Equal("AV. RIVADAVIA 4520", empresa.Domicilio);
            Assert.True(empresa.EsResponsableInscripto && empresa.EsActivo);
            Assert.Equal(1, empresa.CondicionIvaId);

            var (mono, _) = await padron.ConsultarContribuyenteAsync(token, sign, "20287654325");
            Assert.Equal("GOMEZ, JUAN CARLOS", mono.Nombre);
            Assert.Equal("Monotributista", mono.CondicionIva);

            var (desconocido, errD) = await padron.ConsultarContribuyenteAsync(token, sign, "20111111112");
            Assert.Null(desconocido);
            // An unknown CUIT returns no taxpayer and passes on the server's error text.
            Assert.Contains("No existe persona", errD);

            var (_, errCorto) = await padron.ConsultarContribuyenteAsync(token, sign, "20-1234");
            // A CUIT with the wrong digit count gets a fixed local message.
            Assert.Equal("El CUIT debe tener 11 dígitos.", errCorto);
        }

        [Fact]
        public async Task UnAccessTokenEquivocado_EsRechazado()
        {
            var (token, _, error) = await new AfipAuthService { AccessToken = "token-equivocado" }.GetTokenAsync(Cuit);
            Assert.Null(token);
            Assert.Contains("Error en la autorización", error);
        }
    }
}
