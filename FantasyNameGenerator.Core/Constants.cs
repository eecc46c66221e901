using System;
using System.Collections.Generic;
using MvvmCross.ViewModels;

namespace FantasyNameGenerator.Core
{
    public static class Constants
    {
        /// <summary>
        /// Version of the bundled data; a start whose stored CurrentVersion is lower loads it again.
        /// </summary>
        public const int REQUIRED_VERSION = 1;

        /// <summary>
        /// Shortest time between two full-screen ads.
        /// </summary>
        public static readonly TimeSpan INTERSTITIAL_INTERVAL = TimeSpan.FromMinutes(3);

        /// <summary>
        /// Address of the JSON list of refunded order ids on the app's site.
        /// </summary>
        public static string RefundedOrdersUrl { get; set; } = "https://fantasynamegenerator.example/refunded_orders.json";

        /// <summary>
        /// Presentation values that make the Android presenter clear the back stack.
        /// </summary>
        public static MvxBundle ClearBackStackBundle => new MvxBundle(new Dictionary<string, string> { { "ClearBackStack", "True" } });
    }
}
