// Stand-in for the Pomelo MySQL provider of EF Core: the provider's services (connection, database
// creation, type mappings, quoting, INSERT/UPDATE commands, CREATE TABLE, retries) written on EF
// Core 3.1's relational extension points and MySqlConnector.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;
using Microsoft.EntityFrameworkCore.Metadata.Conventions.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;
using Microsoft.Extensions.DependencyInjection;
using MySqlConnector;

namespace Microsoft.EntityFrameworkCore.MySql
{
    public static class MySqlServiceCollectionExtensions
    {
        public static IServiceCollection AddEntityFrameworkMySql(this IServiceCollection services)
        {
            new EntityFrameworkRelationalServicesBuilder(services)
                .TryAdd<LoggingDefinitions, MySqlLoggingDefinitions>()
                .TryAdd<IDatabaseProvider, DatabaseProvider<MySqlOptionsExtension>>()
                .TryAdd<IRelationalTypeMappingSource, MySqlTypeMappingSource>()
                .TryAdd<IProviderConventionSetBuilder, MySqlConventionSetBuilder>()
                .TryAdd<ISqlGenerationHelper, MySqlSqlGenerationHelper>()
                .TryAdd<IRelationalConnection, MySqlRelationalConnection>()
                .TryAdd<IRelationalDatabaseCreator, MySqlDatabaseCreator>()
                .TryAdd<IMigrationsSqlGenerator, MySqlMigrationsSqlGenerator>()
                .TryAdd<IUpdateSqlGenerator, MySqlUpdateSqlGenerator>()
                .TryAdd<IModificationCommandBatchFactory, MySqlModificationCommandBatchFactory>()
                .TryAdd<IQuerySqlGeneratorFactory, MySqlQuerySqlGeneratorFactory>()
                .TryAdd<IMethodCallTranslatorProvider, MySqlMethodCallTranslatorProvider>()
                .TryAdd<IMemberTranslatorProvider, MySqlMemberTranslatorProvider>()
                .TryAddCoreServices();
            return services;
        }
    }

    public class MySqlLoggingDefinitions : RelationalLoggingDefinitions { }

    // The relational conventions: table names from the DbSets, [Column(TypeName = ...)], etc.
    public class MySqlConventionSetBuilder : RelationalConventionSetBuilder
    {
        public MySqlConventionSetBuilder(ProviderConventionSetBuilderDependencies dependencies, RelationalConventionSetBuilderDependencies relationalDependencies)
            : base(dependencies, relationalDependencies) { }
    }

    public class MySqlRelationalConnection : RelationalConnection
    {
        public MySqlRelationalConnection(RelationalConnectionDependencies dependencies) : base(dependencies) { }

        protected override DbConnection CreateDbConnection() => new MySqlConnection(ConnectionString);
    }

    /// <summary>Creates, finds and drops the database named in the connection string.</summary>
    public class MySqlDatabaseCreator : RelationalDatabaseCreator
    {
        public MySqlDatabaseCreator(RelationalDatabaseCreatorDependencies dependencies) : base(dependencies) { }

        private string DatabaseName => new MySqlConnectionStringBuilder(Dependencies.Connection.ConnectionString).Database;

        // Runs on a connection to the server alone, since the database may not exist.
        private object ExecuteOnServer(string sql)
        {
            var builder = new MySqlConnectionStringBuilder(Dependencies.Connection.ConnectionString) { Database = "" };
            using (var connection = new MySqlConnection(builder.ConnectionString))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = sql;
                command.Parameters.AddWithValue("@db", DatabaseName);
                return command.ExecuteScalar();
            }
        }

        private string QuotedName => Dependencies.SqlGenerationHelper.DelimitIdentifier(DatabaseName);

        public override bool Exists()
            => Convert.ToInt64(ExecuteOnServer("SELECT COUNT(*) FROM information_schema.SCHEMATA WHERE SCHEMA_NAME = @db")) > 0;

        public override bool HasTables()
            => Convert.ToInt64(ExecuteOnServer("SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA = @db")) > 0;

        public override void Create() => ExecuteOnServer("CREATE DATABASE " + QuotedName + " CHARACTER SET utf8mb4");

