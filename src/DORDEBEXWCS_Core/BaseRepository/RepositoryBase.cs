/*
 * Generic SqlSugar repository. Each call takes its client from IUnitOfWorkManage through Db and
 * runs at once: queries end in ToList, and inserts return the number of affected rows. QueryTabs
 * joins two tables, projects them to a result type and filters on both sides of the projection.
 */
using System.Linq.Expressions;
using SqlSugar;

namespace DORDEBEXWCS_Core.BaseRepository
{
    public interface IRepository<TEntity> : IDependency where TEntity : class, new()
    {
        SqlSugarClient Db { get; }

        List<TEntity> QueryData(Expression<Func<TEntity, bool>> whereExpression);

        List<TEntity> QueryData(Expression<Func<TEntity, bool>> whereExpression, Dictionary<string, OrderByType> orderBy);

        int AddData(TEntity entity);

        int AddData(List<TEntity> entities);

        List<TResult> QueryTabs<T, T2, TResult>(Expression<Func<T, T2, object[]>> joinExpression, Expression<Func<T, T2, TResult>> selectExpression,
            Expression<Func<T, T2, bool>> whereExpressionT1, Expression<Func<TResult, bool>> whereExpression) where T : class, new() where T2 : class, new();
    }

    /// <summary>
    /// 仓储基类
    /// </summary>
    public class RepositoryBase<TEntity> : IRepository<TEntity> where TEntity : class, new()
    {
        private readonly IUnitOfWorkManage _unitOfWorkManage;

        public RepositoryBase(IUnitOfWorkManage unitOfWorkManage)
        {
            _unitOfWorkManage = unitOfWorkManage;
        }

        /// <summary>
        /// Read on every access. With the DbSetup registration this is always the same singleton
        /// client.
        /// </summary>
        public SqlSugarClient Db => _unitOfWorkManage.GetDbClient();

        public List<TEntity> QueryData(Expression<Func<TEntity, bool>> whereExpression)
        {
            return Db.Queryable<TEntity>().Where(whereExpression).ToList();
        }

        public List<TEntity> QueryData(Expression<Func<TEntity, bool>> whereExpression, Dictionary<string, OrderByType> orderBy)
        {
            // The dictionary becomes raw ORDER BY text: {"CreateDate": Desc, "Id": Asc} gives
            // "CreateDate Desc,Id Asc". Keys must therefore be column names, and an empty
            // dictionary gives an empty order string.
            return Db.Queryable<TEntity>().Where(whereExpression).OrderBy(string.Join(",", orderBy.Select(x => $"{x.Key} {x.Value}"))).ToList();
        }

        public int AddData(TEntity entity)
        {
            // Returns the affected row count, 1 for a single entity that was inserted.
            return Db.Insertable(entity).ExecuteCommand();
        }

        public int AddData(List<TEntity> entities)
        {
            return Db.Insertable(entities).ExecuteCommand();
        }

        /// <summary>
        /// 两表联查
        /// </summary>
        public List<TResult> QueryTabs<T, T2, TResult>(Expression<Func<T, T2, object[]>> joinExpression, Expression<Func<T, T2, TResult>> selectExpression,
            Expression<Func<T, T2, bool>> whereExpressionT1, Expression<Func<TResult, bool>> whereExpression) where T : class, new() where T2 : class, new()
        {
            // whereExpressionT1 filters the joined pair before Select. whereExpression then
            // filters the projected TResult rows.
            return Db.Queryable(joinExpression).Where(whereExpressionT1).Select(selectExpression).Where(whereExpression).ToList();
        }
    }
}
