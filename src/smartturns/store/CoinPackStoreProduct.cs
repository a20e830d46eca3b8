using com.evnetec.infra.store;
using com.evnetec.smartturns.core;
using UnityEngine;

namespace com.evnetec.smartturns.store
{
	/// <summary>
	/// Coin pack purchase that looks up its product entry by ID and deposits that entry's amount
	/// into the wallet.
	/// </summary>
	public class CoinPackStoreProduct : AbstractStoreProduct 
	{
		public override bool Available { get { return true; } }
		
		protected override void DoPurchase()
		{
			var data = Game.Instance.Store.FindProduct(ID);
			// An unknown ID logs an error and adds no coins.
			if (data == null)
			{
				Debug.LogError("There is no product with id: " + ID);
			}
			else {
				Game.Instance.Wallet.Deposit(data.Amount);
			}
		}
	}
}
