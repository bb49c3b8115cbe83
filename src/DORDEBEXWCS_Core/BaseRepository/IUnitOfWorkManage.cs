/*
 * Supplies the SqlSugarClient that repositories and services run their queries on.
 */
using SqlSugar;

namespace DORDEBEXWCS_Core.BaseRepository
{
    /// <summary>
    /// 数据库客户端
    /// </summary>
    public interface IUnitOfWorkManage
    {
        SqlSugarClient GetDbClient();
    }
}
