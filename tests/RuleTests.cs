using FantasyNameGenerator.Core;
using FantasyNameGenerator.Core.ViewModels;
using FantasyNameGenerator.DataAccess;
using FantasyNameGenerator.Models;
using FantasyNameGenerator.Models.Enums;
using FantasyNameGenerator.Services;
using MvvmCross.Plugin.Messenger;
using Xunit;

namespace FantasyNameGenerator.Tests;

/// <summary>The rules, branches and error paths that the features rest on.</summary>
public class RuleTests
{
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task Tags_DeleteAndEdit_UpdateEveryFavouriteBeforeTheyFinish(bool delete)
    {
        var host = new Host();
        await host.StartUp();
        var tags = await host.Open<TagsViewModel>();
        await Host.Until(() => tags.Tags != null);
        var hero = new TagEntity("Hero", true);
        await tags.tagRepository.Add(hero);
        for (var i = 0; i < 3; i++)
            await host.Resolve<IFavoriteRepository>().Add(new FavoriteEntity("Name " + i, Category.Fantasy, Models.Enums.Type.Elf, new() { hero }));

        // A slow listener, as a list screen is; each update must be published before the work ends.
        var published = 0;
        // Each update takes 200 ms to handle and is counted only after that. Publishing that does
        // not wait would leave the count below 3 when the work finishes.
        var token = host.Resolve<IMvxMessenger>().Subscribe<UpdateFavoriteMessage>(_ => { Thread.Sleep(200); Interlocked.Increment(ref published); });
        var publishedAtEnd = -1;
        var finished = false;
        // For a delete, the toast marks the end of the work.
        host.OnToast = _ => { publishedAtEnd = published; finished = true; };
        if (delete)
        {
            tags.DeleteTag(hero);
        }
        else
        {
            host.InputText_1 = "Champion";
            tags.EditTag(hero);
            // For an edit, the end is marked by the first reload of the tag list instead of the
            // toast.
            host.OnToast = null;
            var loads = 0;
            tags.RefreshTagsEvent = (_, _) => { if (++loads == 1) { publishedAtEnd = published; finished = true; } };
        }
        // Confirms the popup that DeleteTag or EditTag opened.
        host.FirstButton!();
        await Host.Until(() => finished);
        Assert.Equal(3, publishedAtEnd);
        // A delete removes the tag from every favourite. A rename keeps exactly one tag on each.
        Assert.All(await host.Resolve<IFavoriteRepository>().GetAll(), x => Assert.Equal(delete ? 0 : 1, x.Tags.Count));
        // The messenger holds subscriptions weakly by default, so the token must stay alive until
        // the end.
        GC.KeepAlive(token);
    }

    [Fact]
    public async Task NameGenerator_BatchesOfAHundred_GenderFilter_RefillLeavesSavedNamesOut()
    {
        var host = new Host();
        await host.StartUp();
        var random = await host.OpenRandomNames();
        // Each call to GenerateResults adds a batch of 100.
        Assert.Equal(100, random.Results.Count);
        random.GenerateResults();
        Assert.Equal(200, random.Results.Count);

        random.IsFemaleSelected = true;
        random.Results.Clear();
        random.RestoreNames();
        random.GenerateResults();
        Assert.All(random.Results.Cast<ResultModel>(), x => Assert.Equal(Gender.Female, x.Gender));

        var orc = await host.OpenGenerator<NameGeneratorViewModel>(Category.Fantasy, "Orc");
        await Host.Until(() => orc.Results.Count > 0);
        orc.IsMaleSelected = true;
        orc.Results.Clear();
        orc.RestoreNames();
        orc.GenerateResults();
        // With the male filter, Orc gives 25 results here.
        Assert.Equal(25, orc.Results.Count);
        var saved = (ResultModel)orc.Results[0];
        orc.SelectResultCommand.Execute(saved);
        // Saving happens in the background, so this waits until the favourite is stored.
        await Host.Until(() => host.Resolve<IFavoriteRepository>().GetAll(Category.Fantasy).Result.Count == 1);
        orc.GenerateResults();
        // The refill after saving one name gives 24 new names, and the saved name is not among
        // them.
        Assert.Equal(24, orc.Results.Skip(25).Count());
        Assert.DoesNotContain(orc.Results.Skip(25).Cast<ResultModel>(), x => x.Name == saved.Name);
    }

