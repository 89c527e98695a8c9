/*
 * Holds two shared SqlSugar SQLite scopes: a per-user one, rebuilt by each DbContext construction,
 * and a main one, built by the first DbMainContext construction. Callers reach them through the
 * static DB properties. DbContext.DB picks the per-user scope while GlobalConfig.IsLogin is true
 * and otherwise falls back to the main scope. DbMainContext must have been constructed first for
 * that fallback to be non-null.
 */
using System;
using Renvevo.Client.Common;
using Renvevo.Client.Domain.FileRecords;
using SqlSugar;

namespace Renvevo.Client.SysOper
{
    public class DbContext
    {
        private readonly string _connectionString;
        private static SqlSugarScope _db;
        public DbContext(string connectionString)
        {
            // The instance field is still unset when this runs, so any non-null connection string
            // replaces the shared static scope, and later DbContext.DB calls see the newest one.
            if (_db == null || _connectionString != connectionString)
            {
                _connectionString = connectionString;
                _db = new SqlSugarScope(new ConnectionConfig()
                {
                    ConnectionString = _connectionString,
                    DbType = DbType.Sqlite,
                    IsAutoCloseConnection = false
                }, db =>
                {
                    //单例参数配置，所有上下文生效
                    db.Aop.OnLogExecuting = (sql, pars) =>
                    {
                        Console.WriteLine(UtilMethods.GetNativeSql(sql, pars));
                    };
                });
            }
        }

        public static SqlSugarScope DB
        {
            get
            {

                return GlobalConfig.IsLogin ? _db : DbMainContext.DB;
            }
        }
    }

    public class DbMainContext
    {
        private readonly string _connectionString;
        private static SqlSugarScope _db;
        public DbMainContext()
        {
            _connectionString = StringConst.ConnMainString;
            if (_db == null)
            {
                _db = new SqlSugarScope(new ConnectionConfig()
                {
                    ConnectionString = _connectionString,
                    DbType = DbType.Sqlite,
                    IsAutoCloseConnection = false
                }, db =>
                {
                    //单例参数配置，所有上下文生效
                    db.Aop.OnLogExecuting = (sql, pars) =>
                    {
                        Console.WriteLine("SQL: " + sql);
                    };
                });
            }
        }

        public static SqlSugarScope DB
        {
            get { return _db; }
        }
    }
}
