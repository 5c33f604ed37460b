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
	    float coins = distributionCurve.Evaluate(value);
	    // The curve output is expected in [0,1]. For example, with min 5, max 100 and a curve
	    // value of 0.5, x = 5 + 47.5, which truncates to 52.
	    int x = (int)(minCoins + (coins * (maxCoins - minCoins)));
	    int y = ShopContents.ConvertCardPrice(x);
	    
	    //Add the coins
	    PlayerHandler.CurrentPlayer.progress.ChangeCoinCount(y);
	    
	    return true;
	}
}
