/*
 * Keeps three IoC contexts in static fields and exposes the game's services as static properties
 * that look each service up on every read, so results always follow the contexts currently set.
 * The contexts are set in start order, bootstrapper then prelogin then gameplay, and setting an
 * earlier one clears the later ones. A few objects live outside the contexts: the registered main
 * menu target and analytics sender, a lazily built container for texture utilities, and one trace
 * log created with the class. Nothing is cached from a lookup, so a property read before its
 * context is set yields null rather than failing.
 */
using MideRel.Facebook;
using MideRel.Ioc;
using PirateKings.Assets.Scripts.Managers;
using PirateKings.CloudAnalytics;
using PirateKings.Framework;
using PirateKings.Framework.Services;
using PirateKings.FX;
using PirateKings.Game.AutoSpin;
using PirateKings.Game.Events;
using PirateKings.Game.FastSpin;
using PirateKings.Game.MyPirateAvatar.Controllers;
using PirateKings.Game.MyPirateAvatar.Inventory;
using PirateKings.Game.MyPirateAvatar.Response;
using PirateKings.GUI.MainMenu;
using PirateKings.Input;
using PirateKings.Managers.Caching;
using PirateKings.Managers.Friends;
using PirateKings.Managers.Gifting;
using PirateKings.Managers.IncentiveManager;
using PirateKings.Managers.Language;
using PirateKings.MideRel.Textures;
using strange.extensions.injector.impl;

namespace MideRel
{
    /// <summary>
    /// Static access to the services bound in the three StrangeIoC contexts. A service is resolved
    /// from the gameplay context first, then the prelogin one, then the bootstrapper one, so
    /// cross-context bindings resolve anywhere and local ones from the context that made them.
    /// </summary>
    public static class JellyServiceLocator
    {
        /// <summary>
        /// Each is null until its setter runs; Resolve skips null contexts.
        /// </summary>
        private static IStrangeBaseContext _bootstrapperContext;
        private static IStrangeBaseContext _preloginContext;
        private static IStrangeBaseContext _gameplayContext;
        /// <summary>
        /// Set by RegisterMainMenuTarget and preferred over the contexts while it is alive.
        /// </summary>
        private static IMainMenuInteractionInterface _mainMenuTarget;
        private static ICloudAnalytics _cloudAnalytics;
        private static IIocContainer _iocContainer;
        /// <summary>
        /// Created with the class and never replaced, so log entries survive context changes.
        /// </summary>
        private static readonly TraceLogManager _traceLogManager = new TraceLogManager();

        #region Contexts

        // A new bootstrapper starts the game afresh and a new prelogin scene comes before any gameplay,
        // so the later contexts of a previous start no longer serve.
        public static void SetBootstrapperContext(IStrangeBaseContext context)
        {
            _bootstrapperContext = context;
            _preloginContext = null;
            _gameplayContext = null;
        }

        /// <summary>
        /// Keeps the bootstrapper context; only the gameplay one is cleared.
        /// </summary>
        public static void SetPreloginContext(IStrangeBaseContext context)
        {
            _preloginContext = context;
            _gameplayContext = null;
        }

        /// <summary>
        /// Clears nothing, so the two earlier contexts stay available as fallbacks.
        /// </summary>
        public static void SetGameplayContext(IStrangeBaseContext context)
        {
            _gameplayContext = context;
        }

        /// <summary>
        /// Only the gameplay context has a public getter; the other two are reachable only through
        /// lookups.
        /// </summary>
        public static IStrangeBaseContext GameplayContext
        {
            get { return _gameplayContext; }
        }

        /// <summary>
        /// Returns the default value when no context binds T.
        /// </summary>
        private static T Resolve<T>()
        {
            T result;
            // Short-circuit order sets the priority: a type bound in both gameplay and
            // bootstrapper resolves to the gameplay instance, while one bound only in the
            // bootstrapper falls through the first two contexts.
            if (TryResolve(_gameplayContext, out result) || TryResolve(_preloginContext, out result) || TryResolve(_bootstrapperContext, out result))
            {
                return result;
            }
            // For reference types this is null, so callers must handle an unbound service.
            return default(T);
        }

        private static bool TryResolve<T>(IStrangeBaseContext context, out T result)
        {
            result = default(T);
            if (context == null)
            {
                return false;
            }
            try
            {
                // An InjectionException from the lookup counts as a miss and moves on to the next
                // context; any other exception propagates to the caller.
                result = context.GetInstance<T>();
            }
            catch (InjectionException)
            {
                return false;
            }
            // A null instance also counts as a miss, so a context that yields null does not hide a
            // binding in a later context.
            return result != null;
        }

        /// <summary>
        /// Signals use the same lookup order as the service properties.
        /// </summary>
        public static T GetSignal<T>()
        {
            return Resolve<T>();
        }

        #endregion

        #region Registered targets

        /// <summary>
        /// Replaces the cloud analytics sender with a new one reporting to the given address.
        /// </summary>
        public static void RegisterCloudAnalyticsSender(string serverAddress)
        {
            // A new sender is built on every call, so a second registration replaces the first
            // rather than reconfiguring it.
            var sender = new PirateKings.CloudAnalytics.CloudAnalytics();
            sender.Initialize(serverAddress);
            _cloudAnalytics = sender;
        }

        public static void RegisterMainMenuTarget(IMainMenuInteractionInterface target)
        {
            _mainMenuTarget = target;
        }

        public static ICloudAnalytics CloudAnalytics
        {
            get
            {
                // Reading before any registration builds a sender with an empty address, so this
                // property never returns null.
                if (_cloudAnalytics == null)
                {
                    RegisterCloudAnalyticsSender(string.Empty);
                }
                return _cloudAnalytics;
            }
        }

