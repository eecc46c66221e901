using FantasyNameGenerator.Core;
using FantasyNameGenerator.Core.ViewModels;
using FantasyNameGenerator.Models;
using FantasyNameGenerator.Models.Enums;
using FantasyNameGenerator.Services;
using Xunit;

namespace FantasyNameGenerator.Tests;

/// <summary>One test a job of JOBS.md, through the view models as App joins them.</summary>
public class JobTests
{
    [Fact]
    public async Task Job05_TypeList_StarredFirstThenByName_SearchAndStar()
    {
        var host = new Host();
        await host.StartUp();
        var types = await host.Open<TypeViewModel, EnumParameter>(new EnumParameter(Category.Fantasy));
        await Host.Until(() => types.Types != null);
        Assert.Equal(types.Types.Select(x => x.Name).OrderBy(x => x), types.Types.Select(x => x.Name));

        var orc = types.Types.Single(x => x.Name == "Orc");
        orc.UpdateStarredCommand.Execute();
        await Host.Until(() => types.Types.First().Name == "Orc");

        types.SearchItems("elf");
        Assert.Equal(new[] { "Dark elf", "Half-elf" }, types.Types.Select(x => x.Name));
    }
}
