using FantasyNameGenerator.Core;
using FantasyNameGenerator.Core.ViewModels;
using FantasyNameGenerator.Core.ViewModels.Main.Settings;
using FantasyNameGenerator.DataAccess;
using FantasyNameGenerator.Models;
using FantasyNameGenerator.Models.Enums;
using FantasyNameGenerator.Services;
using MvvmCross.ViewModels;
using Plugin.InAppBilling;
using Xunit;

namespace FantasyNameGenerator.Tests;

/// <summary>One test a feature of the app, through the view models as App joins them.</summary>
public class FeatureTests
{
    /// <summary>A favourites page as FavoritesFragment builds it.</summary>
    private static Task<FavoritesAndroidViewModel> FavoritesList(Host host, Category category)
    {
        var loader = host.Resolve<IMvxViewModelLoader>();
        var list = (FavoritesAndroidViewModel)loader.LoadViewModel(
            new MvxViewModelRequest<FavoritesAndroidViewModel>(new MvxBundle(new Dictionary<string, string> { { "Category", category.ToString() } }), null), null);
        // ViewCreated runs before SetAllTags, as in the fragment. Tests later wait for this list
        // to follow saves made elsewhere, so it must be set up before any save.
        list.ViewCreated();
        list.SetAllTags();
        return Task.FromResult(list);
    }

    [Fact]
    public async Task Start_LoadsDataOnceShowsPrivacyThenMain()
    {
        var host = new Host();
        // Set to true first, so the check below shows that a first start turns PRO off.
        SettingsService.IsProActive = true;
        Assert.IsType<PrivacyViewModel>(await host.StartUp());
        Assert.Equal(Constants.REQUIRED_VERSION, SettingsService.CurrentVersion);
        Assert.Equal(1, SettingsService.AppRunCount);
        Assert.False(SettingsService.IsProActive);
        var types = host.Resolve<ITypeRepository>();
        // Every bundled type must be listed and have data. A type holds either one Values list
        // (SerializedValues set) or the four gendered lists, never both.
        foreach (var bundled in DataLoader.GetTypes())
        {
            Assert.Contains(await types.Get(bundled.Category), x => x.Type == bundled.Type);
            var data = await host.Resolve<IDataRepository>().Get(bundled.Category, bundled.Type);
            Assert.NotEmpty(data.SerializedValues != null ? data.Values : data.MaleFirstValues.Concat(data.FemaleFirstValues).Concat(data.MaleSecondValues).Concat(data.FemaleSecondValues).ToList());
            Assert.Null(data.SerializedValues != null ? data.MaleFirstValues : data.Values);
        }
        // Starred before the second start, so that start can be shown to keep user changes rather
        // than reload the bundled data over them.
        var elf = (await types.Get(Category.Fantasy)).Single(x => x.Name == "Elf");
        elf.IsStarred = true;
        await types.Update(elf);

        SettingsService.IsPrivacyConfirmed = true;
        // The second start must see the first one's data: the starred Elf and the tag count are
        // checked on it.
        var again = new Host(host);
        Assert.IsType<MainViewModel>(await again.StartUp());
        // Presentation values are strings, so the flag is compared as "True".
        Assert.Equal("True", again.Requests.Last().PresentationValues["ClearBackStack"]);
        Assert.Equal(2, SettingsService.AppRunCount);
        Assert.True((await again.Resolve<ITypeRepository>().Get(Category.Fantasy)).Single(x => x.Name == "Elf").IsStarred);
        // The second start must not add the bundled tags a second time.
        Assert.Equal(DataLoader.GetTags().Count, (await again.Resolve<ITagRepository>().GetAll()).Count);

        // A reload that fails part way is not counted as done, so the next start tries again.
        var broken = new Host();
        // Dropping the data table makes the load fail part way. The start must still reach the
        // privacy page.
        await broken.Resolve<IDatabaseService>().Connection.DropTableAsync<DataEntity>();
        Assert.IsType<PrivacyViewModel>(await broken.StartUp());
        Assert.Equal(0, SettingsService.CurrentVersion);
    }

