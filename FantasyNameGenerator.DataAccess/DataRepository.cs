/*
 * Stores and queries DataEntity rows in SQLite, keyed by category and type, through the connection
 * held by BaseRepository. Each write method returns true only when the library reports at least
 * one affected row.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using FantasyNameGenerator.Models;
using FantasyNameGenerator.Models.Enums;
using SQLite;

namespace FantasyNameGenerator.DataAccess
{
    public interface IDataRepository
    {
        Task<bool> Add(DataEntity data);
        Task<DataEntity> Get(Category category, Models.Enums.Type type);
        Task<List<DataEntity>> GetAll(Category category);
        Task<bool> DeleteAll();
    }

    public class DataRepository : BaseRepository, IDataRepository
    {
        public DataRepository(SQLiteAsyncConnection connection) : base(connection)
        {
        }

        public async Task<bool> Add(DataEntity data) => await Connection.InsertAsync(data) != 0;

        /// <summary>
        /// Returns the first row matching both category and type, or null when none matches.
        /// </summary>
        public async Task<DataEntity> Get(Category category, Models.Enums.Type type) => await Connection.Table<DataEntity>().FirstOrDefaultAsync(x => x.Category == category && x.Type == type);

        public async Task<List<DataEntity>> GetAll(Category category)
        {
            // Random has no rows of its own here, so it reads the Fantasy rows instead.
            if (category == Category.Random)
            {
                return await Connection.Table<DataEntity>().Where(x => x.Category == Category.Fantasy).ToListAsync();
            }
            else
            {
                return await Connection.Table<DataEntity>().Where(x => x.Category == category).ToListAsync();
            }
        }

        /// <summary>
        /// Returns false when the table was already empty, because zero rows were deleted.
        /// </summary>
        public async Task<bool> DeleteAll() => await Connection.DeleteAllAsync<DataEntity>() != 0;        
    }
}
