// Stand-in for the XNA Framework 3.1's gamer services: the marketplace answers unpaid, so the game
// always runs in trial mode, and showing the marketplace only prints "marketplace <pad>".
using System;

namespace Microsoft.Xna.Framework.GamerServices {
    public static class Guide {
        public static bool IsTrialMode { get { return true; } }
        public static void ShowMarketplace(PlayerIndex player) { Console.WriteLine("marketplace " + player); }
    }

    public class GamerServicesComponent : GameComponent {
        public GamerServicesComponent(Game game) : base(game) { }
    }
}
