using System.IO;
using PrivaNo.Data;
using PrivaNo.Helpers;
using PrivaNo.Services;
using Xunit;

namespace PrivaNo.Tests
{
    [Collection("Profile")]
    public class DataLayerTests
    {
        [Fact]
        public void FirstStart_CreatesDatabase_AdminLogsIn()
        {
            using var profile = new TestProfile();
            Assert.StartsWith(profile.Root, profile.DataFolder);
            using (var db = new AppDbContext()) db.Database.EnsureCreated();
            DatabaseFixer.FixSchema();

            Assert.True(File.Exists(Path.Combine(profile.DataFolder, "PrivaNo_v3.db")));
            var auth = new AuthService();
            Assert.False(auth.Login("admin", "otra"));
            Assert.True(auth.Login("admin", "admin123"));
            Assert.Equal("Admin", AuthService.UsuarioActual.Rol);
        }
    }
}
