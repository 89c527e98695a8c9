/*
 * Reads and writes FileRecord rows through whichever scope DbContext.DB currently selects.
 */
using System.Collections.Generic;
using Renvevo.Client.Common;
using Renvevo.Client.Domain.FileRecords;
using Renvevo.Client.SysOper;
using Renvevo.Client.SysOper.Repositories;
using SqlSugar;

namespace Renvevo.SysOper.Repositories
{
    public class FileRecordRepository
    {
        public bool Insert(FileRecord record)
        {
            // Returns true when at least one row was inserted.
            return DbContext.DB.Insertable(record).ExecuteCommand() > 0;
        }

        public FileRecord IsFileExists(string checksum)
        {
            // Looks up a record with the given checksum whose ResultCode is "200"; records with
            // other result codes never match.
            return DbContext.DB.Queryable<FileRecord>().Where(o => o.ResultCode == "200" && o.Checksum == checksum).First();
        }

        public List<FileRecord> GetList()
        {
            var query = DbContext.DB.Queryable<FileRecord>();
            return query.ToList();
        }
    }
}
