// Stand-in for the Pomelo MySQL provider of EF Core: query SQL (LIMIT/OFFSET, CAST, CONCAT) and the string
// and date members PrivaNo's LINQ queries use.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;

namespace Microsoft.EntityFrameworkCore.MySql
{
    public class MySqlQuerySqlGeneratorFactory : IQuerySqlGeneratorFactory
    {
        private readonly QuerySqlGeneratorDependencies _dependencies;

        public MySqlQuerySqlGeneratorFactory(QuerySqlGeneratorDependencies dependencies) => _dependencies = dependencies;

        public QuerySqlGenerator Create() => new MySqlQuerySqlGenerator(_dependencies);
    }

    public class MySqlQuerySqlGenerator : QuerySqlGenerator
    {
        public MySqlQuerySqlGenerator(QuerySqlGeneratorDependencies dependencies) : base(dependencies) { }

        protected override void GenerateLimitOffset(SelectExpression selectExpression)
        {
            if (selectExpression.Limit == null && selectExpression.Offset == null) return;
            Sql.AppendLine().Append("LIMIT ");
            // MySQL has no OFFSET without LIMIT: the largest row count stands for "all".
            if (selectExpression.Limit != null) Visit(selectExpression.Limit);
            else Sql.Append("18446744073709551615");
            if (selectExpression.Offset != null)
            {
                Sql.Append(" OFFSET ");
                Visit(selectExpression.Offset);
            }
        }

        // MySQL's + only adds numbers: strings are joined with CONCAT.
        protected override Expression VisitSqlBinary(SqlBinaryExpression sqlBinaryExpression)
        {
            if (sqlBinaryExpression.OperatorType != ExpressionType.Add || sqlBinaryExpression.Type != typeof(string))
                return base.VisitSqlBinary(sqlBinaryExpression);
            Sql.Append("CONCAT(");
            Visit(sqlBinaryExpression.Left);
            Sql.Append(", ");
            Visit(sqlBinaryExpression.Right);
            Sql.Append(")");
            return sqlBinaryExpression;
        }

        // CAST takes MySQL's own target names, not column types.
        protected override Expression VisitSqlUnary(SqlUnaryExpression sqlUnaryExpression)
        {
            if (sqlUnaryExpression.OperatorType != ExpressionType.Convert) return base.VisitSqlUnary(sqlUnaryExpression);
            var type = Nullable.GetUnderlyingType(sqlUnaryExpression.Type) ?? sqlUnaryExpression.Type;
            Sql.Append("CAST(");
            Visit(sqlUnaryExpression.Operand);
            Sql.Append(" AS ").Append(
                type == typeof(decimal) ? "decimal(65,30)"
                : type == typeof(double) || type == typeof(float) ? "double"
                : type == typeof(string) ? "char"
                : type == typeof(DateTime) ? "datetime(6)"
                : "signed").Append(")");
            return sqlUnaryExpression;
        }
    }

    public class MySqlMethodCallTranslatorProvider : RelationalMethodCallTranslatorProvider
    {
        /// <summary>
        /// Only the string translator below is added here, so among method calls just the
        /// relational base ones and those five string methods reach SQL; Pomelo also registers
        /// translators for further string methods such as Trim, Substring, Replace and IndexOf, and
        /// for math, dates and more.
        /// </summary>
        public MySqlMethodCallTranslatorProvider(RelationalMethodCallTranslatorProviderDependencies dependencies) : base(dependencies)
            => AddTranslators(new IMethodCallTranslator[] { new MySqlStringMethodTranslator(dependencies.SqlExpressionFactory) });
    }

    public class MySqlMemberTranslatorProvider : RelationalMemberTranslatorProvider
    {
        public MySqlMemberTranslatorProvider(RelationalMemberTranslatorProviderDependencies dependencies) : base(dependencies)
            => AddTranslators(new IMemberTranslator[] { new MySqlDateTimeMemberTranslator(dependencies.SqlExpressionFactory) });
    }

    /// <summary>ToLower, ToUpper, Contains, StartsWith and EndsWith on string columns.</summary>
    public class MySqlStringMethodTranslator : IMethodCallTranslator
    {
        private readonly ISqlExpressionFactory _sql;

        public MySqlStringMethodTranslator(ISqlExpressionFactory sqlExpressionFactory) => _sql = sqlExpressionFactory;

        public SqlExpression Translate(SqlExpression instance, MethodInfo method, IReadOnlyList<SqlExpression> arguments)
        {
            if (instance == null || method.DeclaringType != typeof(string)) return null;
            if (arguments.Count == 0)
            {
                return method.Name == nameof(string.ToLower) ? _sql.Function("LOWER", new[] { instance }, typeof(string), instance.TypeMapping)
                    : method.Name == nameof(string.ToUpper) ? _sql.Function("UPPER", new[] { instance }, typeof(string), instance.TypeMapping)
                    : null;
            }
            if (arguments.Count != 1 || arguments[0].Type != typeof(string)) return null;

            var text = _sql.ApplyTypeMapping(arguments[0], instance.TypeMapping);
            var intMapping = _sql.FindMapping(typeof(int));
            switch (method.Name)
            {
                case nameof(string.Contains):
                    return _sql.GreaterThan(_sql.Function("LOCATE", new[] { text, instance }, typeof(int), intMapping), _sql.Constant(0, intMapping));
                case nameof(string.StartsWith):
                case nameof(string.EndsWith):
                    var length = _sql.Function("CHAR_LENGTH", new[] { text }, typeof(int), intMapping);
                    var part = _sql.Function(method.Name == nameof(string.StartsWith) ? "LEFT" : "RIGHT",
                        new[] { instance, length }, typeof(string), instance.TypeMapping);
                    return _sql.Equal(part, text);
                default:
                    return null;
            }
        }
    }

    /// <summary>Date, Year, Month and Day of a DateTime column.</summary>
    public class MySqlDateTimeMemberTranslator : IMemberTranslator
    {
        private readonly ISqlExpressionFactory _sql;

        public MySqlDateTimeMemberTranslator(ISqlExpressionFactory sqlExpressionFactory) => _sql = sqlExpressionFactory;

        /// <summary>
        /// Only Date, Year, Month and Day are translated in this stub; any other DateTime member
        /// gives null, so a query using it cannot be translated, whereas Pomelo also translates
        /// Hour, Minute, Second, DayOfYear, Now, UtcNow, Today and other members.
        /// </summary>
        public SqlExpression Translate(SqlExpression instance, MemberInfo member, Type returnType)
        {
            if (instance == null || member.DeclaringType != typeof(DateTime)) return null;
            switch (member.Name)
            {
                case nameof(DateTime.Date):
                    return _sql.Function("DATE", new[] { instance }, returnType, instance.TypeMapping);
                case nameof(DateTime.Year):
                case nameof(DateTime.Month):
                case nameof(DateTime.Day):
                    return _sql.Function(member.Name.ToUpperInvariant(), new[] { instance }, returnType, _sql.FindMapping(typeof(int)));
                default:
                    return null;
            }
        }
    }
}
