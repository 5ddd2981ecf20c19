/*
 * Starts the game from a GameObject in the first scene. In Awake it keeps its GameObject alive
 * across scene loads, builds a BootstrapperContext from four Inspector-assigned objects, publishes
 * it to JellyServiceLocator, subscribes to the context's START event, and then starts and launches
 * the context. When Launch dispatches START, the handler loads the preloader scene asynchronously,
 * so scene loading begins only after the context's bindings have been made.
 */
namespace PirateKings.Assets.Scripts.Framework.BootStrapper
{
    using strange.extensions.context.api;
    using strange.extensions.context.impl;
    using strange.extensions.dispatcher.eventdispatcher.api;

    using UnityEngine;
    using UnityEngine.SceneManagement;

    using global::MideRel;
    using global::MideRel.FacebookConnector.Utils;

    using Object = UnityEngine.Object;
    using global::PirateKings.Game.Gameplay;

    /// <summary>
    /// Context view for bootstrap context, sits on singleton game object in first scene.
    /// </summary>
    public class BootstrapperContextView : ContextView
    {
        #region Constants and Fields

        /// <summary>
        /// Assigned in the Inspector and passed unchanged to the context, which registers it for
        /// injection.
        /// </summary>
        [SerializeField]
        private AppsFlyerTrackerCallbacks _appsFlyerCallbacks;

        [SerializeField]
        private AvatarMaterialContainer _avatarMaterialContainer = null;

        [SerializeField]
        private RalraFenSettings _ralraFenSettings;

        [SerializeField]
        private Texture2D _defaultFacebookProfile;

        #endregion

        #region Unity Lifecycle

        private void Awake()
        {
            // Keeps this view, and therefore the context it holds, alive when the preloader scene
            // replaces the current one.
            Object.DontDestroyOnLoad(this.gameObject);
            var boostrapContext = new BootstrapperContext(
                this, 
                _appsFlyerCallbacks,
                _avatarMaterialContainer, 
                _ralraFenSettings,
                _defaultFacebookProfile);
            JellyServiceLocator.SetBootstrapperContext(boostrapContext);
            // Subscribed before Start().Launch() below, because Launch dispatches START
            // immediately and a later subscription would miss that dispatch.
            boostrapContext.EventDispatcher.AddListener(ContextEvent.START, this.OnContextStart);
            this.context = boostrapContext;
            this.context.Start().Launch();
        }

        #endregion Unity Lifecycle

        #region BootTrap Operations

        /// <summary>
        /// Called when context has started.
        /// </summary>
        /// <param name="e"> Context event data.</param>
        private void OnContextStart(IEvent e)
        {
            this.LoadPreloaderScene();
        }

        /// <summary>
        /// Loads the preloader scene.
        /// </summary>
        private void LoadPreloaderScene()
        {
            // A default single-mode load unloads the current scene, but this GameObject survives
            // because of the DontDestroyOnLoad call in Awake.
            SceneManager.LoadSceneAsync(PirateKingsSceneIndexes.PRELOADER_SCENE_INDEX);
        }

        #endregion BootTrap Operations
    }
}