    [Fact]
    public async Task PrivacyConsent_RefusedUntilTicked_ThenMain_LinkOpensBrowser()
    {
        var host = new Host();
        var privacy = await host.Open<PrivacyViewModel>();
        // Without the box ticked, Continue only warns and leaves consent unrecorded.
        await privacy.ContinueCommand.ExecuteAsync();
        Assert.Equal("Approve the privacy policy to continue", host.Toasts.Single());
        Assert.False(SettingsService.IsPrivacyConfirmed);

        await privacy.ShowPrivacyPolicyCommand.ExecuteAsync();
        Assert.IsType<BrowserViewModel>(host.Shown.Last());

        privacy.IsPrivacyPolicyConfirmed = true;
        await privacy.ContinueCommand.ExecuteAsync();
        Assert.True(SettingsService.IsPrivacyConfirmed);
        Assert.IsType<MainViewModel>(host.Shown.Last());
    }

    [Fact]
    public async Task Main_OpensHomeFavouritesSettings_WarnsOfflineNonPro()
    {
        // Offline and without PRO, opening main gives exactly one popup.
        var host = new Host { IsConnected = false };
        var main = await host.Open<MainViewModel>();
        Assert.Single(host.Popups);
        // Pages come up in this order: main, home, favourites, settings.
        await main.ShowInitialViewModelsCommand.ExecuteAsync();
        Assert.Equal(new[] { typeof(MainViewModel), typeof(HomeViewModel), typeof(FavoritesViewModel), typeof(SettingsViewModel) }, host.Shown.Select(x => x.GetType()));

        // With PRO on, opening main again adds no popup, so the count stays at one.
        SettingsService.IsProActive = true;
        await host.Open<MainViewModel>();
        Assert.Single(host.Popups);
    }

    [Fact]
    public async Task Home_MenuOpensCategory_RandomNeedsPro_UpdateInfoOnce()
    {
        var host = new Host();
        var home = await host.Open<HomeViewModel>();
        Assert.Equal("Update info", host.Popups.Single());
        // Acknowledging the popup means the next open of home shows none.
        host.FirstButton!();
        await host.Open<HomeViewModel>();
        Assert.Single(host.Popups);

        // Index 3 is Items. Index 0, Random, is the PRO-only entry.
        Assert.Equal(new[] { Category.Random, Category.Ancient, Category.Fantasy, Category.Items, Category.Place, Category.Real, Category.Other }, home.MenuItems.Select(x => x.Category));
        await home.SelectMenuItemCommand.ExecuteAsync(home.MenuItems[3]);
        Assert.Equal(Category.Items, Assert.IsType<TypeViewModel>(host.Shown.Last()).Category);

        var shown = host.Shown.Count;
        // Without PRO, Random gives a toast and opens no page: the shown count is unchanged.
        await home.SelectMenuItemCommand.ExecuteAsync(home.MenuItems[0]);
        Assert.Equal("This feature requires a purchase of the PRO version.", host.Toasts.Single());
        Assert.Equal(shown, host.Shown.Count);
    }

    [Fact]
    public async Task TypeList_StarredFirstThenByName_SearchStarAndPick()
    {
        var host = new Host();
        await host.StartUp();
        var types = await host.OpenTypes(Category.Fantasy);
        // With nothing starred, the list is in name order.
        Assert.Equal(types.Types.Select(x => x.Name).OrderBy(x => x), types.Types.Select(x => x.Name));

        // The command is not awaited, so the test polls until Orc has moved to the top.
        types.Types.Single(x => x.Name == "Orc").UpdateStarredCommand.Execute();
        await Host.Until(() => types.Types.First().Name == "Orc");
        Assert.True((await host.Resolve<ITypeRepository>().Get(Category.Fantasy)).Single(x => x.Name == "Orc").IsStarred);

        // The ł in the query must still match the plain l in these names.
        types.SearchItems("ełf");
        Assert.Equal(new[] { "Dark elf", "Half-elf" }, types.Types.Select(x => x.Name));
        // The generator opens asynchronously, hence the wait on the last shown page.
        await types.SelectTypeCommand.ExecuteAsync(types.Types[0]);
        await Host.Until(() => host.Shown.Last() is NameGeneratorViewModel);

        // Place, Other and Items have single lists: the place generator.
        foreach (var (category, type) in new[] { (Category.Place, "Tavern"), (Category.Other, "Army"), (Category.Items, "Sword") })
            await host.OpenGenerator<PlaceGeneratorViewModel>(category, type);
    }

