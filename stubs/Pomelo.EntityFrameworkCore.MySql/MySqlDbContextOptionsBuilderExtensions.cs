// Stand-in for the Pomelo MySQL provider of EF Core: the members PrivaNo calls (UseMySql,
// ServerVersion.AutoDetect, EnableRetryOnFailure), backed by the EF Core 3.1 relational provider in
// MySqlProvider.cs and MySqlQuery.cs, which talks to MySQL/MariaDB through MySqlConnector.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.MySql;
using Microsoft.Extensions.DependencyInjection;
using MySqlConnector;

namespace Microsoft.EntityFrameworkCore
{
    public class ServerVersion
    {
        public ServerVersion(Version version) { Version = version; }

        public Version Version { get; }

        /// <summary>Asks the server for its version. The database itself need not exist yet.</summary>
        public static ServerVersion AutoDetect(string connectionString)
        {
            // Only the leading numbers of the server's version string are kept, so a MariaDB
            // server is not marked as such here, whereas Pomelo's AutoDetect tells MySQL from
            // MariaDB.
            var builder = new MySqlConnectionStringBuilder(connectionString) { Database = "" };
            using (var connection = new MySqlConnection(builder.ConnectionString))
            {
                connection.Open();
                // e.g. "10.11.6-MariaDB-0+deb12u1" or "8.0.36"
                return new ServerVersion(Version.Parse(Regex.Match(connection.ServerVersion, @"^\d+\.\d+(\.\d+)?").Value));
            }
        }
    }

    public class MySqlDbContextOptionsBuilder : RelationalDbContextOptionsBuilder<MySqlDbContextOptionsBuilder, MySqlOptionsExtension>
    {
        public MySqlDbContextOptionsBuilder(DbContextOptionsBuilder optionsBuilder) : base(optionsBuilder) { }

        public MySqlDbContextOptionsBuilder EnableRetryOnFailure(int maxRetryCount, TimeSpan maxRetryDelay, ICollection<int> errorNumbersToAdd)
            => ExecutionStrategy(d => new MySqlRetryingExecutionStrategy(d, maxRetryCount, maxRetryDelay, errorNumbersToAdd));
    }

    public static class MySqlDbContextOptionsBuilderExtensions
    {
        public static DbContextOptionsBuilder UseMySql(this DbContextOptionsBuilder optionsBuilder, string connectionString,
            ServerVersion serverVersion, Action<MySqlDbContextOptionsBuilder> mySqlOptionsAction = null)
        {
            // serverVersion is ignored here, while Pomelo keeps it in its options and adapts the
            // generated SQL to it.
            var extension = (MySqlOptionsExtension)(optionsBuilder.Options.FindExtension<MySqlOptionsExtension>() ?? new MySqlOptionsExtension())
                .WithConnectionString(connectionString);
            ((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(extension);
            mySqlOptionsAction?.Invoke(new MySqlDbContextOptionsBuilder(optionsBuilder));
            return optionsBuilder;
        }

        public static DbContextOptionsBuilder<TContext> UseMySql<TContext>(this DbContextOptionsBuilder<TContext> optionsBuilder, string connectionString,
            ServerVersion serverVersion, Action<MySqlDbContextOptionsBuilder> mySqlOptionsAction = null) where TContext : DbContext
            => (DbContextOptionsBuilder<TContext>)UseMySql((DbContextOptionsBuilder)optionsBuilder, connectionString, serverVersion, mySqlOptionsAction);
    }

    public class MySqlOptionsExtension : RelationalOptionsExtension
    {
        private DbContextOptionsExtensionInfo _info;

        public MySqlOptionsExtension() { }

        protected MySqlOptionsExtension(MySqlOptionsExtension copyFrom) : base(copyFrom) { }

        protected override RelationalOptionsExtension Clone() => new MySqlOptionsExtension(this);

        public override void ApplyServices(IServiceCollection services) => services.AddEntityFrameworkMySql();

        public override DbContextOptionsExtensionInfo Info => _info ??= new ExtensionInfo(this);

        private sealed class ExtensionInfo : RelationalExtensionInfo
        {
            public ExtensionInfo(IDbContextOptionsExtension extension) : base(extension) { }

            public override bool IsDatabaseProvider => true;

            public override void PopulateDebugInfo(IDictionary<string, string> debugInfo) => debugInfo["MySql"] = "1";
        }
    }
}
