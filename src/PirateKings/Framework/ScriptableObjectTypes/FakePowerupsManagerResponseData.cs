using System;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using UnityEngine;

namespace PirateKings.Framework.ScriptableObjectTypes
{
	/// <summary>
	/// Debug answer for power-up purchases made in the stand-alone power-up context: the error code
	/// set on the asset (cancelled unless changed) is returned instead of asking the store.
	/// </summary>
	public class FakePowerupsManagerResponseData : ScriptableObject
	{
		private static FakePowerupsManagerResponseData _instance;

		[SerializeField] private ErrorCodeType _purchaseResult = ErrorCodeType.PurchaseCancelled;

		public static FakePowerupsManagerResponseData Instance
		{
			get { return _instance ?? (_instance = CreateInstance<FakePowerupsManagerResponseData>()); }
		}

		public void MakeDebugPurchase(PowerupType type, Action<InAppPurchaseResponse> callback)
		{
			Debugger.Log(string.Format("Debug power-up purchase of {0}: {1}", type, _purchaseResult));
			if (callback != null)
			{
				callback(new InAppPurchaseResponse { ErrorCode = _purchaseResult, PurchaseType = InAppType.Powerup });
			}
		}
	}
}
