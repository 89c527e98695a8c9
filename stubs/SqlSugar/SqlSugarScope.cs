// Stand-in for SqlSugar, which the NuGet registry here does not serve: only the members that the Renvevo client calls,
// doing the work on SQLite through Microsoft.Data.Sqlite. Conditions of queries are applied in memory to the rows read.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Sqlite;

namespace SqlSugar
{
    /// <summary>
    /// Maps classes marked with the attributes to SQLite tables by reflection: CodeFirstProvider
    /// creates or widens tables, SugarInsertable writes rows, and Queryable reads whole tables back
    /// into objects, all through one AdoProvider that owns a single connection and the open
    /// transaction. SqlSugar's scope gives each thread or async flow its own connection, but every
    /// caller here shares that one connection and its transaction.
    /// </summary>
    public class SqlSugarScope
    {
        public SqlSugarScope(ConnectionConfig config, Action<SqlSugarScope> configure)
        {
            Ado = new AdoProvider(new SqliteConnection(config.ConnectionString), Aop);
            DbMaintenance = new DbMaintenanceProvider(Ado);
            CodeFirst = new CodeFirstProvider(Ado);
            configure(this);
        }

        public AopProvider Aop { get; } = new AopProvider();

        public AdoProvider Ado { get; }

        public DbMaintenanceProvider DbMaintenance { get; }

        public CodeFirstProvider CodeFirst { get; }

        public SugarInsertable<T> Insertable<T>(T entity) where T : class, new()
        {
            return new SugarInsertable<T>(Ado, new List<T> { entity });
        }

        public SugarInsertable<T> Insertable<T>(List<T> entities) where T : class, new()
        {
            return new SugarInsertable<T>(Ado, entities);
        }

        public SugarQueryable<T> Queryable<T>() where T : class, new()
        {
            PropertyInfo[] columns = EntityInfo.Columns(typeof(T));
            return new SugarQueryable<T>(this, () => Ado.Query($"SELECT * FROM \"{EntityInfo.TableName(typeof(T))}\"", reader =>
            {
                T entity = new T();
                foreach (PropertyInfo column in columns)
                {
                    int ordinal = reader.GetOrdinal(column.Name);
                    column.SetValue(entity, reader.IsDBNull(ordinal) ? null : EntityInfo.FromDb(reader.GetValue(ordinal), column.PropertyType));
                }
                return entity;
            }));
        }
    }

    public class AopProvider
    {
        /// <summary>
        /// The hook receives Microsoft.Data.Sqlite parameters here, where SqlSugar passes its own
        /// SugarParameter array.
        /// </summary>
        public Action<string, SqliteParameter[]>? OnLogExecuting { get; set; }
    }

    public class AdoProvider
    {
        private readonly SqliteConnection _connection;
        private readonly AopProvider _aop;
        private SqliteTransaction? _transaction;

        internal AdoProvider(SqliteConnection connection, AopProvider aop)
        {
            _connection = connection;
            _aop = aop;
        }

        public void BeginTran()
        {
            Open();
            _transaction = _connection.BeginTransaction();
        }

        public void CommitTran()
        {
            _transaction?.Commit();
            _transaction = null;
        }

        public void RollbackTran()
        {
            _transaction?.Rollback();
            _transaction = null;
        }

        /// <summary>
        /// Opens the connection at first use; SQLite creates the database file then.
        /// </summary>
        internal void Open()
        {
            if (_connection.State != ConnectionState.Open)
                _connection.Open();
        }

        internal int ExecuteCommand(string sql, params SqliteParameter[] parameters)
        {
            using SqliteCommand command = CreateCommand(sql, parameters);
            return command.ExecuteNonQuery();
        }

        internal List<T> Query<T>(string sql, Func<SqliteDataReader, T> read)
        {
            using SqliteCommand command = CreateCommand(sql, Array.Empty<SqliteParameter>());
            using SqliteDataReader reader = command.ExecuteReader();
            List<T> rows = new List<T>();
            while (reader.Read())
                rows.Add(read(reader));
            return rows;
        }

        private SqliteCommand CreateCommand(string sql, SqliteParameter[] parameters)
        {
            Open();
            _aop.OnLogExecuting?.Invoke(sql, parameters);
            SqliteCommand command = _connection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = _transaction;
            command.Parameters.AddRange(parameters);
            return command;
        }
    }

    public class DbMaintenanceProvider
    {
        private readonly AdoProvider _ado;

        internal DbMaintenanceProvider(AdoProvider ado)
        {
            _ado = ado;
        }