    [Fact]
    public async Task NameGenerator_AlternatesGenders_SavesWithTags_RemovesAndCopies()
    {
        var host = new Host();
        await host.StartUp();
        var generator = await host.OpenGenerator<NameGeneratorViewModel>(Category.Fantasy, "Elf");
        await Host.Until(() => generator.Results.Count > 0);
        var results = generator.Results.Cast<ResultModel>().ToList();
        // 50 results, 25 of them male, and neighbours differ: the genders alternate.
        Assert.Equal(50, results.Count);
        Assert.Equal(25, results.Count(x => x.Gender == Gender.Male));
        Assert.NotEqual(results[0].Gender, results[1].Gender);

        // Opened before the save, so the list must pick the save up by itself.
        var fantasy = await FavoritesList(host, Category.Fantasy);
        var name = results.First(x => x.Gender == Gender.Male);
        generator.SelectResultCommand.Execute(name);
        await Host.Until(() => fantasy.Favorites.Count == 1);
        Assert.Equal("ic_heart", name.HeartIcon);
        // Tags are the gender first, then the type.
        Assert.Equal(new[] { "Male", "Elf" }, fantasy.Favorites[0].Tags.Select(x => x.Name));

        // Selecting the same result again removes the favourite from the list and from the store.
        generator.SelectResultCommand.Execute(name);
        await Host.Until(() => fantasy.Favorites.Count == 0);
        Assert.Empty(await host.Resolve<IFavoriteRepository>().GetAll());

        generator.CopyResultCommand.Execute(name);
        Assert.Equal(name.Name, host.Copied.Single());
    }

    [Fact]
    public async Task PlaceGenerator_SingleListWithoutGenders_Saves()
    {
        var host = new Host();
        await host.StartUp();
        var generator = await host.OpenGenerator<PlaceGeneratorViewModel>(Category.Place, "Tavern");
        await Host.Until(() => generator.Results.Count > 0);
        // A place list has 6 results, with no gender.
        Assert.Equal(6, generator.Results.Count);
        var place = generator.Results.Cast<ResultModel>().First();
        Assert.True(place.IsPlace);

        var list = await FavoritesList(host, Category.Place);
        generator.SelectResultCommand.Execute(place);
        await Host.Until(() => list.Favorites.Count == 1);
        // Only the type tag is added, with no gender tag.
        Assert.Equal("Tavern", list.Favorites[0].Tags.Single().Name);
        Assert.Equal(Models.Enums.Type.Tavern, list.Favorites[0].Type);
    }

    [Fact]
    public async Task RandomNames_ProOnly_OneWordFantasyNames_StoredUnderOther()
    {
        var host = new Host();
        await host.StartUp();
        var generator = await host.OpenRandomNames();
        var fantasyFirstNames = (await host.Resolve<IDataRepository>().GetAll(Category.Fantasy)).SelectMany(x => x.MaleFirstValues.Concat(x.FemaleFirstValues)).ToList();
        // Every random result must be one of the fantasy first names.
        Assert.All(generator.Results.Cast<ResultModel>(), x => Assert.Contains(x.Name, fantasyFirstNames));

        var other = await FavoritesList(host, Category.Other);
        var name = (ResultModel)generator.Results[0];
        generator.SelectResultCommand.Execute(name);
        await Host.Until(() => other.Favorites.Count == 1);
        // Stored under Other, though the names come from Fantasy.
        Assert.Equal(Category.Other, (await host.Resolve<IFavoriteRepository>().GetAll()).Single().Category);

        generator.SelectResultCommand.Execute(name);
        await Host.Until(() => other.Favorites.Count == 0);

        // Saved again, it is left out when Random names are opened once more.
        generator.SelectResultCommand.Execute(name);
        await Host.Until(() => other.Favorites.Count == 1);
        var again = await host.OpenRandomNames();
        // Checked by name against both gender pools of the newly opened page.
        Assert.DoesNotContain(name.Name, again.allMaleNames.Concat(again.allFemaleNames).Select(x => x.Name));
    }

