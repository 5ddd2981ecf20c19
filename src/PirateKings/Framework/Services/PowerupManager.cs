/*
 * Builds a lookup of powerup objects from the powerup data manager's response and keeps it in step
 * with data refreshes and purchases. Strange runs both PostConstruct methods after injecting
 * PowerupsEvents and PowerupFxManager. LoadPowerups disposes any previous powerups and rebuilds
 * the dictionary from the non-null entries of a valid response. It then subscribes to the purchase
 * events and to each timed powerup's Stopped event. Every DataUpdated event reruns LoadPowerups,
 * and Dispose releases the powerups and drops the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups;
using PirateKings.Assets.Scripts.Framework.Services;
using PirateKings.Framework.Services;
using PirateKings.Game.Events;

namespace PirateKings.Framework.Services
{
	public class PowerupManager : IDisposable, IPowerupManager
	{
		#region Constants

		/// <summary>
		/// Holds at most one powerup per PowerupType and stays null until LoadPowerups first runs.
		/// Each Add method uses its own key on a freshly created dictionary, so Dictionary.Add
		/// cannot hit a duplicate.
		/// </summary>
		private IDictionary<PowerupType, PowerupBase> _powerupsDictionary;

		#endregion

		#region Public Info

		/// <summary>
		/// Builds a new list on every call, so callers can iterate or change it without touching
		/// the dictionary.
		/// </summary>
		public List<PowerupBase> Powerups
		{
			get { return _powerupsDictionary.Values.ToList(); }
		}

		#endregion

		/// <summary>
		/// Returns null for types missing from the last load, because TryGetValue leaves the out
		/// value at its default.
		/// </summary>
		public PowerupBase GetPowerUp(PowerupType type)
		{
			PowerupBase powerup;

			_powerupsDictionary.TryGetValue(type, out powerup);

			return powerup;
		}

		[PostConstruct]
		// ReSharper disable once UnusedMember.Global - Method is being called by strange
		public void LoadPowerups()
		{
			// Disposes the old powerups before the dictionary is replaced, so a DataUpdated reload
			// does not leave previous instances live.
			CleanPowerups();
			_powerupsDictionary = new Dictionary<PowerupType, PowerupBase>();

			var response = JellyServiceLocator.PowerupDataManager.PowerupsData;
			// On an invalid response the new dictionary stays empty, so GetPowerUp returns null
			// for every type until a later DataUpdated brings valid data.
			if (response.IsValid)
			{
				AddCashMultiplierPowerup(response);
				AddSpinCapPowerup(response);
				AddSpinRegenerationPowerup(response);
				AddMinersSpeedPowerup(response);
				SubscribeToPowerupsEvents();
			}
		    else
		    {
		        Debugger.Log("Could not receive powerups data " + response.ErrorCode, Debugger.LogLevelType.Error);
		    }
		}

		[PostConstruct]
		// ReSharper disable once UnusedMember.Global - Method is being called by strange
		public void SubscribeToPowerupDataUpdates()
		{
			// Removing before adding keeps exactly one handler registered even if this method runs
			// more than once.
			JellyServiceLocator.PowerupDataManager.DataUpdated -= LoadPowerups;
			JellyServiceLocator.PowerupDataManager.DataUpdated += LoadPowerups;
		}

		void UnSubscriveFromPowerupDataUpdates()
		{
			JellyServiceLocator.PowerupDataManager.DataUpdated -= LoadPowerups;
			PowerupsEvents.PowerupSuccessfullyPurchased -= OnPowerupSuccessfullyPurchased;
			PowerupsEvents.PowerupPurchaseFailed -= OnPowerupPurchaseFailed;
		}

		/// <summary>
		/// Only timed powerups with time left are activated, and each one starts its effect with
		/// false as the second argument. For example, RemainingSeconds of 0 skips the powerup.
		/// </summary>
		public void ActivatePurchasedPowerUps()
		{
			foreach (var powerup in Powerups)
			{
				var timedPowerup = powerup as TimedPowerup;
				if (timedPowerup != null && timedPowerup.RemainingSeconds > 0)
				{
					timedPowerup.Activate();
					PowerupFxManager.PlayPowerupStartedFx(timedPowerup.Type, false);
				}
			}
		}

		#region Powerup Assignment

		void AddMinersSpeedPowerup(PowerupsDataResponse response)
		{
			if (response.MinersSpeedPowerup == null)
				return;

			var minersSpeed = new MinersSpeedPowerup(response.MinersSpeedPowerup);

			_powerupsDictionary.Add(PowerupType.MinersSpeed, minersSpeed);
		}

		void AddSpinRegenerationPowerup(PowerupsDataResponse response)
		{
			if (response.SpinsRegenerationPowerup == null)
				return;

			var spinsRegeneration = new SpinRegenerationPowerup(response.SpinsRegenerationPowerup);
			_powerupsDictionary.Add(PowerupType.SpinRegeneration, spinsRegeneration);
		}

		void AddSpinCapPowerup(PowerupsDataResponse response)
		{
			if (response.SpinBarCapPowerup == null)
				return;

			var spinCap = new SpinCapPowerup(response.SpinBarCapPowerup);
			_powerupsDictionary.Add(PowerupType.SpinCap, spinCap);
		}

		void AddCashMultiplierPowerup(PowerupsDataResponse response)
		{
			if (response.CashMultiplierPowerup == null)
			{
				return;
			}

			var cashMultiplier = new CashMultiplierPowerup(response.CashMultiplierPowerup);
			_powerupsDictionary.Add(PowerupType.CashMultiplier, cashMultiplier);
		}

		#endregion

		#region Purchase

		void OnPowerupSuccessfullyPurchased(PowerupType powerupType)
		{
			// Successes and failures are both written to the trace log with the powerup type in
			// the message.
			var message = string.Format("purchase of Powerup <{0}> successful", powerupType);
			JellyServiceLocator.TraceLogManager.WriteEntry(message);
			PowerupBase powerup = GetPowerUp(powerupType);
			powerup.Activate();
		}

		void OnPowerupPurchaseFailed(PowerupType powerupType)
		{
			var message = string.Format("purchase of Powerup <{0}> failed", powerupType);
			JellyServiceLocator.TraceLogManager.WriteEntry(message);
		}

		#endregion

		void SubscribeToPowerupsEvents()
		{
			PowerupsEvents.PowerupSuccessfullyPurchased -= OnPowerupSuccessfullyPurchased;
			PowerupsEvents.PowerupSuccessfullyPurchased += OnPowerupSuccessfullyPurchased;

			PowerupsEvents.PowerupPurchaseFailed -= OnPowerupPurchaseFailed;
			PowerupsEvents.PowerupPurchaseFailed += OnPowerupPurchaseFailed;

			// Each reload creates new timed powerup instances, and each one gets a single Stopped
			// handler; the removal first guards against a double registration on the same
			// instance.
			foreach (var powerup in Powerups)
			{
				var timedPower = powerup as TimedPowerup;
				if(timedPower!=null)
				{
                    timedPower.Stopped -= OnPowerupStopped;
                    timedPower.Stopped += OnPowerupStopped;
                }
			}
		}

		[Inject]
		public IPowerupsEventBus PowerupsEvents { get; set; }

		[Inject]
		public PowerupFxManager PowerupFxManager { get; set; }

        void OnPowerupStopped(PowerupType powerupType)
        {
            PowerupFxManager.PlayPowerupStoppedFx(powerupType);
        }

        #region IDisposable implementation

        /// <summary>
        /// Releases the powerups first, then detaches from the data manager and the purchase event
        /// bus.
        /// </summary>
        public void Dispose()
		{
		    CleanPowerups();
            UnSubscriveFromPowerupDataUpdates();
        }

		/// <summary>
		/// Safe to call before the first load because of the null guard. The dictionary itself is
		/// kept, and only its powerups are disposed.
		/// </summary>
		void CleanPowerups()
		{
		    if (_powerupsDictionary == null)
		        return;

            foreach (var powerup in Powerups)
		    {
		        powerup.Dispose();
		    }
        }
		#endregion
	}
}
