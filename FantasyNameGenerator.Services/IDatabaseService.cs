using SQLite;

namespace FantasyNameGenerator.Services
{
    /// <summary>
    /// The database interface
    /// </summary>
    public interface IDatabaseService
    {
        /// <summary>
        /// Gets the connection
        /// </summary>
        SQLiteAsyncConnection Connection { get; }
    }
}
