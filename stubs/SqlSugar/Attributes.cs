// Stand-in for SqlSugar, which the NuGet registry here does not serve: only the members that the Renvevo client calls.
using System;

namespace SqlSugar
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SugarTable : Attribute
    {
        public SugarTable(string tableName)
        {
            TableName = tableName;
        }

        public string TableName { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class SugarColumn : Attribute
    {
        public bool IsPrimaryKey { get; set; }

        public string? ColumnDataType { get; set; }

        public int Length { get; set; }

        public bool IsNullable { get; set; }

        public bool IsIgnore { get; set; }
    }

    public enum NavigateType
    {
        OneToMany
    }

    /// <summary>
    /// A list property filled by Includes with the rows whose column <see cref="Name"/> holds the owner's primary key.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class Navigate : Attribute
    {
        public Navigate(NavigateType navigateType, string name)
        {
            NavigateType = navigateType;
            Name = name;
        }

        public NavigateType NavigateType { get; }

        public string Name { get; }
    }

    public enum DbType
    {
        Sqlite
    }

    public class ConnectionConfig
    {
        public string ConnectionString { get; set; } = "";

        public DbType DbType { get; set; }

        public bool IsAutoCloseConnection { get; set; }
    }
}
