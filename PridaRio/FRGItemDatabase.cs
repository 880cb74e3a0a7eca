/*
 * Wraps a SQLite async connection holding web items, data files and a version row. Every query
 * runs inside one static async lock, so calls made at the same time go one after another, across
 * all instances. The constructor blocks until the three tables exist, so callers can query as soon
 * as the object is built. Item types are stored as the enum member's name, for example 'CPG'.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using Xamarin.Forms;
using Xamarin.Essentials;
using PridaRio.Data;

namespace PridaRio
{
    public class FRGItemDatabase
    {
        SQLiteAsyncConnection database;

        /// <summary>
        /// Static, so all FRGItemDatabase instances share one lock; each public method holds it for
        /// its whole query.
        /// </summary>
        static readonly AsyncLock _mutex = new AsyncLock();

        static object locker = new object();
        
        public FRGItemDatabase(SQLiteAsyncConnection conn)
        {
            database = conn;
            // Runs table creation on a worker thread and waits for it, so the constructor returns
            // only when the tables are ready.
            Task.Run(async () => {
                await database.CreateTableAsync<WebItem>();
                await database.CreateTableAsync<DatabaseVersion>();
                await database.CreateTableAsync<DataFile>();
            }).Wait();
        }

        public async Task<IEnumerable<WebItem>> GetWebItems()
        {
            using (await _mutex.LockAsync())
            {
                return await database.Table<WebItem>().ToListAsync();
            }
        }

        public async Task<IEnumerable<string>> GetFileNames()
        {

            using (await _mutex.LockAsync())
            {
                // Maps into the private FileNameRow class because QueryAsync needs a mapped type;
                // only Name is read back.
                return (await database.QueryAsync<FileNameRow>("SELECT Name FROM DataFile")).Select(a => a.Name).ToList();
            }

        }

        /// <summary>
        /// Holds one column of a raw query result; no table is made from it.
        /// </summary>
        class FileNameRow
        {
            public string Name { get; set; }
        }

        public async Task<DataFile> GetFile(string name)
        {

            using (await _mutex.LockAsync())
            {
                return await database.Table<DataFile>().Where(f => f.Name == name).FirstOrDefaultAsync();
            }

        }

        /// <summary>
        /// Member names are written into SQL as text, so renaming a member changes which stored
        /// rows match.
        /// </summary>
        public enum WebItemType { DTP, CPG, Check, InfectionControl, ManualTasking};

        public async Task<IEnumerable<WebItem>> GetWebItemsByType(WebItemType WebItemType, string filter)
        {
            using (await _mutex.LockAsync())
            {
                string wh = "";
                object[] args = new object[] { };
                // A null or whitespace filter adds no clause. A filter "flu" gives pattern
                // "%flu%", which is bound twice to match either Name or Html.
                if (!String.IsNullOrWhiteSpace(filter))
                {
                    wh = " AND (Name like ? OR Html like ?)";
                    var pattern = $"%{filter}%";
                    args = new object[] { pattern, pattern };
                }

                // The type goes in as its name, for example WHERE ItemType = 'CPG', and results
                // are ordered by ID.
                var st = $"SELECT * FROM [WebItem] WHERE ItemType = '{WebItemType}' {wh} ORDER BY ID";
                return await database.QueryAsync<WebItem>(st, args);
            }
        }

        public async Task<WebItem> GetWebItem(int id)
        {
            using (await _mutex.LockAsync())
            {
                return await database.Table<WebItem>().Where(x => x.Id == id).FirstOrDefaultAsync();
            }
        }

        public async Task<DataFile> GetDataFile(string Name)
        {
            using (await _mutex.LockAsync())
            {
                // Returns null when no row has that name.
                return (await database.QueryAsync<DataFile>("SELECT * FROM DataFile WHERE Name = ?", Name)).FirstOrDefault();
            }
        }

        public async Task<int> SaveWebItem(DataFile dataFile)
        {
            using (await _mutex.LockAsync())
            {
                // Removes any row with the same key first, then inserts, so the save acts as a
                // replace.
                database.DeleteAsync(dataFile).Wait();

                return await database.InsertAsync(dataFile);
            }
        }

        public async Task<int> SaveWebItem(WebItem WebItem)
        {
            using (await _mutex.LockAsync())
            {
                // A nonzero Id counts as already stored and is updated, and that Id is returned;
                // an Id of 0 is inserted and InsertAsync's result is returned.
                if (WebItem.Id != 0)
                {
                    await database.UpdateAsync(WebItem);
                    return WebItem.Id;
                }
                else
                {
                    return await database.InsertAsync(WebItem);
                }
            }
        }

        public async Task DeleteWebItemsByType(WebItemType WebItemType)
        {
            using (await _mutex.LockAsync())
            {
                var sql = $"DELETE FROM WebItem WHERE ItemType = '{WebItemType}'";
                await database.ExecuteAsync(sql, new object[] { });
            }
        }

        public async Task<int> DeleteWebItem(int id)
        {
            using (await _mutex.LockAsync())
            {
                return await database.DeleteAsync<WebItem>(id);
            }
        }

        public async Task<DatabaseVersion> GetCurrentVersion()
        {
            using (await _mutex.LockAsync())
            {
                var res = await database.Table<DatabaseVersion>().FirstOrDefaultAsync();
                // An empty table gives a new, unsaved version of 1.0 rather than null.
                return res == null ? new DatabaseVersion() { Major = 1, Minor = 0 } : res;
            }
        }

        public async Task<int> SetCurrentVersion(DatabaseVersion version)
        {
            using (await _mutex.LockAsync())
            {
                var sql = $"DELETE FROM Version";
                // Clears the Version table first, so after the insert only the given row remains.
                database.ExecuteAsync(sql, new object[] { }).Wait();
                return await database.InsertAsync(version);
            }
        }
    }
}
