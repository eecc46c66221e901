using FantasyNameGenerator.DataAccess;
using FantasyNameGenerator.Models;
using FantasyNameGenerator.Models.Enums;
using SQLite;
using Xunit;

namespace FantasyNameGenerator.Tests;

public class RepositoryTests
{
    private static async Task<SQLiteAsyncConnection> NewDatabase()
    {
        var connection = new SQLiteAsyncConnection(Path.Combine(Directory.CreateTempSubdirectory().FullName, "test.sqlite"), true);
        await connection.CreateTableAsync<DataEntity>();
        await connection.CreateTableAsync<FavoriteEntity>();
        return connection;
    }

    [Fact]
    public async Task RandomReadsFantasyDataAndFindsAFavouriteInAnyCategory()
    {
        var connection = await NewDatabase();
        var data = new DataRepository(connection);
        var favorites = new FavoriteRepository(connection);

        Assert.True(await data.Add(new DataEntity(new() { "Ael" }, new() { "Bry" }, null, null, Category.Fantasy, Models.Enums.Type.Elf)));
        Assert.True(await data.Add(new DataEntity(new() { "Rome" }, Category.Place, Models.Enums.Type.City)));
        Assert.Equal(Models.Enums.Type.Elf, Assert.Single(await data.GetAll(Category.Random)).Type);

        var saved = new FavoriteEntity("Ael", Category.Other, Models.Enums.Type.Random, new List<TagEntity>());
        Assert.True(await favorites.Add(saved));
        Assert.NotEqual(Guid.Empty, saved.Id);
        Assert.Equal(saved.Id, (await favorites.Get("Ael", Category.Random, Models.Enums.Type.Random)).Id);
        Assert.Null(await favorites.Get("Ael", Category.Fantasy, Models.Enums.Type.Random));
    }
}
