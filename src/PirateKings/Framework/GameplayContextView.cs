/*
 * Holds the gameplay scene's serialized references. When Unity wakes the view, it creates and
 * starts a GameplayContext, which reads these fields while binding services, input settings and
 * cameras.
 */
using PirateKings.Assets.Scripts.Framework.Services;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.Views.TopWoodBar;
using PirateKings.Assets.Scripts.Managers;
using PirateKings.GUI.MainMenu;
using PirateKings.Framework.Views;
using PirateKingsConfigurationEditor;
using strange.extensions.context.impl;
using UnityEngine;
using Assets.Scripts.Framework.Services;

namespace PirateKings.Framework
{
	public class GameplayContextView : ContextView
	{
		public MainMenuController MainMenuController;
		public PowerupFxManager PowerupFxManager;
		public PirateKingsClientInputManagerConfiguration InputManagerConfig;
		public PowerUpTypeToSprite[] PowerupSpritesConfig;
		public TopWoodBarView TopWoodBarView;
		public OtherPlayerIslandManager OtherPlayerIslandManager;
		
		public PremiumStoreFxManager PremiumStoreFxManager;

		/// <summary>
		/// These four cameras are handed to GameCameraService in the order they are declared here.
		/// </summary>
		public Camera GameWorldCamera;
		public Camera GuiCamera;
		public Camera TkCamera;
		public Camera FxCamera;

		private void Awake()
		{
			context = new GameplayContext(this);
			context.Start();
		}
	}
}
