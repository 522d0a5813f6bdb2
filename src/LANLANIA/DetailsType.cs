/*
 * Kinds of details; the attribute gives each member's display text.
 */
using NetWrixLib;

namespace LANLANIA
{
    enum DetailsType
    {
        [EnumText("Network Device")]
        NetworkDevice
    }
}
