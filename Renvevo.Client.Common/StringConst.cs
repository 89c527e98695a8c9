namespace Renvevo.Client.Common
{
    public static class StringConst
    {
        /// <summary>
        /// 文件保存目录
        /// </summary>
        public const string FileSaveFolder = "Files";

        /// <summary>
        /// 未登录时使用的数据库 main.db
        /// </summary>
        public const string ConnMainString = "Data Source=main.db";

        /// <summary>
        /// 登录用户的数据库 {user}.db
        /// </summary>
        public const string ConnString = "Data Source={user}.db";
    }
}
