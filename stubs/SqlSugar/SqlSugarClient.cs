// SqlSugar 的替代实现（stubs/）：客户端、插入、Ado、表维护与实体映射，数据存于 SQLite 文件。
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlSugar
{
    public class SqlSugarClient
    {
        private readonly ConnectionConfig _config;

        public SqlSugarClient(ConnectionConfig config)
        {
            _config = config;
            Ado = new AdoProvider(this);
            DbMaintenance = new DbMaintenanceProvider(this);
            CodeFirst = new CodeFirstProvider(this);
        }

        public AdoProvider Ado { get; }
        public DbMaintenanceProvider DbMaintenance { get; }
        public CodeFirstProvider CodeFirst { get; }

        // 每次操作新建并打开连接，由调用方释放
        internal SqliteConnection Open()
        {
            var conn = new SqliteConnection(_config.ConnectionString);
            conn.Open();
            return conn;
        }

        // 读取某实体表的全部行
        internal List<object> LoadAll(Type type)
        {
            var result = new List<object>();
            using var conn = Open();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = $"SELECT * FROM {Mapping.Quote(Mapping.TableName(type))}";
            using var reader = cmd.ExecuteReader();
            var props = Mapping.Props(type).ToDictionary(p => p.Name, StringComparer.OrdinalIgnoreCase);
            while (reader.Read())
            {
                var obj = Activator.CreateInstance(type);
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    if (reader.IsDBNull(i) || !props.TryGetValue(reader.GetName(i), out var p)) continue;
                    p.SetValue(obj, Mapping.FromDb(reader.GetValue(i), p.PropertyType));
                }
                result.Add(obj);
            }
            return result;
        }

        internal List<T> LoadAll<T>() => LoadAll(typeof(T)).Cast<T>().ToList();

        /// <summary>
        /// No SQL is built here. LoadAll reads whole tables, and later filters and joins run in
        /// memory, whereas SqlSugar turns the query chain into SQL.
        /// </summary>
        public SugarQueryable<T> Queryable<T>() where T : class, new()
            => new SugarQueryable<T>(this, LoadAll<T>);

        public SugarQueryable<T, T2> Queryable<T, T2>(Expression<Func<T, T2, object[]>> joinExpression)
            where T : class, new() where T2 : class, new()
        {
            // 第 0 个元素为连接类型（常量），第 1 个为连接条件
            var body = (NewArrayExpression)joinExpression.Body;
            var joinType = (JoinType)Expression.Lambda<Func<object>>(body.Expressions[0]).Compile()();
            var f = joinExpression.Compile();
            return new SugarQueryable<T, T2>(this, () =>
                SugarQueryable<T>.Join(LoadAll<T>(), LoadAll<T2>(), (a, b) => (bool)f(a, b)[1], joinType == JoinType.Left));
        }

        public InsertableProvider<T> Insertable<T>(T insertObj) => new InsertableProvider<T>(this, new List<T> { insertObj });

        public InsertableProvider<T> Insertable<T>(List<T> insertObjs) => new InsertableProvider<T>(this, insertObjs);
    }

    public class AdoProvider
    {
        private readonly SqlSugarClient _db;
        internal AdoProvider(SqlSugarClient db) { _db = db; }

        public int ExecuteCommand(string sql)
        {
            using var conn = _db.Open();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            return cmd.ExecuteNonQuery();
        }
    }

    public class DbMaintenanceProvider
    {
        private readonly SqlSugarClient _db;
        internal DbMaintenanceProvider(SqlSugarClient db) { _db = db; }

        /// <summary>
        /// isCache is ignored and sqlite_master is queried on every call, whereas SqlSugar can
        /// answer from its table cache when isCache is true.
        /// </summary>
        public bool IsAnyTable(string tableName, bool isCache)
        {
            using var conn = _db.Open();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = "SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = $n COLLATE NOCASE";
            cmd.Parameters.AddWithValue("$n", tableName);
            return Convert.ToInt64(cmd.ExecuteScalar()) > 0;
        }

        /// <summary>
        /// Only DbColumnName is filled, whereas SqlSugar also reports each column's data type,
        /// length, nullability, primary key and identity.
        /// </summary>
        public List<DbColumnInfo> GetColumnInfosByTableName(string tableName, bool isCache)
        {
            var list = new List<DbColumnInfo>();
            using var conn = _db.Open();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = $"PRAGMA table_info({Mapping.Quote(tableName)})";
            using var reader = cmd.ExecuteReader();
            while (reader.Read()) list.Add(new DbColumnInfo { DbColumnName = reader.GetString(reader.GetOrdinal("name")) });
            return list;
        }
    }

    public class CodeFirstProvider
    {
        private readonly SqlSugarClient _db;
        internal CodeFirstProvider(SqlSugarClient db) { _db = db; }

        /// <summary>
        /// An existing table is left as it is, so new properties get no column, whereas SqlSugar's
        /// InitTables adds missing columns to an existing table.
        /// </summary>
        public void InitTables(Type entityType)
        {
            var cols = Mapping.Props(entityType).Select(Mapping.ColumnDef);
            _db.Ado.ExecuteCommand($"CREATE TABLE IF NOT EXISTS {Mapping.Quote(Mapping.TableName(entityType))} ({string.Join(", ", cols)})");
        }
    }

    // 插入：行可以是实体，也可以是 Dictionary<string, object>（键即列名）
    public class InsertableProvider<T>
    {
        private readonly SqlSugarClient _db;
        private readonly List<T> _rows;
        private string _table;

        internal InsertableProvider(SqlSugarClient db, List<T> rows)
        {
            _db = db;
            _rows = rows;
            _table = Mapping.TableName(typeof(T));
        }

        public InsertableProvider<T> AS(string tableName)
        {
            _table = tableName;
            return this;
        }

        public int ExecuteCommand()
        {
            using var conn = _db.Open();
            using var tx = conn.BeginTransaction();
            int count = 0;
            foreach (var row in _rows)
            {
                var values = Columns(row);
                using var cmd = conn.CreateCommand();
                cmd.Transaction = tx;
                cmd.CommandText = InsertSql(values.Select(kv => kv.Key), values.Select((kv, i) => "$p" + i));
                for (int i = 0; i < values.Count; i++) cmd.Parameters.AddWithValue("$p" + i, Mapping.ToDb(values[i].Value));
                count += cmd.ExecuteNonQuery();
            }
            tx.Commit();
            return count;
        }

        public string ToSqlString()
        {
            var sb = new StringBuilder();
            foreach (var row in _rows)
            {
                var values = Columns(row);
                sb.Append(InsertSql(values.Select(kv => kv.Key), values.Select(kv => Mapping.Literal(kv.Value)))).Append(";\n");
            }
            return sb.ToString();
        }

        private string InsertSql(IEnumerable<string> cols, IEnumerable<string> vals)
            => $"INSERT INTO {Mapping.Quote(_table)} ({string.Join(",", cols.Select(Mapping.Quote))}) VALUES ({string.Join(",", vals)})";

        // 取一行的列名与值；实体跳过值为 0 的自增列
        private static List<KeyValuePair<string, object>> Columns(T row)
        {
            if (row is IDictionary<string, object> dict) return dict.ToList();
            // A nonzero identity value is inserted here, whereas SqlSugar leaves identity columns
            // out of inserts unless identity insert is turned on.
            return Mapping.Props(row.GetType())
                .Select(p => new KeyValuePair<string, object>(p.Name, p.GetValue(row)))
                .Where(kv => !(Mapping.Col(row.GetType(), kv.Key)?.IsIdentity == true && (kv.Value == null || Convert.ToInt64(kv.Value) == 0)))
                .ToList();
        }
    }

    // 实体映射与值转换
    internal static class Mapping
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private static readonly ConcurrentDictionary<Type, List<PropertyInfo>> Cache = new();
        private static readonly Type[] Simple = { typeof(string), typeof(int), typeof(long), typeof(short), typeof(byte), typeof(bool), typeof(decimal), typeof(double), typeof(float), typeof(DateTime) };

        public static Type Under(Type t) => Nullable.GetUnderlyingType(t) ?? t;

        public static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

        public static string TableName(Type t) => t.GetCustomAttribute<SugarTable>()?.TableName ?? t.Name;

        /// <summary>
        /// Only the listed simple types map to columns, so Guid and enum properties are neither
        /// stored nor read, whereas SqlSugar maps both.
        /// </summary>
        public static List<PropertyInfo> Props(Type t) => Cache.GetOrAdd(t, type => type
            .GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && Simple.Contains(Under(p.PropertyType))
                        && p.GetCustomAttribute<SugarColumn>()?.IsIgnore != true)
            .DistinctBy(p => p.Name)
            .ToList());

        public static SugarColumn Col(Type t, string prop) => Props(t).First(p => p.Name == prop).GetCustomAttribute<SugarColumn>();

        public static string ColumnDef(PropertyInfo p)
        {
            var c = p.GetCustomAttribute<SugarColumn>();
            var t = Under(p.PropertyType);
            string type = t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(byte) || t == typeof(bool) ? "INTEGER"
                : t == typeof(decimal) || t == typeof(double) || t == typeof(float) ? "REAL" : "TEXT";
            // The column is always named after the property, whereas SqlSugar uses SugarColumn's
            // ColumnName when it is set.
            var def = Quote(p.Name) + " " + type;
            if (c?.IsPrimaryKey == true) def = Quote(p.Name) + (c.IsIdentity ? " INTEGER PRIMARY KEY AUTOINCREMENT" : " " + type + " PRIMARY KEY");
            else if (c != null && !c.IsNullable) def += " NOT NULL";
            if (!string.IsNullOrEmpty(c?.DefaultValue)) def += " DEFAULT '" + c.DefaultValue.Replace("'", "''") + "'";
            return def;
        }

        // 数据库值 → 属性类型（调用前已排除 DBNull）
        public static object FromDb(object v, Type propType)
        {
            var t = Under(propType);
            if (t == typeof(int)) return Convert.ToInt32(v, Inv);
            if (t == typeof(bool)) return Convert.ToBoolean(v, Inv);
            if (t == typeof(decimal)) return Convert.ToDecimal(v, Inv);
            if (t == typeof(DateTime)) return v is string s ? DateTime.Parse(s, Inv) : Convert.ToDateTime(v, Inv);
            if (t == typeof(string)) return Convert.ToString(v, Inv);
            return Convert.ChangeType(v, t, Inv);
        }

        // 属性/字典值 → 参数值
        public static object ToDb(object v) => v switch
        {
            null => DBNull.Value,
            bool b => b ? 1L : 0L,
            string or DateTime or long or int or short or byte or double or float or decimal => v,
            Enum => Convert.ToInt64(v, Inv),
            _ => Convert.ToString(v, Inv) ?? (object)DBNull.Value,
        };

        // 值 → SQL 字面量
        public static string Literal(object v) => v switch
        {
            null or DBNull => "NULL",
            bool b => b ? "1" : "0",
            DateTime d => "'" + d.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", Inv) + "'",
            long or int or short or byte or double or float or decimal => ((IFormattable)v).ToString(null, Inv),
            _ => "'" + Convert.ToString(v, Inv)!.Replace("'", "''") + "'",
        };
    }
}
