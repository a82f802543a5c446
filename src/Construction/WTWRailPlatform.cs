/*
 * A ScoopControl variant that never accepts content and always allows giving content out.
 */
namespace Construction
{
    public class WTWRailPlatform : ScoopControl
    {
        protected override bool CheckForReceiveContent()
        {
            return false;
        }

        protected override bool CheckForGiveContent()
        {
            return true;
        }
    }
}
