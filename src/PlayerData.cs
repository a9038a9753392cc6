/*
 * Holds the player's bank and cash balances and admin flag, as received from the server.
 */
using CitizenFX.Core;

namespace MyResource
{
    class PlayerData
    {
        public float bank { get; set; }
        public float cash { get; set; }
        public bool admin { get; set; }


    }
}
