/*
 * Declares platform helpers: version name, connectivity flag, showing the market, sending mail and
 * copying text.
 */
namespace FantasyNameGenerator.Services
{
    public interface IHelperService
    {
        string VersionName { get; }

        bool IsConnected { get; }

        void ShowMarket();

        void SendMail(string email, string subject);

        bool CopyText(string text);
    }
}
