using FantasyNameGenerator.Core.ViewModels;
using FantasyNameGenerator.DataAccess;
using FantasyNameGenerator.Models;
using FantasyNameGenerator.Services;
using MvvmCross;
using MvvmCross.ViewModels;
using SQLite;

namespace FantasyNameGenerator.Core
{
    /// <summary>
    /// Creates the tables, registers the connection, the repositories and the billing service, and
    /// starts with UpdateViewModel. The platform registers IDatabaseService before this runs.
    /// </summary>
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            var connection = Mvx.IoCProvider.Resolve<IDatabaseService>().Connection;
            // Blocks until the tables exist, so a repository resolved later never meets a missing
            // table.
            connection.CreateTablesAsync<DataEntity, FavoriteEntity, TagEntity, TypeEntity>().GetAwaiter().GetResult();

            // The repositories below are built on their first resolve, not here, so at that point
            // they can receive this connection.
            Mvx.IoCProvider.RegisterSingleton<SQLiteAsyncConnection>(connection);
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IDataRepository, DataRepository>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IFavoriteRepository, FavoriteRepository>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ITagRepository, TagRepository>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ITypeRepository, TypeRepository>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IBillingService, BillingService>();

            RegisterAppStart<UpdateViewModel>();
        }
    }
}
