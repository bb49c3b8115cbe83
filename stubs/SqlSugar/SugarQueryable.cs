// SqlSugar 的替代实现（stubs/）：查询对象，延迟执行，过滤/排序/连接都在内存中对已读出的行进行。
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;

namespace SqlSugar
{
    public class SugarQueryable<T>
    {
        private readonly SqlSugarClient _db;
        private Func<List<T>> _load;

        internal SugarQueryable(SqlSugarClient db, Func<List<T>> load)
        {
            _db = db;
            _load = load;
        }

        public SugarQueryable<T> Where(Expression<Func<T, bool>> expression)
        {
            var f = expression.Compile();
            var prev = _load;
            _load = () => prev().Where(f).ToList();
            return this;
        }

        // 按 Navigate(OneToMany) 填充导航属性：子表外键 == 主表键
        public SugarQueryable<T> Includes<TReturn>(Expression<Func<T, List<TReturn>>> include)
        {
            // Any Navigate is treated as one-to-many, matching child property Name to parent
            // property Name2, whatever navigation type it declares, whereas SqlSugar also loads
            // one-to-one and many-to-many navigations.
            var prop = (PropertyInfo)((MemberExpression)include.Body).Member;
            var nav = prop.GetCustomAttribute<Navigate>() ?? throw new InvalidOperationException($"{prop.Name} 缺少 Navigate 特性");
            var fk = typeof(TReturn).GetProperty(nav.Name);
            var pk = typeof(T).GetProperty(nav.Name2);
            var prev = _load;
            _load = () =>
            {
                var parents = prev();
                var children = _db.LoadAll(typeof(TReturn)).Cast<TReturn>().ToList();
                foreach (var parent in parents)
                {
                    var key = Convert.ToString(pk.GetValue(parent), CultureInfo.InvariantCulture);
                    prop.SetValue(parent, children.Where(c => key != null && key == Convert.ToString(fk.GetValue(c), CultureInfo.InvariantCulture)).ToList());
                }
                return parents;
            };
            return this;
        }

        // 形如 "Id asc, Name desc" 的排序文本
        public SugarQueryable<T> OrderBy(string orderFields)
        {
            var prev = _load;
            _load = () =>
            {
                IEnumerable<T> rows = prev();
                IOrderedEnumerable<T> ordered = null;
                foreach (var field in orderFields.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                {
                    var parts = field.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    var p = typeof(T).GetProperty(parts[0].Split('.').Last(), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
                            ?? throw new InvalidOperationException($"排序字段不存在：{parts[0]}");
                    bool desc = parts.Length > 1 && parts[1].Equals("desc", StringComparison.OrdinalIgnoreCase);
                    Func<T, object> key = x => p.GetValue(x);
                    ordered = ordered == null
                        ? (desc ? rows.OrderByDescending(key, Comparer<object>.Default) : rows.OrderBy(key, Comparer<object>.Default))
                        : (desc ? ordered.ThenByDescending(key, Comparer<object>.Default) : ordered.ThenBy(key, Comparer<object>.Default));
                }
                return (ordered ?? rows).ToList();
            };
            return this;
        }

        public SugarQueryable<T, T2> LeftJoin<T2>(Expression<Func<T, T2, bool>> joinExpression) where T2 : class, new()
        {
            var f = joinExpression.Compile();
            var prev = _load;
            return new SugarQueryable<T, T2>(_db, () => Join(prev(), _db.LoadAll<T2>(), f, true));
        }

        public List<T> ToList() => _load();

        /// <summary>
        /// The whole load runs synchronously before a completed task is returned, whereas
        /// SqlSugar's ToListAsync queries the database asynchronously.
        /// </summary>
        public Task<List<T>> ToListAsync() => Task.FromResult(ToList());

        // 内存连接；左连接时无匹配的左行配一个全默认值的右行
        internal static List<(T, T2)> Join<T2>(List<T> left, List<T2> right, Func<T, T2, bool> cond, bool leftJoin) where T2 : class, new()
        {
            var result = new List<(T, T2)>();
            foreach (var a in left)
            {
                var matches = right.Where(b => cond(a, b)).ToList();
                if (matches.Count == 0 && leftJoin) result.Add((a, new T2()));
                result.AddRange(matches.Select(b => (a, b)));
            }
            return result;
        }
    }

    public class SugarQueryable<T, T2>
    {
        private readonly SqlSugarClient _db;
        private Func<List<(T, T2)>> _load;

        internal SugarQueryable(SqlSugarClient db, Func<List<(T, T2)>> load)
        {
            _db = db;
            _load = load;
        }

        public SugarQueryable<T, T2> Where(Expression<Func<T, T2, bool>> expression)
        {
            var f = expression.Compile();
            var prev = _load;
            _load = () => prev().Where(x => f(x.Item1, x.Item2)).ToList();
            return this;
        }

        public SugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression)
        {
            var f = expression.Compile();
            var prev = _load;
            return new SugarQueryable<TResult>(_db, () => prev().Select(x => f(x.Item1, x.Item2)).ToList());
        }
    }
}
