// stand-in for the Xbox LIVE gamer services and marketplace, which can't be had here:
// the component does nothing, and the game is always a trial (unpaid) unless a test sets a purchase.

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A plain component in place of the gamer services.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    /// <summary>
    /// The marketplace: it answers unpaid, whatever SimulateTrialMode says.
    /// </summary>
    public static class Guide
    {
        public static bool SimulateTrialMode { get; set; }

        // only a test's own call may set a purchase
        public static bool IsTrialMode { get; internal set; } = true;
    }
}

// nothing in these is used; they only let the shell's using lines compile
namespace Microsoft.Xna.Framework.Net
{
}

namespace Microsoft.Xna.Framework.Storage
{
}