    [Fact]
    public async Task Favourites_FollowSaves_FilterByTags_ReorderDeleteCopyEdit()
    {
        var host = new Host();
        await host.StartUp();
        var list = await FavoritesList(host, Category.Fantasy);
        var names = new List<string>();
        // Two males and one female, with Elf twice, so the tag list and filters have overlaps to
        // work on.
        foreach (var (type, gender) in new[] { ("Elf", Gender.Male), ("Orc", Gender.Male), ("Elf", Gender.Female) })
        {
            var generator = await host.OpenGenerator<NameGeneratorViewModel>(Category.Fantasy, type);
            await Host.Until(() => generator.Results.Count > 0);
            var result = generator.Results.Cast<ResultModel>().First(x => x.Gender == gender);
            generator.SelectResultCommand.Execute(result);
            names.Add(result.Name);
            await Host.Until(() => list.Favorites.Count == names.Count);
        }
        // Favourites keep the order they were saved in.
        Assert.Equal(names, list.Favorites.Select(x => x.Name));
        // Genders come first, then types in the order first seen.
        Assert.Equal(new[] { "Male", "Female", "Elf", "Orc" }, list.AllTags);

        // The tags combine as AND. Only the male Elf has both, so the male Orc and the female Elf
        // are hidden.
        list.SelectedTags = new() { "Male", "Elf" };
        await list.Filter();
        Assert.Equal(new[] { names[0] }, list.Favorites.Where(x => x.IsVisible).Select(x => x.Name));
        // The search narrows the tag list, not the favourites.
        list.SearchFilter("Or");
        Assert.Equal(new[] { "Orc" }, list.Tags);

        // FavoriteRecyclerViewAdapter: a drag (OnItemMove), then the delete button (DeleteItem.OnClick).
        list.Favorites.Move(2, 0);
        await list.UpdateFavoritePosition();
        list.Favorites.Remove(list.Favorites[2]);
        await list.UpdateFavoritePosition();
        list.SetAllTags();
        Assert.Equal(new[] { names[2], names[0] }, (await host.Resolve<IFavoriteRepository>().GetAll(Category.Fantasy)).Select(x => x.Name));
        // With the only Orc gone, its tag leaves the tag list.
        Assert.Equal(new[] { "Male", "Female", "Elf" }, list.AllTags);

        list.CopyName(names[2]);
        Assert.Equal(names[2], host.Copied.Single());
        await list.ShowEditItemCommand.ExecuteAsync(list.Favorites[0]);
        Assert.IsType<FavoritesEditViewModel>(host.Shown.Last());
    }

    [Fact]
    public async Task AddNameByHand_ForTheCategoryShown()
    {
        var host = new Host();
        await host.StartUp();
        var favorites = await host.Open<FavoritesViewModel>();
        var list = await FavoritesList(host, Category.Real);
        // The new name must land in Real, the category of the list shown.
        list.UpdateCategory();
        await favorites.AddName();
        var add = host.Created<FavoritesAddViewModel>();

        // An empty name is refused before any other check.
        add.SaveCommand.Execute();
        Assert.Equal("The name cannot be empty.", host.Toasts.Single());

        await host.PickTag(add, add.AddTagsCommand, "Polish");
        Assert.Equal("Polish", add.Tags);

        add.Name = "Zofia Nowak";
        add.SaveCommand.Execute();
        // The list opened earlier must show the new name without being reloaded.
        await Host.Until(() => list.Favorites.Count == 1);
        var stored = (await host.Resolve<IFavoriteRepository>().GetAll(Category.Real)).Single();
        Assert.Equal("Zofia Nowak", stored.Name);
        Assert.Equal("Polish", stored.Tags.Single().Name);
    }

