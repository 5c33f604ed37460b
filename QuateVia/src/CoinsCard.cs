using System;
using QuateVia.game.Logging;
using QuateVia.ingame.levelselector.map;
using QuateVia.player;
using QuateVia.sound;
using QuateVia.ingame;
using UnityEngine;

public class CoinsCard : InventoryCardBehaviour
{
	public AnimationCurve distributionCurve;
	public int minCoins = 5;
	public int maxCoins = 100;

    public override bool CanUse()
    {
	    return true;
    }

    public override bool Use()
    {
	    float value = UnityEngine.Random.value;
	    float share = distributionCurve.Evaluate(value);
	    // The curve output is expected in [0,1]. For example, with min 5, max 100 and a curve
	    // value of 0.5, coins = 5 + 47.5, which truncates to 52.
	    int coins = (int)(minCoins + (share * (maxCoins - minCoins)));
	    int roundedCoins = ShopContents.ConvertCardPrice(coins);
	    
	    //Add the coins
	    PlayerHandler.CurrentPlayer.progress.ChangeCoinCount(roundedCoins);
	    
	    return true;
	}
}
