/*
 * Stores type entities in SQLite and reads them back by category. Types are inserted as a batch
 * inside one transaction and can be updated one at a time or cleared all together.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using FantasyNameGenerator.Models;
using FantasyNameGenerator.Models.Enums;
using SQLite;

namespace FantasyNameGenerator.DataAccess
{
    public interface ITypeRepository
    {
        Task<List<TypeEntity>> Get(Category category);
        Task<bool> Add(List<TypeEntity> types);
        Task<bool> Update(TypeEntity type);
        Task<bool> DeleteAll();
    }

    public class TypeRepository : BaseRepository, ITypeRepository
    {
        public TypeRepository(SQLiteAsyncConnection connection) : base(connection)
        {
        }

        public async Task<bool> Add(List<TypeEntity> types) => await Connection.InsertAllAsync(types, true) != 0;

        public async Task<bool> Update(TypeEntity type) => await Connection.UpdateAsync(type) != 0;

        /// <summary>
        /// Returns an empty list when no type has the category. Random has no special case here,
        /// unlike the data repository.
        /// </summary>
        public async Task<List<TypeEntity>> Get(Category category) => await Connection.Table<TypeEntity>().Where(x => x.Category == category).ToListAsync();

        /// <summary>
        /// Returns false when the table was already empty.
        /// </summary>
        public async Task<bool> DeleteAll() => await Connection.DeleteAllAsync<TypeEntity>() != 0;        
    }
}
