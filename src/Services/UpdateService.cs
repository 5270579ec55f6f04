using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace PrivaNo.Services
{
    /// <summary>
    /// Datos de una versión publicada, tal como los trae el manifiesto JSON del feed.
    /// </summary>
    public class UpdateInfo
    {
        public string Version { get; set; } = "";
        public string ReleaseDate { get; set; } = "";
        public string ReleaseNotes { get; set; } = "";
        public string DownloadUrl { get; set; } = "";
    }

    /// <summary>
    /// Busca actualizaciones en el feed indicado por la variable de entorno PRIVANO_UPDATE_URL
    /// (un manifiesto JSON con Version, ReleaseDate, ReleaseNotes y DownloadUrl). Sin feed, o si
    /// el feed falla, no hay actualización y no se molesta al usuario.
    /// </summary>
    public class UpdateService
    {
        private static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromMinutes(10) };
        private readonly string? _feedUrl = Environment.GetEnvironmentVariable("PRIVANO_UPDATE_URL");

        public static string GetCurrentVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version?.ToString(3) ?? "1.0.0";
        }

        /// <summary>
        /// La versión del feed si es más nueva que la instalada; si no, null.
        /// </summary>
        public async Task<UpdateInfo?> CheckForUpdateAsync()
        {
            if (string.IsNullOrWhiteSpace(_feedUrl)) return null;
            try
            {
                var info = JsonConvert.DeserializeObject<UpdateInfo>(await _http.GetStringAsync(_feedUrl));
                if (info == null || !System.Version.TryParse(info.Version, out var nueva)) return null;
                return nueva > System.Version.Parse(GetCurrentVersion()) ? info : null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Descarga el instalador a la carpeta temporal informando el porcentaje; devuelve la ruta.
        /// </summary>
        public async Task<string> DownloadInstallerAsync(string url, IProgress<int> progress)
        {
            using var response = await _http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
            response.EnsureSuccessStatusCode();

            string fileName = Path.GetFileName(new Uri(url).LocalPath);
            string path = Path.Combine(Path.GetTempPath(), string.IsNullOrEmpty(fileName) ? "PrivaNo_Setup.exe" : fileName);
            long? total = response.Content.Headers.ContentLength;

            using (var input = await response.Content.ReadAsStreamAsync())
            using (var output = File.Create(path))
            {
                var buffer = new byte[81920];
                long leidos = 0;
                int n;
                while ((n = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    await output.WriteAsync(buffer, 0, n);
                    leidos += n;
                    if (total > 0) progress?.Report((int)(leidos * 100 / total.Value));
                }
            }
            progress?.Report(100);
            return path;
        }
    }
}
