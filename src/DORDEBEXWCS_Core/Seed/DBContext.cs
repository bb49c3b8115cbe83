/*
 * Builds one SqlSugarClient when constructed. The DBType setting must match a SqlSugar DbType
 * member name exactly, because Enum.Parse is case-sensitive, so construction throws on a
 * mismatched name.
 */
using DORDEBEXWCS_Core.BaseRepository;
using SqlSugar;

namespace DORDEBEXWCS_Core.Seed
{
    /// <summary>
    /// 数据库上下文，库类型与连接字符串取自配置 DBType、ConnectionString
    /// </summary>
    public class DBContext : IUnitOfWorkManage
    {
        public static DbType DbType => Enum.Parse<DbType>(AppSettings.Get("DBType"));

        public SqlSugarClient Db { get; } = new SqlSugarClient(new ConnectionConfig { DbType = DbType, ConnectionString = AppSettings.Get("ConnectionString") });

        public SqlSugarClient GetDbClient()
        {
            return Db;
        }
    }
}
