/*
 * String names for the cloud analytics events, listed from application start through login to the
 * game being loaded, plus the application end.
 */
namespace PirateKings.CloudAnalytics
{
	/// <summary>
	/// The names of the cloud analytics events (the debug panel lists them to pick one to crash on).
	/// </summary>
	public static class CloudAnalyticsEventNames
	{
		/// <summary>
		/// These are const fields, so their values are compiled into every place that uses them.
		/// </summary>
		public const string APPLICATION_START = "Application_Start";
		public const string APPLICATION_END = "Application_End";
		public const string PRELOGIN_DATA_RECEIVED = "Prelogin_data_received";
		public const string INITIALIZING_GAME_CENTER = "Initializing_Game_Center";
		public const string START_FB_INIT = "Start_FB_Init";
		public const string INITIALIZE_TRACKING_MANAGER = "Initialize_Tracking_Manager";
		public const string START_WAITING_FOR_GAME_CENTER = "Start_waiting_for_GameCenter_initialization";
		public const string START_WAITING_FOR_PUSH_REGISTRATION = "Start_waiting_for_push_notification_registration";
		/// <summary>
		/// Constant names are shortened forms of their values; FURTHER_CHECKS, for example, holds a
		/// longer string, so look up the value rather than guessing it from the name.
		/// </summary>
		public const string FURTHER_CHECKS = "Further_checks_before_server_connection";
		public const string LOGIN_BUTTONS_PRESSED = "Login_Buttons_Pressed";
		public const string LOGIN_TO_FACEBOOK = "Login_to_Facebook";
		public const string FB_LOGIN_COMPLETE = "FB_login_complete";
		public const string SENDING_LOGIN_REQUEST = "Sending_login_request";
		public const string LOGIN_COMPLETE = "Login_complete";
		public const string GAME_CONFLICT = "Game_Conflict";
		public const string LOADING_MAIN_SCENE = "Loading_main_scene";
		public const string GAME_LOADED = "Game_loaded";
	}
}
