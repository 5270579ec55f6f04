using System.Linq;
using System.Management;

namespace PrivaNo.Services
{
    public partial class LicenseService
    {
        /// <summary>
        /// Reads one WMI property of the first instance of a class. Throws where WMI is absent,
        /// and GetHardwareId then keeps its fallback id.
        /// </summary>
        private static string GetWMIValue(string className, string property)
        {
            using (var searcher = new ManagementObjectSearcher($"SELECT {property} FROM {className}"))
            using (var results = searcher.Get())
            {
                var first = results.Cast<ManagementBaseObject>().FirstOrDefault();
                return first?[property]?.ToString()?.Trim() ?? string.Empty;
            }
        }
    }
}