    [Fact]
    public async Task Favourites_FilterByGenderGroupOrOtherTags()
    {
        var host = new Host();
        TagEntity Tag(string name) => new TagEntity(name);
        var favorites = host.Resolve<DataAccess.IFavoriteRepository>();
        await favorites.Add(new FavoriteEntity("Aelar", Category.Fantasy, Models.Enums.Type.Elf, new() { Tag("Male"), Tag("Elf") }));
        await favorites.Add(new FavoriteEntity("Grom", Category.Fantasy, Models.Enums.Type.Orc, new() { Tag("Male"), Tag("Orc") }));
        await favorites.Add(new FavoriteEntity("Lia", Category.Fantasy, Models.Enums.Type.Elf, new() { Tag("Female"), Tag("Elf") }));
        await favorites.Add(new FavoriteEntity("Zug", Category.Fantasy, Models.Enums.Type.Orc, new() { Tag("Orc"), Tag("Angry") }));
        // Loaded with the same Category bundle value that navigation would pass.
        var list = (FavoritesAndroidViewModel)host.Resolve<MvvmCross.ViewModels.IMvxViewModelLoader>().LoadViewModel(
            new MvvmCross.ViewModels.MvxViewModelRequest<FavoritesAndroidViewModel>(new MvvmCross.ViewModels.MvxBundle(new Dictionary<string, string> { { "Category", "fantasy" } }), null), null);

        async Task<string[]> Visible(params string[] selected)
        {
            list.SelectedTags = selected.ToList();
            await list.Filter();
            return list.Favorites.Where(x => x.IsVisible).Select(x => x.Name).ToArray();
        }
        // Gender tags combine with OR. Zug has neither Male nor Female, so Zug is hidden.
        Assert.Equal(new[] { "Aelar", "Grom", "Lia" }, await Visible("Male", "Female"));
        // Other tags also combine with OR: Elf or Angry.
        Assert.Equal(new[] { "Aelar", "Lia", "Zug" }, await Visible("Elf", "Angry"));
        // With nothing selected, all four favourites are shown.
        Assert.Equal(4, (await Visible()).Length);
    }

    [Fact]
    public async Task Billing_ProPurchase_OldUnrefundedHistoryCounts_RefundedNever()
    {
        var host = new Host();
        var billing = host.Resolve<IBillingService>();
        Assert.False(await billing.CheckIsProPurchased());

        // An old background_1 purchase in the history grants PRO unless its order is listed as
        // refunded.
        host.Store.History.Add(new Plugin.InAppBilling.InAppBillingPurchase { Id = "GPA.old", ProductId = "background_1", TransactionDateUtc = new DateTime(2022, 11, 1) });
        Assert.True(await billing.CheckIsProPurchased());
        SettingsService.RefundedOrders = new() { "GPA.old" };
        Assert.False(await billing.CheckIsProPurchased());

        // The same product bought later does not grant PRO, so the cutoff falls between these two
        // dates.
        host.Store.History.Add(new Plugin.InAppBilling.InAppBillingPurchase { Id = "GPA.new", ProductId = "background_1", TransactionDateUtc = new DateTime(2023, 1, 1) });
        host.Store.Purchases.Add(new Plugin.InAppBilling.InAppBillingPurchase { Id = "GPA.theme", ProductId = "background_1", State = Plugin.InAppBilling.PurchaseState.Purchased });
        // A pending remove_ads purchase does not count. Only a completed one does.
        host.Store.Purchases.Add(new Plugin.InAppBilling.InAppBillingPurchase { Id = "GPA.pending", ProductId = "remove_ads", State = Plugin.InAppBilling.PurchaseState.Pending });
        Assert.False(await billing.CheckIsProPurchased());
        host.Store.Purchases.Add(new Plugin.InAppBilling.InAppBillingPurchase { Id = "GPA.pro", ProductId = "remove_ads", State = Plugin.InAppBilling.PurchaseState.Purchased });
        Assert.True(await billing.CheckIsProPurchased());
        // A refunded order cancels PRO even for a completed purchase.
        SettingsService.RefundedOrders = new() { "GPA.old", "GPA.pro" };
        Assert.False(await billing.CheckIsProPurchased());
    }

    [Fact]
    public async Task Billing_PurchaseItem_MapsEachStoreErrorAndFinalizesACompletedPurchase()
    {
        var host = new Host();
        var billing = host.Resolve<IBillingService>();
        var expected = new Dictionary<Plugin.InAppBilling.PurchaseError, PurchaseResult>
        {
            [Plugin.InAppBilling.PurchaseError.BillingUnavailable] = PurchaseResult.BillingUnavailable,
            [Plugin.InAppBilling.PurchaseError.UserCancelled] = PurchaseResult.UserCancelled,
            [Plugin.InAppBilling.PurchaseError.AppStoreUnavailable] = PurchaseResult.AppStoreUnavailable,
            [Plugin.InAppBilling.PurchaseError.PaymentNotAllowed] = PurchaseResult.PaymentNotAllowed,
            [Plugin.InAppBilling.PurchaseError.PaymentInvalid] = PurchaseResult.PaymentInvalid,
            [Plugin.InAppBilling.PurchaseError.ServiceUnavailable] = PurchaseResult.ServiceUnavailable,
            [Plugin.InAppBilling.PurchaseError.GeneralError] = PurchaseResult.GeneralError,
        };
        foreach (var (error, result) in expected)
        {
            host.Store.PurchaseError = error;
            Assert.Equal(result, await billing.PurchaseItem("remove_ads"));
        }

        // From here the store completes the purchase, which must then be acknowledged.
        host.Store.CompletePurchases = true;
        Assert.Equal(PurchaseResult.Purchased, await billing.PurchaseItem("remove_ads"));
        Assert.True(host.Store.Purchases.Single().IsAcknowledged);
    }

