using FantasyNameGenerator.DataAccess;
using FantasyNameGenerator.Models;
using FantasyNameGenerator.Models.Enums;
using SQLite;
using Xunit;

namespace FantasyNameGenerator.Tests;

public class RepositoryTests
{
    [Fact]
    public async Task FavouriteLookUp_OutsideRandom_StaysInItsCategory()
    {
        // A separate database file with only the favourites table, used without a host.
        var connection = new SQLiteAsyncConnection(Path.Combine(Directory.CreateTempSubdirectory().FullName, "test.sqlite"), true);
        await connection.CreateTableAsync<FavoriteEntity>();
        var favorites = new FavoriteRepository(connection);

        Assert.True(await favorites.Add(new FavoriteEntity("Ael", Category.Other, Models.Enums.Type.Random, new List<TagEntity>())));
        // Same name and type, but the favourite was saved under Other, so a Fantasy lookup must
        // not return it.
        Assert.Null(await favorites.Get("Ael", Category.Fantasy, Models.Enums.Type.Random));
    }
}
