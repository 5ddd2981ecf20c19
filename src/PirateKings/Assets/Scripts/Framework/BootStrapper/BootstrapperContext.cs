/*
 * Builds the first dependency-injection context for the game. The constructor only stores four
 * objects handed over by the scene view. MapBindings, the base context's binding hook, registers
 * those objects along with a set of services and managers, mostly through the cross-context
 * singleton helper, so contexts created later can resolve them. Binding runs in two passes:
 * editor-only services first, then BindServices, which delegates groups of bindings to helper
 * methods and ends with the gifting binder helper. Launch then dispatches the START context event
 * that the view waits on before it moves to the next scene.
 */
namespace PirateKings.Assets.Scripts.Framework.BootStrapper
{
    using PirateKings.Assets.Scripts.Managers;
    using PirateKings.Framework;
#pragma warning disable 414
    using PirateKings.Framework.BinderHelpers;
#pragma warning restore 414
    using PirateKings.Framework.Services;
    using PirateKings.Game.AutoSpin;
    using PirateKings.Game.Events;
    using PirateKings.Game.FastSpin;
    using PirateKings.Game.MyPirateAvatar.Controllers;
    using PirateKings.Game.MyPirateAvatar.Inventory;
    using PirateKings.Game.MyPirateAvatar.Response;
    using PirateKings.MideRel.Textures;
    using PirateKings.Managers.Caching;
    using PirateKings.Managers.Language;

    using UnityEngine;

    using strange.extensions.context.api;

    using global::MideRel.Facebook;
    using global::MideRel.FacebookConnector.Utils;

    using PirateKings.Managers.IncentiveManager;

    using global::MideRel;

    /// <summary>
    ///   The Bootstrapper context.
    /// </summary>
    public class BootstrapperContext : BaseMvcsContext
    {
        #region Constants and Fields

        /// <summary>
        /// Supplied by the view and kept only until BindServices registers it as the injectable
        /// AppsFlyerTrackerCallbacks instance.
        /// </summary>
        private AppsFlyerTrackerCallbacks _appsFlyerCallbacks;

        private IAvatarMaterialContainer _avatarMaterialContainer;

        /// <summary>
        /// Registered in BindServices as the IRalraFenSettings value, so injections receive this
        /// exact object rather than a newly built one.
        /// </summary>
        private IRalraFenSettings _facebokSettings;

        /// <summary>
        /// Not bound for injection; it is only handed to the PirateKings Facebook singleton right
        /// after that singleton is created in BindFacebookManager.
        /// </summary>
        private Texture2D _defaultFacebookProfile;
        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///   Initializes a new instance of the <see cref="BootstrapperContext" /> class.
        /// </summary>
        /// <param name="view"> View game object.</param>
        /// <param name="appsFlyer">AppsFlyer callback object required for initialization.</param>
        /// <param name="avatarMaterialContainer"> The avatar material container.</param>
        /// <param name="facebookSettings"> RalraFen settings.</param>
        /// <param name="defaultFacebookProfileTexture"> The avatar default texture taken from FB settings.</param>
        public BootstrapperContext(MonoBehaviour view, AppsFlyerTrackerCallbacks appsFlyer, IAvatarMaterialContainer avatarMaterialContainer, IRalraFenSettings facebookSettings, Texture2D defaultFacebookProfileTexture) : base(view, false)
        {
            // Stores the values and binds nothing, because the bindings that use these fields are
            // made later, in MapBindings.
            _appsFlyerCallbacks = appsFlyer;
            _avatarMaterialContainer = avatarMaterialContainer;
            _facebokSettings = facebookSettings;
            _defaultFacebookProfile = defaultFacebookProfileTexture;
        }

        #endregion

        #region Public methods and operators

        /// <summary>
        /// Maps interfaces to classes.
        /// </summary>
        protected override void MapBindings()
        {
            // Editor-only bindings are made first, so ErrorReportingManager is already registered
            // when the main service pass runs.
            BindEditorOnlyServices();
            BindServices();
        }
        #endregion

        #region Services binds
        /// <summary>
        /// Binds the push notifications service.
        /// </summary>
        private void BindPushNotificationsService()
        {
            // Created directly so that the same instance becomes both the bound value and an entry
            // in the context's disposables list.
            var clientNotifications = new ClientSideNotifications();

            injectionBinder.Bind<IClientSideNotifications>()
                .ToValue(clientNotifications)
                .ToSingleton();

            // Queued for disposal with the context's other disposables, the same way
            // AndroidInputManager is handled.
            this.AddToDisposablesList(clientNotifications);
        }

