/*
 * Generic service layer over a repository, sharing the repository's SqlSugarClient. AddData
 * inserts a field-to-value dictionary as one row into the table named after the entity class. It
 * reports the outcome as a WebResponseContent instead of throwing.
 */
using DORDEBEXWCS_Core.BaseProvider;
using DORDEBEXWCS_Core.BaseRepository;
using SqlSugar;

namespace DORDEBEXWCS_Core.BaseServices
{
    public interface IService<TEntity> : IDependency where TEntity : class, new()
    {
        WebResponseContent AddData(SaveModel saveModel);
    }

    /// <summary>
    /// 服务基类
    /// </summary>
    public class ServiceBase<TEntity, TRepository> : IService<TEntity> where TEntity : class, new() where TRepository : IRepository<TEntity>
    {
        public ServiceBase(TRepository BaseDal)
        {
            this.BaseDal = BaseDal;
        }

        public TRepository BaseDal { get; }

        public SqlSugarClient Db => BaseDal.Db;

        /// <summary>
        /// 把 MainData 作为一行新增到表中
        /// </summary>
        public virtual WebResponseContent AddData(SaveModel saveModel)
        {
            // A null model, a null dictionary or an empty dictionary returns an error without
            // touching the database.
            if (saveModel?.MainData == null || saveModel.MainData.Count == 0)
            {
                return WebResponseContent.Instance.Error("传入参数不能为空");
            }
            try
            {
                // The table name is the entity type's short name, so TEntity Dt_Router targets
                // table "Dt_Router", and the dictionary keys must be its column names.
                Db.Insertable(saveModel.MainData).AS(typeof(TEntity).Name).ExecuteCommand();
                return WebResponseContent.Instance.OK();
            }
            catch (Exception ex)
            {
                // Any database exception is returned as an error that carries only its message.
                return WebResponseContent.Instance.Error(ex.Message);
            }
        }
    }
}