    [Fact]
    public async Task EditFavourite_SavesNameDescriptionTags_UpdatesLists()
    {
        var host = new Host();
        await host.StartUp();
        var favorite = new FavoriteEntity("Aelar", Category.Fantasy, Models.Enums.Type.Elf, new());
        await host.Resolve<IFavoriteRepository>().Add(favorite);
        var list = await FavoritesList(host, Category.Fantasy);
        var edit = await host.Open<FavoritesEditViewModel, FavoriteEntity>(list.Favorites[0]);

        // An emptied name is refused as on the add page.
        edit.Name = "";
        edit.SaveCommand.Execute();
        Assert.Equal("The name cannot be empty.", host.Toasts.Single());

        edit.Name = "Aelar Moonwhisper";
        edit.Description = "Scout";
        await host.PickTag(edit, edit.AddTagsCommand, "Elf");
        Assert.Equal("Elf", edit.Tags);
        edit.SaveCommand.Execute();
        // The list updates the existing entry in place.
        await Host.Until(() => list.Favorites[0].Name == "Aelar Moonwhisper");
        var stored = (await host.Resolve<IFavoriteRepository>().GetAll()).Single();
        Assert.Equal(("Aelar Moonwhisper", "Scout", "Elf"), (stored.Name, stored.Description, stored.Tags.Single().Name));
    }

    [Fact]
    public async Task Tags_AddEditDelete_DefaultsProtected_FilterKept()
    {
        var host = new Host();
        await host.StartUp();
        var tags = await host.Open<TagsViewModel>();
        await Host.Until(() => tags.Tags != null);
        await tags.SearchItems("ełf");
        Assert.Equal(new[] { "Dark elf", "Half-elf" }, tags.Tags!.Select(x => x.Name).OrderBy(x => x));

        // Elf is a default tag, so adding it again is refused.
        host.InputText_1 = "Elf";
        tags.AddNewTag();
        host.FirstButton!();
        await Host.Until(() => host.Toasts.Count == 1);
        Assert.Equal("This tag is already added.", host.Toasts[0]);

        // The surrounding spaces must be trimmed: the tag is stored as "Hero".
        host.InputText_1 = " Hero ";
        tags.AddNewTag();
        host.FirstButton!();
        await Host.Until(() => tags.Tags!.Any(x => x.Name == "Hero"));
        var hero = tags.Tags!.Single(x => x.Name == "Hero");
        // A favourite carries the tag, so the rename and the delete can be checked to reach it.
        await host.Resolve<IFavoriteRepository>().Add(new FavoriteEntity("Aelar", Category.Fantasy, Models.Enums.Type.Elf, new() { hero }));

        // Editing a default tag is refused with a toast and opens no input.
        tags.EditTag(tags.Tags!.Single(x => x.Name == "Elf"));
        Assert.Equal("Default tags cannot be edited", host.Toasts.Last());

        host.InputText_1 = "Champion";
        tags.EditTag(hero);
        host.FirstButton!();
        await Host.Until(() => tags.Tags!.Any(x => x.Name == "Champion"));
        Assert.Equal("Champion", (await host.Resolve<IFavoriteRepository>().GetAll()).Single().Tags.Single().Name);

        tags.ShowFilterOptions();
        // Unticking system tags leaves custom ones only, and the choice is stored in settings.
        host.CheckBoxes.Single(x => x.EnumValue == (int)Filter.SystemTags).IsChecked = false;
        host.FirstButton!();
        await Host.Until(() => tags.Tags!.All(x => x.IsCustomTag));
        Assert.False(SettingsService.IsSystemTagsSelected);
        // An empty search keeps the filter, so only the one custom tag shows.
        await tags.SearchItems("");
        Assert.Equal("Champion", tags.Tags!.Single().Name);
        tags.ShowFilterOptions();
        host.CheckBoxes.ForEach(x => x.IsChecked = true);
        host.FirstButton!();
        await Host.Until(() => tags.Tags!.Count > 1);

        // Opened again after a start whose saved filter shows custom tags only.
        SettingsService.IsSystemTagsSelected = false;
        var reopened = await host.Open<TagsViewModel>();
        await Host.Until(() => reopened.Tags != null);
        Assert.All(reopened.Tags!, x => Assert.True(x.IsCustomTag));

        // Deleting the tag also strips it from the favourite that used it.
        tags.DeleteTag(tags.Tags!.Single(x => x.Name == "Champion"));
        host.FirstButton!();
        await Host.Until(() => host.Toasts.Last() == "The tag has been deleted.");
        Assert.Empty((await host.Resolve<IFavoriteRepository>().GetAll()).Single().Tags);
        Assert.DoesNotContain(tags.Tags!, x => x.Name == "Champion");
    }