        public static IMainMenuInteractionInterface MainMenuInterface
        {
            get
            {
                var unityTarget = _mainMenuTarget as UnityEngine.Object;
                // Unity's == reports a destroyed object as null, so this accepts a target that is
                // either not a Unity object or a Unity object still alive; a destroyed component
                // falls back to a context lookup.
                if (_mainMenuTarget != null && ((object)unityTarget == null || unityTarget != null))
                {
                    return _mainMenuTarget;
                }
                return Resolve<IMainMenuInteractionInterface>();
            }
        }

        /// <summary>
        /// Holds ITextureUtils so a debug panel can swap the implementation at run time.
        /// </summary>
        public static IIocContainer IocContainer
        {
            get
            {
                // Built on first access with the default TextureUtils binding; the same container
                // is returned after that.
                if (_iocContainer == null)
                {
                    var container = new JBIocContainer();
                    container.Register<ITextureUtils, TextureUtils>();
                    _iocContainer = container;
                }
                return _iocContainer;
            }
        }

        public static ITextureUtils TextureUtils
        {
            // Goes through the container on every read instead of keeping an instance here.
            get { return IocContainer.Get<ITextureUtils>(); }
        }

        public static TraceLogManager TraceLogManager
        {
            get { return _traceLogManager; }
        }

        #endregion

        #region Services

        /// <summary>
        /// Each property runs a full three-context lookup per read, so keep the result in a local
        /// when a method uses a service repeatedly, and expect null before the owning context is
        /// set.
        /// </summary>
        public static AndroidInputManager AndroidInput { get { return Resolve<AndroidInputManager>(); } }
        public static IPirateKingsAnimationsEventBus AnimationsEventBus { get { return Resolve<IPirateKingsAnimationsEventBus>(); } }
        public static AppsFlyerTrackerCallbacks AppsFlyerCallbacks { get { return Resolve<AppsFlyerTrackerCallbacks>(); } }
        public static IAutoSpinController AutoSpinController { get { return Resolve<IAutoSpinController>(); } }
        public static IAvatarMaterialContainer AvatarMaterials { get { return Resolve<IAvatarMaterialContainer>(); } }
        public static CKMClient CkmClient { get { return Resolve<CKMClient>(); } }
        public static IClientSideNotifications ClientSideNotifications { get { return Resolve<IClientSideNotifications>(); } }
        public static ICoroutineService CoroutineService { get { return Resolve<ICoroutineService>(); } }
        public static ErrorReportingManager ErrorReportingManager { get { return Resolve<ErrorReportingManager>(); } }
        public static IFacebookManager FacebookManager { get { return Resolve<IFacebookManager>(); } }
        public static IFastSpinController FastSpinController { get { return Resolve<IFastSpinController>(); } }
        public static IFileCacheManager FileCacheManager { get { return Resolve<IFileCacheManager>(); } }
        public static IFriendsConnectorEventBus FriendsConnectorEventBus { get { return Resolve<IFriendsConnectorEventBus>(); } }
        public static IFriendsManager FriendsManager { get { return Resolve<IFriendsManager>(); } }
        public static IPirateKingsGameplayEventBus GameplayEventBus { get { return Resolve<IPirateKingsGameplayEventBus>(); } }
        public static GiftDataManager GiftDataManager { get { return Resolve<GiftDataManager>(); } }
        public static IGiftingManager GiftManager { get { return Resolve<IGiftingManager>(); } }
        public static IPirateAvatarIconAndFlagDisplayHelper IconAndFlagDisplayHelper { get { return Resolve<IPirateAvatarIconAndFlagDisplayHelper>(); } }
        public static IIncentiveManager IncentiveManager { get { return Resolve<IIncentiveManager>(); } }
        public static ILegacyInputManager InputManager { get { return Resolve<ILegacyInputManager>(); } }
        public static ILanguageManager LanguageManager { get { return Resolve<ILanguageManager>(); } }
        public static LeaderboardDataManager LeaderboardDataManager { get { return Resolve<LeaderboardDataManager>(); } }
        public static IMyPirateAvatarController PirateAvatarController { get { return Resolve<IMyPirateAvatarController>(); } }
        public static ICkmClientPirateAvatarResponseHandler PirateAvatarResponseHandler { get { return Resolve<ICkmClientPirateAvatarResponseHandler>(); } }
        public static IPirateAvatarsInventory PirateAvatarsInventory { get { return Resolve<IPirateAvatarsInventory>(); } }
        public static PirateKingsFacebook PirateKingsFacebook { get { return Resolve<PirateKingsFacebook>(); } }
        public static PowerupDataManager PowerupDataManager { get { return Resolve<PowerupDataManager>(); } }
        public static IPowerupManager PowerupManager { get { return Resolve<IPowerupManager>(); } }
        public static IPowerupsEventBus PowerupsEventBus { get { return Resolve<IPowerupsEventBus>(); } }
        public static PreloginManager PreloginManager { get { return Resolve<PreloginManager>(); } }
        public static IPremiumStoreFxManager PremiumStoreFxManager { get { return Resolve<IPremiumStoreFxManager>(); } }
        public static ResourceManager ResourceManager { get { return Resolve<ResourceManager>(); } }
        public static ISpecialOfferBundleDataManager SpecialOfferBundleBundleDataManager { get { return Resolve<ISpecialOfferBundleDataManager>(); } }
        public static IPopupManager StrangePopupManager { get { return Resolve<IPopupManager>(); } }
        public static UserTrackingManager UserTrackingManager { get { return Resolve<UserTrackingManager>(); } }

        #endregion
    }
}
