/*
 * Holds client tuning numbers, texts and feature switches as public snake_case fields, with no
 * behavior. Fields without an initializer start at the C# defaults of 0, false or null. The five
 * with initializers (premium slot tokens 3, rate-us level 2, completed-island unlock level 2,
 * friends connector true, fourth-shield timer 5) keep those values unless something assigns them.
 */
using PirateKings.Assets.Scripts.Web_Service.ServerObjects;

public class ClientABVariables
{
    public int delay_before_enter_name;
    public int fb_connect_cash_bonus;
    public int fb_connect_rank_point_bonus;
    public int fb_connect_spin_bonus;
    public int finish_island_reward_amount;
    public string finish_island_reward_type;
    public int invite_all_spins_amount_bonus;
    public int invite_spins_amount_bonus;
    public int max_spins;
    public int new_player_starting_spins;
    public int newbie_spin_amount;
    public int popup_out_of_cash_type;
    public int popup_out_of_spins_type;
    public int slot_treasure_open_free_spin_amount;
    public int spin_animation_duration_seconds;
    public int spin_tick_amount;
    public int spin_tick_duration_seconds;
    public int tutorial_island_hint_spins;
    public int completed_islands_navigation_disappear_spins;
    public int loading_popup_timeout_ms;
    public int premium_slot_tokens_amount = 3; // the default value
    public bool navigation_btn_timer_hour_display;
    public string invite_open_graph_object_id;
    public bool localization_enabled;
    public string upper_btn_store_type;
    /// <summary>
    /// Declared as a byte, so the limit can only be 0 to 255.
    /// </summary>
    public byte rewarded_videos_limit;
    public bool gifting_enabled;
    public string navigation_btn_image_url;
    public string navigation_btn_action;
    /// <summary>
    /// The auto-spin settings are a general switch, three per-platform flags and a parallel set for
    /// the inky variant; this class does not combine them.
    /// </summary>
    public bool auto_spin_enabled;
    public bool autospin_auto_continue;
    public int autospin_ignition_time_ms;
    public int autospin_pre_ignition_time_ms;
    public bool autospin_show_tutorial_popup;
    public int autospin_min_island;
    public bool autospin_featureflag_ios;
    public bool autospin_featureflag_android;
    public bool autospin_featureflag_web;
    public bool autospin_inky_enabled;
    public bool autospin_inky_featureflag_ios;
    public bool autospin_inky_featureflag_android;
    public bool autospin_inky_featureflag_web;
    public bool fast_spin_enabled;
    public int fastspin_min_amount;
    public int fastspin_min_spin_time_ms;
    public int rate_us_popup_level = 2; // the default value
    public int completed_island_unlock_level = 2; // the default value
    public bool friends_connector = true; // the default value
    public bool is_wooden_chest_enabled_v277;
    public int min_spins_for_wooden_chest;
    /// <summary>
    /// Object-typed, so it stays null unless set, and readers must handle that case.
    /// </summary>
    public ChestClientData wooden_chest_client_data;
    public bool share_game_enabled;
    public float share_game_dismiss_action_popup_sec;
    public string share_game_link;
    public bool menu_analytics_enabled;
    public PowerupStoreLocation powerup_store_location;
    public bool powerups_enabled;
    public bool is_out_of_spins_funnel_enabled;
    public bool fourth_shield_enabled;
    public int fourth_shield_tab_timer_seconds = 5; // the default value 

    
}
