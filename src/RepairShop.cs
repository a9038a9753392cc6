/*
 * Pairs a shop ID with a position; both default to zero.
 */
using CitizenFX.Core;

namespace MyResource
{
    class RepairShop
    {
        public int shopID { get; set; }
        public Vector3 position { get; set; } = new Vector3();
    }
}
