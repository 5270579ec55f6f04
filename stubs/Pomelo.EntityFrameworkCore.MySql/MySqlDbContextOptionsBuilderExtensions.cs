// Stand-in for the Pomelo MySQL provider of EF Core: the members PrivaNo calls.
using System;
using System.Collections.Generic;

namespace Microsoft.EntityFrameworkCore
{
    public class ServerVersion
    {
        public ServerVersion(Version version) { Version = version; }

        public Version Version { get; }

        public static ServerVersion AutoDetect(string connectionString)
            => throw new NotSupportedException("MySQL provider stand-in not written yet.");
    }

    public class MySqlDbContextOptionsBuilder
    {
        public MySqlDbContextOptionsBuilder EnableRetryOnFailure(int maxRetryCount, TimeSpan maxRetryDelay, ICollection<int> errorNumbersToAdd)
            => this;
    }

    public static class MySqlDbContextOptionsBuilderExtensions
    {
        public static DbContextOptionsBuilder UseMySql(this DbContextOptionsBuilder optionsBuilder, string connectionString,
            ServerVersion serverVersion, Action<MySqlDbContextOptionsBuilder> mySqlOptionsAction = null)
            => throw new NotSupportedException("MySQL provider stand-in not written yet.");

        public static DbContextOptionsBuilder<TContext> UseMySql<TContext>(this DbContextOptionsBuilder<TContext> optionsBuilder, string connectionString,
            ServerVersion serverVersion, Action<MySqlDbContextOptionsBuilder> mySqlOptionsAction = null) where TContext : DbContext
            => (DbContextOptionsBuilder<TContext>)UseMySql((DbContextOptionsBuilder)optionsBuilder, connectionString, serverVersion, mySqlOptionsAction);
    }
}