    [Fact]
    public async Task TryShowAd_OnlyForNonProWithAListenerAfterTheInterval()
    {
        var host = new Host();
        var generator = await host.Open<FavoritesAddViewModel, EnumParameter>(new EnumParameter(Category.Fantasy));
        // Without a ShowAdEvent listener, no ad is shown.
        Assert.False(generator.TryShowAd());

        var shown = 0;
        generator.ShowAdEvent = (_, _) => shown++;
        Assert.True(generator.TryShowAd());
        // One minute ago is inside the interval.
        SettingsService.LastInterstitialDisplayDate = DateTime.UtcNow.AddMinutes(-1);
        Assert.False(generator.TryShowAd());
        // One second past the interval allows an ad again.
        SettingsService.LastInterstitialDisplayDate = DateTime.UtcNow - Constants.INTERSTITIAL_INTERVAL - TimeSpan.FromSeconds(1);
        Assert.True(generator.TryShowAd());
        SettingsService.IsProActive = true;
        Assert.False(generator.TryShowAd());
        // Only the two calls that returned true raised the event.
        Assert.Equal(2, shown);

        // The view runs ContinueCommand once the ad is over: saving waits for it.
        SettingsService.IsProActive = false;
        generator.Name = "Aelar";
        generator.SaveCommand.Execute();
        // Nothing is stored yet, because saving waits for ContinueCommand after the ad.
        Assert.Empty(await host.Resolve<DataAccess.IFavoriteRepository>().GetAll());
    }

    [Fact]
    public void DataLoader_EveryTypeButRandomIsBundled_AMissingResourceGivesEmpty()
    {
        var types = DataLoader.GetTypes();
        // Every type except one, Random, appears among the bundled types.
        Assert.Equal(System.Enum.GetValues<Models.Enums.Type>().Length - 1, types.Select(x => x.Type).Distinct().Count());
        Assert.Empty(DataLoader.GetData(Category.Random, types[0]));
        Assert.Empty(DataLoader.GetData(Category.Fantasy, new TypeEntity { Name = "Nothing" }));
    }

    [Fact]
    public async Task Start_RefundedOrdersFromTheSite_KeepAStoredListWhenUnreachable()
    {
        using var site = new System.Net.HttpListener();
        // A random port lowers the chance of clashing with another listener.
        var port = new Random().Next(20000, 60000);
        site.Prefixes.Add($"http://127.0.0.1:{port}/");
        site.Start();
        // Answers a single request only. The later fetch fails after site.Stop.
        _ = Task.Run(async () =>
        {
            var context = await site.GetContextAsync();
            var body = System.Text.Encoding.UTF8.GetBytes("[\"GPA.refunded\"]");
            await context.Response.OutputStream.WriteAsync(body);
            context.Response.Close();
        });
        // The URL is static, so it is restored in finally to keep other tests on the usual value.
        var previous = Constants.RefundedOrdersUrl;
        try
        {
            var host = new Host();
            host.Store.History.Add(new Plugin.InAppBilling.InAppBillingPurchase { Id = "GPA.refunded", TransactionDateUtc = new DateTime(2021, 5, 1) });
            Constants.RefundedOrdersUrl = $"http://127.0.0.1:{port}/refunded_orders.json";
            await host.StartUp();
            Assert.Equal(new[] { "GPA.refunded" }, SettingsService.RefundedOrders);
            // The downloaded refunded list cancels PRO from that old purchase.
            Assert.False(SettingsService.IsProActive);

            site.Stop();
            var settings = await host.Open<SettingsViewModel>();
            await settings.SelectMenuItemCommand.ExecuteAsync(settings.MenuItems.Single(x => x.Setting == Setting.RestorePurchase));
            // When the site cannot be reached, the stored list is kept and restoring reports
            // failure.
            Assert.Equal(new[] { "GPA.refunded" }, SettingsService.RefundedOrders);
            Assert.Equal("Payment could not be restored", host.Toasts.Last());
        }
        finally
        {
            Constants.RefundedOrdersUrl = previous;
        }
    }
}
