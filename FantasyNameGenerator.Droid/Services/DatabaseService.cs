/*
 * Provides one shared SQLite connection, opened lazily on first access to a database file in the
 * app's private files directory and reused by every later access.
 */
using Android.App;

using FantasyNameGenerator.Services;

using SQLite;

using System.IO;

namespace FantasyNameGenerator.Droid.Services
{
    public class DatabaseService : IDatabaseService
    {
        private SQLiteAsyncConnection _connection;
        public SQLiteAsyncConnection Connection
        {
            get
            {
                if (_connection != null)
                {
                    return _connection;
                }
                // The second argument makes sqlite-net store DateTime values as ticks.
                _connection = new SQLiteAsyncConnection(Path.Combine(Application.Context.FilesDir.AbsolutePath, "fantasynamegenerator.sqlite"), true);
                return _connection;
            }
        }
    }
}
