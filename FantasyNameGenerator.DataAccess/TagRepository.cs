/*
 * Stores tag entities in SQLite, with single and transactional batch inserts, updates, deletes by
 * primary key or in full, and reads. Each write returns true only when at least one row was
 * affected.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FantasyNameGenerator.Models;
using SQLite;

namespace FantasyNameGenerator.DataAccess
{
    public interface ITagRepository
    {
        Task<List<TagEntity>> GetAll();
        Task<TagEntity> Get(Guid id);
        Task<bool> Add(TagEntity tag);
        Task<bool> Add(List<TagEntity> tags);
        Task<bool> Update(TagEntity tag);
        Task<bool> Delete(Guid id);
        Task<bool> DeleteAll();
    }

    public class TagRepository : BaseRepository, ITagRepository
    {
        public TagRepository(SQLiteAsyncConnection connection) : base(connection)
        {
        }

        public async Task<bool> Add(TagEntity tag) => await Connection.InsertAsync(tag) != 0;

        /// <summary>
        /// The true argument runs the batch in one transaction.
        /// </summary>
        public async Task<bool> Add(List<TagEntity> tags) => await Connection.InsertAllAsync(tags, true) != 0;

        public async Task<bool> Update(TagEntity tag) => await Connection.UpdateAsync(tag) != 0;

        public async Task<bool> Delete(Guid id) => await Connection.DeleteAsync<TagEntity>(id) != 0;

        /// <summary>
        /// Returns false when the table held no tags.
        /// </summary>
        public async Task<bool> DeleteAll() => await Connection.DeleteAllAsync<TagEntity>() != 0;

        public async Task<List<TagEntity>> GetAll() => await Connection.Table<TagEntity>().ToListAsync();

        /// <summary>
        /// Matches on Id and returns null when no tag has that id.
        /// </summary>
        public async Task<TagEntity> Get(Guid id) => await Connection.Table<TagEntity>().FirstOrDefaultAsync(x => x.Id == id);
    }
}
