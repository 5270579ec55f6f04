// Stand-in for the MercadoPago SDK's client objects (MercadoPagoConfig, PreferenceClient,
// PaymentClient and the request/resource classes PrivaNo's MercadoPagoService uses). It talks to
// nobody: a preference gets an id and a checkout URL, and no payment exists unless a test's own call
// registers one (PaymentClient.Register), so a search finds nothing paid.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MercadoPago.Config;
using MercadoPago.Resource;
using MercadoPago.Resource.Payment;
using MercadoPago.Resource.Preference;

namespace MercadoPago.Config
{
    public static class MercadoPagoConfig
    {
        public static string AccessToken { get; set; }
    }
}

namespace MercadoPago.Resource
{
    public class ResultsResourcesPage<T>
    {
        public IList<T> Results { get; set; } = new List<T>();
    }
}

namespace MercadoPago.Resource.Preference
{
    public class Preference
    {
        public string Id { get; set; }
        public string InitPoint { get; set; }
    }
}

namespace MercadoPago.Resource.Payment
{
    public class Payment
    {
        public long? Id { get; set; }
        public string Status { get; set; }
        public string ExternalReference { get; set; }
        public decimal? TransactionAmount { get; set; }
    }
}

namespace MercadoPago.Client
{
    public class SearchRequest
    {
        public IDictionary<string, object> Filters { get; set; }
    }

    internal static class Credentials
    {
        /// <summary>Every call needs the access token, as the service refuses one without it.</summary>
        internal static void Require()
        {
            if (string.IsNullOrEmpty(MercadoPagoConfig.AccessToken))
                throw new InvalidOperationException("MercadoPago: access token not set (401 unauthorized).");
        }
    }
}

namespace MercadoPago.Client.Preference
{
    public class PreferenceItemRequest
    {
        public string Title { get; set; }
        public int? Quantity { get; set; }
        public string CurrencyId { get; set; }
        public decimal? UnitPrice { get; set; }
    }

    public class PreferenceRequest
    {
        public List<PreferenceItemRequest> Items { get; set; }
        public string ExternalReference { get; set; }
        public bool? Expires { get; set; }
        public DateTime? ExpirationDateFrom { get; set; }
        public DateTime? ExpirationDateTo { get; set; }
    }

    public class PreferenceClient
    {
        public Task<MercadoPago.Resource.Preference.Preference> CreateAsync(PreferenceRequest request)
        {
            Credentials.Require();
            if (request.Items == null || request.Items.Count == 0 || request.Items.Any(i => !(i.UnitPrice > 0) || !(i.Quantity > 0)))
                throw new ArgumentException("MercadoPago: a preference needs items with quantity and unit price above 0.");
            string id = Guid.NewGuid().ToString("N");
            return Task.FromResult(new MercadoPago.Resource.Preference.Preference
            {
                Id = id,
                InitPoint = "https://www.mercadopago.com.ar/checkout/v1/redirect?pref_id=" + id
            });
        }
    }
}

namespace MercadoPago.Client.Payment
{
    public class PaymentClient
    {
        private static readonly List<MercadoPago.Resource.Payment.Payment> Payments = new List<MercadoPago.Resource.Payment.Payment>();

        /// <summary>Records a payment: only a test's own call does this; nothing here pays by itself.</summary>
        public static void Register(MercadoPago.Resource.Payment.Payment payment)
        {
            lock (Payments) Payments.Add(payment);
        }

        /// <summary>The payments recorded for the "external_reference" filter (all without it).</summary>
        public Task<ResultsResourcesPage<MercadoPago.Resource.Payment.Payment>> SearchAsync(SearchRequest request)
        {
            Credentials.Require();
            object reference = null;
            request.Filters?.TryGetValue("external_reference", out reference);
            lock (Payments)
            {
                var found = Payments.Where(p => reference == null || p.ExternalReference == reference.ToString()).ToList();
                return Task.FromResult(new ResultsResourcesPage<MercadoPago.Resource.Payment.Payment> { Results = found });
            }
        }
    }
}