    [Fact]
    public async Task Settings_EntriesByPro_RestoreAndNavigation()
    {
        var host = new Host();
        var settings = await host.Open<SettingsViewModel>();
        // Without PRO, the remove-ads entry is offered.
        Assert.Contains(settings.MenuItems, x => x.Setting == Setting.RemoveAds);
        SettingsModel Entry(Setting setting) => settings.MenuItems.Single(x => x.Setting == setting);

        await settings.SelectMenuItemCommand.ExecuteAsync(Entry(Setting.ThemeStore));
        Assert.IsType<ThemeViewModel>(host.Shown.Last());
        await settings.SelectMenuItemCommand.ExecuteAsync(Entry(Setting.ManageTags));
        await Host.Until(() => host.Shown.Last() is TagsViewModel);
        await settings.SelectMenuItemCommand.ExecuteAsync(Entry(Setting.About));
        Assert.IsType<AboutViewModel>(host.Shown.Last());
        await settings.SelectMenuItemCommand.ExecuteAsync(Entry(Setting.PrivacyPolicy));
        Assert.IsType<BrowserViewModel>(host.Shown.Last());
        await settings.SelectMenuItemCommand.ExecuteAsync(Entry(Setting.RemoveAds));
        Assert.IsType<ProViewModel>(host.Shown.Last());
        // Rate and Contact open no page. Each leaves one popup.
        await settings.SelectMenuItemCommand.ExecuteAsync(Entry(Setting.RateApp));
        await settings.SelectMenuItemCommand.ExecuteAsync(Entry(Setting.Contact));
        Assert.Equal(new[] { "market", "mail support@mail.example" }, host.Popups);

        host.IsConnected = false;
        // Offline, restoring stops at a toast.
        await settings.SelectMenuItemCommand.ExecuteAsync(Entry(Setting.RestorePurchase));
        Assert.Equal("No network connection", host.Toasts.Last());

        host.IsConnected = true;
        // A completed remove_ads purchase in the store is what restoring needs.
        host.Store.Purchases.Add(new InAppBillingPurchase { Id = "GPA.1", ProductId = "remove_ads", State = PurchaseState.Purchased, TransactionDateUtc = DateTime.UtcNow });
        var restarted = false;
        settings.RestartAppEvent = (_, _) => restarted = true;
        await settings.SelectMenuItemCommand.ExecuteAsync(Entry(Setting.RestorePurchase));
        Assert.Equal("Payment has been restored", host.Toasts.Last());
        Assert.True(SettingsService.IsProActive && restarted);
        // Once PRO is on, both purchase entries leave the menu.
        Assert.DoesNotContain(settings.MenuItems, x => x.Setting == Setting.RemoveAds || x.Setting == Setting.RestorePurchase);
    }

    [Fact]
    public async Task ThemeStore_DefaultFree_AvailabilityFromStore()
    {
        var host = new Host();
        // The purchase has no transaction date and must still count.
        host.Store.Purchases.Add(new InAppBillingPurchase { Id = "GPA.2", ProductId = "background_5", State = PurchaseState.Purchased });
        var theme = await host.Open<ThemeViewModel>();
        await theme.CheckThemeAvailability();
        Assert.Equal(24, theme.Themes.Count);
        // Of the 24 themes, only the default and the one bought are available.
        Assert.Equal(new[] { Theme.Background, Theme.Background_5 }, theme.Themes.Where(x => x.IsAvailable).Select(x => x.Theme));
    }

    [Fact]
    public async Task UnlockPro_OnlyACompletedPurchaseTurnsProOn()
    {
        var host = new Host();
        var pro = await host.Open<ProViewModel>();
        // The store completes no purchase unless told to, so this attempt fails and PRO stays off.
        await pro.PurchaseCommand.ExecuteAsync();
        Assert.Equal("Payments appear to be unavailable, please try again later.", host.Toasts.Last());
        Assert.False(SettingsService.IsProActive);

        host.Store.CompletePurchases = true;
        await pro.PurchaseCommand.ExecuteAsync();
        Assert.Equal("Payment confirmed. Thank You.", host.Toasts.Last());
        Assert.True(SettingsService.IsProActive);
    }

    [Fact]
    public async Task About_ShowsTheVersion()
    {
        var host = new Host();
        Assert.Equal("1.0.0", (await host.Open<AboutViewModel>()).Version);
    }
}
