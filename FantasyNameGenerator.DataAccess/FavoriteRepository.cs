/*
 * Persists favorite entities in SQLite. It supports single and batch inserts, updates, deletes by
 * key or by category, and lookups. Category is optional for listing, and Random acts as a wildcard
 * in the name lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FantasyNameGenerator.Models;
using FantasyNameGenerator.Models.Enums;
using SQLite;

namespace FantasyNameGenerator.DataAccess
{
    public interface IFavoriteRepository
    {
        Task<List<FavoriteEntity>> GetAll(Category? category = null);
        Task<FavoriteEntity> Get(string name, Category category, Models.Enums.Type type);
        Task<bool> Add(FavoriteEntity favorite);
        Task<bool> Add(List<FavoriteEntity> favorite);
        Task<bool> Delete(Guid id);
        Task<bool> DeleteAll(Category category);
        Task<bool> Update(FavoriteEntity favorite);
    }

    public class FavoriteRepository : BaseRepository, IFavoriteRepository
    {
        public FavoriteRepository(SQLiteAsyncConnection connection) : base(connection)
        {
        }

        public async Task<bool> Add(FavoriteEntity favorite) => await Connection.InsertAsync(favorite) != 0;

        /// <summary>
        /// The true argument runs the whole batch in one transaction. The result is true if any row
        /// was inserted.
        /// </summary>
        public async Task<bool> Add(List<FavoriteEntity> favorite) => await Connection.InsertAllAsync(favorite, true) != 0;

        public async Task<bool> Update(FavoriteEntity favorite) => await Connection.UpdateAsync(favorite) != 0;

        /// <summary>
        /// Deletes by primary key value. Returns false if no row had that key.
        /// </summary>
        public async Task<bool> Delete(Guid id) => await Connection.DeleteAsync<FavoriteEntity>(id) != 0;

        /// <summary>
        /// Loads the matching rows and then deletes each one with its own call, so a failure part
        /// way through leaves the earlier deletes in place and the exception propagates. It returns
        /// true even when there was nothing to delete.
        /// </summary>
        public async Task<bool> DeleteAll(Category category)
        {
            var favorites = await Connection.Table<FavoriteEntity>().Where(x => x.Category == category).ToListAsync();

            foreach (var favorite in favorites)
            {
                await Connection.DeleteAsync(favorite);
            }

            return true;
        }

        public async Task<List<FavoriteEntity>> GetAll(Category? category)
        {
            // A null category lists favorites from every category.
            if (category.HasValue)
            {
                return await Connection.Table<FavoriteEntity>().Where(x => x.Category == category.Value).ToListAsync();
            }
            else
            {
                return await Connection.Table<FavoriteEntity>().ToListAsync();
            }
        }

        public async Task<FavoriteEntity> Get(string name, Category category, Models.Enums.Type type)
        {
            // With Random the category is ignored, so the lookup can return a favorite with the
            // same name and type from any category. Either branch returns null when nothing
            // matches.
            if (category != Category.Random)
            {
                return await Connection.Table<FavoriteEntity>().FirstOrDefaultAsync(x => x.Name == name && x.Category == category && x.Type == type);
            }
            else
            {
                return await Connection.Table<FavoriteEntity>().FirstOrDefaultAsync(x => x.Name == name && x.Type == type);
            }
        }
    }
}
