using UnityEngine;

namespace QuateVia.ingame.levelselector.map
{
    /// <summary>
    /// The contents of the map's card shop
    /// </summary>
    public static class ShopContents
    {
        /// <summary>
        /// Prices and coin amounts are given in steps of this many coins
        /// </summary>
        public const int PriceStep = 5;

        /// <summary>
        /// Converts a card's raw price or coin amount to the shop's steps (nearest, at least one step)
        /// </summary>
        public static int ConvertCardPrice(int price)
        {
            return Mathf.Max(PriceStep, Mathf.RoundToInt(price / (float)PriceStep) * PriceStep);
        }
    }
}
