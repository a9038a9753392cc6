/*
 * Collects car dealer world positions into an instance list that AddShop appends to.
 */
using CitizenFX.Core;
using System.Collections.Generic;

namespace MyResource.Properties
{
    class CarShop : BaseScript
    {
        List<Vector3> CarDealerPositions = new List<Vector3>();
        public void EnterCarShop()
        {
        }

        public void OpenShopMenu()
        {
        }

        /// <summary>
        /// Appends in order and keeps duplicates, so repeated calls store the same positions again.
        /// </summary>
        public void AddShop(List<Vector3> shops)
        {
            foreach (var shop in shops)
            {
                CarDealerPositions.Add(shop);
            }
        }

    }
}
