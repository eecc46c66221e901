/*
 * Lists the names of one category in a recycler view, with the toolbar titled after the category.
 * A search box in the options menu sends every text change straight to ViewModel.SearchItems to
 * filter the list. Like the settings tab, it answers ShowAdEvent by trying an interstitial ad and
 * otherwise running ContinueCommand directly; that handler is attached in OnCreate and detached in
 * OnDestroy.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using FantasyNameGenerator.Core.ViewModels;
using FantasyNameGenerator.Droid.Listeners;
using AndroidX.AppCompat.Widget;
using MvvmCross.DroidX.RecyclerView;
using CheeseBind;
using Microsoft.Extensions.Logging;
using static Android.Widget.AdapterView;

namespace FantasyNameGenerator.Droid.Views
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class TypeActivity : BaseActivity<TypeViewModel>
    {
        [BindView(Resource.Id.recyclerview_typeactivity)] MvxRecyclerView recyclerView;

        /// <summary>
        /// Assigned in OnCreateOptionsMenu, so it stays null until the menu is built, which is why
        /// OnDestroy checks for null.
        /// </summary>
        public SearchView searchView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.type_layout);
            Cheeseknife.Bind(this);

            SetToolbar(GetCategoryName(), true);
            OptimizeRecyclerView(recyclerView);

            ViewModel.ShowAdEvent += ShowAdEvent_Handler;
        }

        protected override void OnDestroy()
        {
            ViewModel.ShowAdEvent -= ShowAdEvent_Handler;
            base.OnDestroy();

            // Collapses a search box left expanded when the screen is torn down.
            if (searchView != null && !searchView.Iconified)
            {
                searchView.Iconified = true;
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            ViewModel.logger.LogTrace(TAG + ".OnCreateOptionsMenu");

            // Any failure while inflating the menu or finding the search view is logged and
            // swallowed. The base call still returns the menu, so the screen keeps working without
            // search.
            try
            {
                this.MenuInflater.Inflate(Resource.Menu.type_menu, menu);
                var searchItem = menu.FindItem(Resource.Id.searchview_menu);
                // The action view arrives as a Java object, and JavaCast gives the typed
                // SearchView wrapper needed to attach the event.
                searchView = searchItem.ActionView.JavaCast<SearchView>();

                searchView.QueryTextChange += SearchView_QueryTextChange;
            }
            catch (Exception e)
            {
                ViewModel.logger.LogError(e, "");
            }

            return base.OnCreateOptionsMenu(menu);
        }

        private void SearchView_QueryTextChange(object sender, SearchView.QueryTextChangeEventArgs e)
        {
            ViewModel.logger.LogTrace(TAG + ".SearchView_QueryTextChange");

            // Runs on every keystroke, including when the text is cleared to empty.
            ViewModel.SearchItems(e.NewText);
        }

        private string GetCategoryName()
        {
            ViewModel.logger.LogTrace(TAG + ".GetCategoryName");

            // Each category maps to a fixed title, for example Items gives "Items & Weapon", and
            // any other value gives an empty title.
            switch (ViewModel.Category)
            {
                case Models.Enums.Category.Ancient: return "Ancient names";
                case Models.Enums.Category.Fantasy: return "Fantasy names";
                case Models.Enums.Category.Items: return "Items & Weapon";
                case Models.Enums.Category.Other: return "Other names";
                case Models.Enums.Category.Place: return "Place names";
                case Models.Enums.Category.Real: return "Real names";
                default: return string.Empty;
            }
        }

        private void ShowAdEvent_Handler(object sender, EventArgs e)
        {
            ViewModel.logger.LogTrace(TAG + ".ShowAdEvent_Handler");

            // Posted to the UI thread and handled as in the settings tab, where ContinueCommand
            // runs directly whenever no ad can be shown.
            RunOnUiThread(() =>
            {
                if (!MainApplication.InterstitialAdManager.ShowAdIfAvailable(new FullScreenContentCallback(ViewModel.ContinueCommand)))
                {
                    ViewModel.ContinueCommand.Execute();
                }
            });
        }
    }
}