        public override void Delete()
        {
            MySqlConnection.ClearAllPools();
            ExecuteOnServer("DROP DATABASE " + QuotedName);
        }
    }

    public class MySqlSqlGenerationHelper : RelationalSqlGenerationHelper
    {
        public MySqlSqlGenerationHelper(RelationalSqlGenerationHelperDependencies dependencies) : base(dependencies) { }

        public override string DelimitIdentifier(string identifier) => "`" + identifier.Replace("`", "``") + "`";

        public override void DelimitIdentifier(StringBuilder builder, string identifier) => builder.Append(DelimitIdentifier(identifier));
    }

    /// <summary>
    /// Store types for the model's columns. Columns typed "REAL" are DOUBLE on MySQL, read into
    /// decimal properties; other decimals default to decimal(18,2).
    /// </summary>
    public class MySqlTypeMappingSource : RelationalTypeMappingSource
    {
        private static readonly RelationalTypeMapping Int = new IntTypeMapping("int", DbType.Int32);
        private static readonly RelationalTypeMapping Long = new LongTypeMapping("bigint", DbType.Int64);
        private static readonly RelationalTypeMapping Bool = new BoolTypeMapping("tinyint(1)", DbType.Boolean);
        private static readonly RelationalTypeMapping Double = new DoubleTypeMapping("double", DbType.Double);
        /// <summary>
        /// Decimals without a store type get decimal(18,2) here, whereas Pomelo defaults to
        /// decimal(65,30).
        /// </summary>
        private static readonly RelationalTypeMapping Decimal = new DecimalTypeMapping("decimal(18,2)", System.Data.DbType.Decimal);
        private static readonly RelationalTypeMapping RealDecimal = new DecimalTypeMapping("double", DbType.Decimal);
        private static readonly RelationalTypeMapping DateTime = new MySqlDateTimeTypeMapping("datetime(6)");
        private static readonly RelationalTypeMapping Blob = new ByteArrayTypeMapping("longblob", DbType.Binary);

        public MySqlTypeMappingSource(TypeMappingSourceDependencies dependencies, RelationalTypeMappingSourceDependencies relationalDependencies)
            : base(dependencies, relationalDependencies) { }

        protected override RelationalTypeMapping FindMapping(in RelationalTypeMappingInfo mappingInfo)
        {
            var clrType = mappingInfo.ClrType;
            var storeType = mappingInfo.StoreTypeNameBase?.ToLowerInvariant();
            RelationalTypeMapping mapping;
            // Only the CLR and store types tested below get a mapping. Others, such as Guid,
            // short, float or DateTimeOffset, get null here, while Pomelo maps them (a Guid, for
            // example, to char(36)).
            if (clrType == typeof(string) || (clrType == null && (storeType == "longtext" || storeType == "varchar")))
            {
                // Keys and indexed columns need a bounded length.
                var size = mappingInfo.Size ?? (mappingInfo.IsKeyOrIndex ? 255 : (int?)null);
                mapping = new MySqlStringTypeMapping(size == null ? "longtext" : $"varchar({size})", size);
            }
            else if (clrType == typeof(decimal) && (storeType == "real" || storeType == "double")) mapping = RealDecimal;
            else if (clrType == typeof(decimal) || (clrType == null && storeType == "decimal")) mapping = Decimal;
            else if (clrType == typeof(int) || (clrType == null && storeType == "int")) mapping = Int;
            else if (clrType == typeof(long) || (clrType == null && storeType == "bigint")) mapping = Long;
            else if (clrType == typeof(bool) || (clrType == null && storeType == "tinyint")) mapping = Bool;
            else if (clrType == typeof(double) || (clrType == null && (storeType == "double" || storeType == "real"))) mapping = Double;
            else if (clrType == typeof(System.DateTime) || (clrType == null && storeType == "datetime")) mapping = DateTime;
            else if (clrType == typeof(byte[]) || (clrType == null && storeType == "longblob")) mapping = Blob;
            else return null;

            return mappingInfo.StoreTypeName != null && !string.Equals(mappingInfo.StoreTypeName, mapping.StoreType, StringComparison.OrdinalIgnoreCase)
                ? mapping.Clone(mappingInfo.StoreTypeName, mapping.Size)
                : mapping;
        }
    }

    public class MySqlStringTypeMapping : StringTypeMapping
    {
        public MySqlStringTypeMapping(string storeType, int? size) : base(storeType, System.Data.DbType.String, true, size) { }

        protected MySqlStringTypeMapping(RelationalTypeMappingParameters parameters) : base(parameters) { }

        protected override RelationalTypeMapping Clone(RelationalTypeMappingParameters parameters) => new MySqlStringTypeMapping(parameters);

        // MySQL reads a backslash in a literal as an escape.
        protected override string GenerateNonNullSqlLiteral(object value)
            => "'" + value.ToString().Replace("\\", "\\\\").Replace("'", "''") + "'";
    }

    public class MySqlDateTimeTypeMapping : DateTimeTypeMapping
    {
        public MySqlDateTimeTypeMapping(string storeType) : base(storeType, System.Data.DbType.DateTime) { }

        protected MySqlDateTimeTypeMapping(RelationalTypeMappingParameters parameters) : base(parameters) { }

        protected override RelationalTypeMapping Clone(RelationalTypeMappingParameters parameters) => new MySqlDateTimeTypeMapping(parameters);

        protected override string SqlLiteralFormatString => "'{0:yyyy-MM-dd HH:mm:ss.ffffff}'";
    }

    /// <summary>
    /// INSERT reads the generated key back with LAST_INSERT_ID(); UPDATE and DELETE report the
    /// matched rows with ROW_COUNT() (MySqlConnector connects with found-rows on by default).
    /// </summary>
    public class MySqlUpdateSqlGenerator : UpdateSqlGenerator
    {
        public MySqlUpdateSqlGenerator(UpdateSqlGeneratorDependencies dependencies) : base(dependencies) { }

        protected override void AppendIdentityWhereCondition(StringBuilder commandStringBuilder, ColumnModification columnModification)
            => commandStringBuilder.Append(SqlGenerationHelper.DelimitIdentifier(columnModification.ColumnName)).Append(" = LAST_INSERT_ID()");

        protected override void AppendRowsAffectedWhereCondition(StringBuilder commandStringBuilder, int expectedRowsAffected)
            => commandStringBuilder.Append("ROW_COUNT() = ").Append(expectedRowsAffected);

        protected override ResultSetMapping AppendSelectAffectedCountCommand(StringBuilder commandStringBuilder, string name, string schema, int commandPosition)
        {
            commandStringBuilder.Append("SELECT ROW_COUNT()").Append(SqlGenerationHelper.StatementTerminator).AppendLine();
            return ResultSetMapping.LastInResultSet;
        }
    }

    public class MySqlModificationCommandBatchFactory : IModificationCommandBatchFactory
    {
        private readonly ModificationCommandBatchFactoryDependencies _dependencies;

        public MySqlModificationCommandBatchFactory(ModificationCommandBatchFactoryDependencies dependencies) => _dependencies = dependencies;

        /// <summary>
        /// Each INSERT, UPDATE or DELETE goes to the server as its own batch here, while Pomelo
        /// groups several commands into one round trip.
        /// </summary>
        public ModificationCommandBatch Create() => new SingularModificationCommandBatch(_dependencies);
    }

    /// <summary>CREATE TABLE as EF Core writes it, with AUTO_INCREMENT on generated integer keys.</summary>
    public class MySqlMigrationsSqlGenerator : MigrationsSqlGenerator
    {
        public MySqlMigrationsSqlGenerator(MigrationsSqlGeneratorDependencies dependencies) : base(dependencies) { }

        protected override void ColumnDefinition(string schema, string table, string name, ColumnOperation operation, IModel model, MigrationCommandListBuilder builder)
        {
            // Only AUTO_INCREMENT is added on top of EF Core's generic migration SQL, while Pomelo
            // writes MySQL-specific statements for many other operations as well.
            base.ColumnDefinition(schema, table, name, operation, model, builder);
            var property = FindProperty(model, schema, table, name);
            if (property != null && property.ValueGenerated == ValueGenerated.OnAdd && property.IsPrimaryKey()
                && (property.ClrType == typeof(int) || property.ClrType == typeof(long)))
            {
                builder.Append(" AUTO_INCREMENT");
            }
        }
    }

    /// <summary>Retries the operation when MySqlConnector calls the error transient, or its number is listed.</summary>
    public class MySqlRetryingExecutionStrategy : ExecutionStrategy
    {
        private readonly ICollection<int> _errorNumbersToAdd;

        public MySqlRetryingExecutionStrategy(ExecutionStrategyDependencies dependencies, int maxRetryCount, TimeSpan maxRetryDelay, ICollection<int> errorNumbersToAdd)
            : base(dependencies, maxRetryCount, maxRetryDelay)
            => _errorNumbersToAdd = errorNumbersToAdd;

        protected override bool ShouldRetryOn(Exception exception)
            => exception is MySqlException e && (e.IsTransient || (_errorNumbersToAdd?.Contains(e.Number) ?? false));
    }
}
