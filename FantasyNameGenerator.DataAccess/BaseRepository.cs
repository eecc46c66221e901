/*
 * Holds the SQLite async connection that each repository passes to this base constructor and then
 * queries.
 */
using SQLite;

namespace FantasyNameGenerator.DataAccess
{
    public class BaseRepository
    {
        protected SQLiteAsyncConnection Connection { get; set; }

        public BaseRepository(SQLiteAsyncConnection connection)
        {
            Connection = connection;
        }
    }
}
