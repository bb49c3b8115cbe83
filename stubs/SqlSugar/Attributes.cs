// SqlSugar 的替代实现（stubs/）：特性、枚举与配置类，只含本项目用到的成员。
namespace SqlSugar
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SugarTable : Attribute
    {
        public SugarTable(string tableName, string tableDescription)
        {
            TableName = tableName;
            Description = tableDescription;
        }
        public string TableName { get; set; }
        internal string Description { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class SugarColumn : Attribute
    {
        public bool IsPrimaryKey { get; set; }
        public bool IsIdentity { get; set; }
        public bool IsNullable { get; set; }
        public bool IsIgnore { get; set; }
        public int Length { get; set; }
        public int DecimalDigits { get; set; }
        public string DefaultValue { get; set; }
        public string ColumnDescription { get; set; }
    }

    // 导航：OneToMany 时 name 为子表外键属性名，name2 为主表键属性名
    public class Navigate : Attribute
    {
        public Navigate(NavigateType navigateType, string name, string name2)
        {
            Type = navigateType;
            Name = name;
            Name2 = name2;
        }
        internal NavigateType Type { get; }
        internal string Name { get; }
        internal string Name2 { get; }
    }

    public enum NavigateType { OneToMany }
    public enum OrderByType { Asc, Desc }
    public enum JoinType { Inner, Left }
    /// <summary>
    /// This stub has only three database kinds, while SqlSugar's DbType also lists others such as
    /// Oracle and PostgreSQL.
    /// </summary>
    public enum DbType { MySql, SqlServer, Sqlite }

    public class ConnectionConfig
    {
        public string ConnectionString { get; set; }
        public DbType DbType { get; set; }
    }

    public class DbColumnInfo
    {
        public string DbColumnName { get; set; }
    }
}