        /// <summary>
        /// Binds the services.
        /// </summary>
        private void BindServices()
        {
            // The first two calls register a type for the binder to construct; the next three use
            // the value overload, registering the instances received from the view instead.
            injectionBinder.RegisterCrossContextSingleton<ICoroutineService, CoroutineService>();
            injectionBinder.RegisterCrossContextSingleton<ILanguageManager, LanguageManager>();
            injectionBinder.RegisterCrossContextSingleton<IRalraFenSettings>(_facebokSettings);
            injectionBinder.RegisterCrossContextSingleton<AppsFlyerTrackerCallbacks>(_appsFlyerCallbacks);
            injectionBinder.RegisterCrossContextSingleton<IAvatarMaterialContainer>(_avatarMaterialContainer);

            // Register Avatar/PirateAvatar services.
            BindMyPirateAvatarServices();

            // Order matters from here: BindFacebookManager resolves PirateKingsFacebook
            // immediately, so any dependency it injects must already be bound, and bindings made
            // after it are not yet available at that moment.
            BindFileCacheManager();
            BindFacebookManager();
            BindIncentiveManager();
            BindAndroidInputManager();
            BindShareGameService();
            BindPushNotificationsService();

            injectionBinder.RegisterCrossContextSingleton<IAutoSpinController, AutoSpinController>();
            injectionBinder.RegisterCrossContextSingleton<IFastSpinController, FastSpinController>();
            injectionBinder.RegisterCrossContextSingleton<ITextureUtils, TextureUtils>();
            injectionBinder.RegisterCrossContextSingleton<IPirateKingsGameplayEventBus, PirateKingsGameplayEventBus>();
            injectionBinder.RegisterCrossContextSingleton<IPirateKingsStrangeEventBus, PirateKingsesStrangeEventBus>();
            injectionBinder.RegisterCrossContextSingleton<IFriendsConnectorEventBus, FriendsConnectorEventBus>();
            injectionBinder.RegisterCrossContextSingleton<IPirateKingsAnimationsEventBus, PirateKingsAnimationsEventBus>();
            injectionBinder.RegisterCrossContextSingleton<ICkmClientPirateAvatarResponseHandler, CkmClientPirateAvatarResponseHandler>();
            // These concrete types are registered without an interface, so consumers must inject
            // them by class type.
            injectionBinder.RegisterCrossContextSingleton<PreloginManager>();
            injectionBinder.RegisterCrossContextSingleton<LeaderboardDataManager>();
            injectionBinder.RegisterCrossContextSingleton<ResourceManager>();
            injectionBinder.RegisterCrossContextSingleton<AndroidManager>();
            injectionBinder.RegisterCrossContextSingleton<UserTrackingManager>();
            injectionBinder.RegisterCrossContextSingleton<ISpecialOfferBundleDataManager, SpecialOfferBundleDataManager>();

            // Services related to sharing, actually these are the New services that are part of the gifts feature.
            GiftingBinderHelper.BindBootstraperGiftsFeature(this);
        }

        /// <summary>
        /// Binds the file cache manager.
        /// </summary>
        private void BindFileCacheManager()
        {
            // Unlike most bindings here, this one is not marked as a singleton; under StrangeIoC's
            // binder rules, each injection of IFileCacheManager therefore gets its own
            // MobileFileCacheManager.
            injectionBinder.Bind<IFileCacheManager>()
                .To<MobileFileCacheManager>()
                .CrossContext();
        }

        /// <summary>
        /// Binds MyPirateAvatarServices.
        /// </summary>
        private void BindMyPirateAvatarServices()
        {
            // Avatar services are registered before the Facebook manager and the other managers in
            // BindServices.
            injectionBinder.RegisterCrossContextSingleton<IPirateAvatarIconAndFlagDisplayHelper, PirateAvatarIconAndFlagDisplayHelper>();
            injectionBinder.RegisterCrossContextSingleton<IMyPirateAvatarController, MyPirateAvatarController>();
            injectionBinder.RegisterCrossContextSingleton<IPirateAvatarsInventory, PirateAvatarsInventory>();
        }

        /// <summary>
        /// Binds the facebook manager.
        /// </summary>
        private void BindFacebookManager()
        {
            injectionBinder.RegisterCrossContextSingleton<IFacebookManager, RalraFenManager>();
            injectionBinder.RegisterCrossContextSingleton<PirateKingsFacebook>();

            // Resolving here creates the singleton at binding time, so the default profile texture
            // is set before any other consumer receives the instance.
            var pirateKingsFacebook = injectionBinder.GetInstance<PirateKingsFacebook>();
            pirateKingsFacebook.SetFacebookDefaultProfileTexture(_defaultFacebookProfile);
        }

        /// <summary>
        /// Binds the incentive manager.
        /// </summary>
        private void BindIncentiveManager()
        {
            injectionBinder.RegisterCrossContextSingleton<IIncentiveManager, IncentiveManager>();
        }

        /// <summary>
        /// Binds the android input manager.
        /// </summary>
        private void BindAndroidInputManager()
        {
            // Same pattern as the push notifications service: one hand-made instance is disposed
            // with the context and bound as a value, here explicitly marked both singleton and
            // cross-context.
            var androidInputManager = new AndroidInputManager();
            this.AddToDisposablesList(androidInputManager);
            this.injectionBinder.Bind<AndroidInputManager>()
                .ToValue(androidInputManager)
                .ToSingleton().CrossContext();
        }

        /// <summary>
        /// Binds editor only services.
        /// </summary>
        private void BindEditorOnlyServices()
        {
            injectionBinder.RegisterCrossContextSingleton<ErrorReportingManager>();
        }
        /// <summary>
        /// Binds the ShareGameService.
        /// </summary>
        private void BindShareGameService()
        {
            // this allows us to have similar share game code between prelogin and not prelogin as are some differences there
            injectionBinder.RegisterCrossContextSingleton<IShareGameService, AndroidShareGameService>();
        }
        #endregion
        /// <summary>
        /// Launch context.
        /// </summary>
        public override void Launch()
        {
            // Dispatching START is what triggers BootstrapperContextView.OnContextStart, which
            // loads the preloader scene; the view subscribes to this event before it calls Launch.
            this.EventDispatcher.Dispatch(ContextEvent.START);
        }
    }
}