        public bool CreateDatabase()
        {
            _ado.Open();
            return true;
        }
    }

    public class CodeFirstProvider
    {
        private readonly AdoProvider _ado;

        internal CodeFirstProvider(AdoProvider ado)
        {
            _ado = ado;
        }

        /// <summary>
        /// Creates the table of the entity, or adds the columns that the entity has and the table lacks.
        /// </summary>
        public void InitTables(Type entityType)
        {
            string table = EntityInfo.TableName(entityType);
            PropertyInfo[] columns = EntityInfo.Columns(entityType);
            _ado.ExecuteCommand($"CREATE TABLE IF NOT EXISTS \"{table}\" ({string.Join(", ", columns.Select(o => ColumnSql(o, true)))})");
            HashSet<string> existing = _ado.Query($"PRAGMA table_info(\"{table}\")", reader => reader.GetString(1)).ToHashSet(StringComparer.OrdinalIgnoreCase);
            foreach (PropertyInfo column in columns.Where(o => !existing.Contains(o.Name)))
                _ado.ExecuteCommand($"ALTER TABLE \"{table}\" ADD COLUMN {ColumnSql(column, false)}");
        }

        private static string ColumnSql(PropertyInfo property, bool withConstraint)
        {
            SugarColumn attribute = property.GetCustomAttribute<SugarColumn>() ?? new SugarColumn();
            Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            string dataType = attribute.ColumnDataType
                ?? (type == typeof(string) || type == typeof(Guid) ? "varchar" : type == typeof(DateTime) ? "datetime" : "integer");
            if (dataType == "varchar" && attribute.Length > 0)
                dataType += $"({attribute.Length})";
            string constraint = !withConstraint ? "" : attribute.IsPrimaryKey ? " PRIMARY KEY" : attribute.IsNullable ? "" : " NOT NULL";
            return $"\"{property.Name}\" {dataType}{constraint}";
        }
    }

    public class SugarInsertable<T> where T : class, new()
    {
        private readonly AdoProvider _ado;
        private readonly List<T> _entities;

        internal SugarInsertable(AdoProvider ado, List<T> entities)
        {
            _ado = ado;
            _entities = entities;
        }

        /// <summary>
        /// Inserts the rows and answers how many were written.
        /// </summary>
        public int ExecuteCommand()
        {
            PropertyInfo[] columns = EntityInfo.Columns(typeof(T));
            string sql = $"INSERT INTO \"{EntityInfo.TableName(typeof(T))}\" ({string.Join(", ", columns.Select(o => $"\"{o.Name}\""))}) "
                + $"VALUES ({string.Join(", ", columns.Select(o => "@" + o.Name))})";
            // Runs one INSERT statement per entity, where SqlSugar sends a list as batched
            // multi-row statements.
            return _entities.Sum(entity => _ado.ExecuteCommand(sql, columns.Select(o => new SqliteParameter("@" + o.Name, EntityInfo.ToDb(o.GetValue(entity)))).ToArray()));
        }
    }

    public static class UtilMethods
    {
        /// <summary>
        /// The statement with its parameters written in, for the log.
        /// </summary>
        public static string GetNativeSql(string sql, SqliteParameter[] parameters)
        {
            foreach (SqliteParameter parameter in parameters.OrderByDescending(o => o.ParameterName.Length))
            {
                string value = parameter.Value is DBNull ? "NULL"
                    : parameter.Value is string text ? $"'{text.Replace("'", "''")}'"
                    : Convert.ToString(parameter.Value, CultureInfo.InvariantCulture) ?? "NULL";
                sql = sql.Replace(parameter.ParameterName, value);
            }
            return sql;
        }
    }

    internal static class EntityInfo
    {
        public static string TableName(Type type)
        {
            return type.GetCustomAttribute<SugarTable>()?.TableName ?? type.Name;
        }

        public static PropertyInfo[] Columns(Type type)
        {
            return type.GetProperties().Where(o => o.GetCustomAttribute<SugarColumn>()?.IsIgnore != true).ToArray();
        }

        /// <summary>
        /// Guid columns hold their text form, enums their number.
        /// </summary>
        public static object ToDb(object? value)
        {
            return value switch
            {
                null => DBNull.Value,
                Guid guid => guid.ToString(),
                Enum number => Convert.ToInt64(number),
                _ => value
            };
        }

        public static object FromDb(object value, Type propertyType)
        {
            Type type = Nullable.GetUnderlyingType(propertyType) ?? propertyType;
            if (type == typeof(Guid))
                return Guid.Parse((string)value);
            if (type.IsEnum)
                return Enum.ToObject(type, value);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
