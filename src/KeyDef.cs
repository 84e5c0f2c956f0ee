/*
 * Collects the string keys and numeric constants shared across the game. CFG_ names are field
 * names read from configuration data, GD_ strings name values persisted through GameData, and a
 * few GD_ ints hold fixed numbers. The GD_ strings are the saved keys themselves, so changing a
 * value's text, rather than its constant name, leaves data saved under the old text unread.
 */
using UnityEngine;

public class KeyDef
{
    //level.txt key definition
    public const string CFG_LEVEL_ID = "id";
    /// <summary>
    /// Further field names inside each level entry, alongside its id field.
    /// </summary>
    public const string CFG_LEVEL_COIN = "coin";
    public const string CFG_LEVEL_CONFIG = "config";
    public const string CFG_LEVEL_PROGRESS = "progress";

    //shop.txt
    public const string CFG_SHOP_SKU = "id";
    /// <summary>
    /// Shop entry fields. The SKU constant and the level id constant share the text "id", since
    /// they are read from different entries.
    /// </summary>
    public const string CFG_SHOP_REWARD_COINS = "reward";
    public const string CFG_SHOP_REMOVE_ADS = "remove_ads";
    public const string CFG_SHOP_CONSUMABLE = "consumable";

    //theme (online_config)
    public const string CFG_THEME_ITEM_ID = "id";
    /// <summary>
    /// Field names of theme entries from the online configuration.
    /// </summary>
    public const string CFG_THEME_ITEM_COIN = "coin";
    public const string CFG_THEME_ITEM_UNLOCK_LEVEL = "unlock_level";
    public const string CFG_THEME_ITEM_TYPE = "type";

    //game local data key definition

    public const string GD_LEVEL_FINISH = "level_finish";
    public const string GD_UNCROSS_LEVEL_FINISH = "uncross_level_finish";

    /// <summary>
    /// Unlike the surrounding strings, these are numeric values, not storage keys.
    /// </summary>
    public const int GD_INIT_COINS = 125;
    public const int GD_MAX_COINS = 1000000;

    
	public const int GD_CURRENT_VERSION = 2;

    /// <summary>
    /// Numeric level thresholds, not storage keys.
    /// </summary>
    public const int GD_DAILY_CHALLENGE_MIN_LEVEL = 10;
    public const int GD_THEME_MIN_LEVEL_1 = 5;
    public const int GD_THEME_MIN_LEVEL_2 = 8;

    public const string GD_INITED = "inited";
    public const string GD_VERSION = "version";
    public const string GD_COINS = "coins";
    public const string GD_SCORE = "score";

    public const string GD_REMOVE_ADS = "remove_ads";
    public const string GD_LEVEL_EXTRA_WORDS = "level_extra_words";
    public const string GD_LEVEL_NEW_EXTRA_WORD_COUNT = "level_extra_word_count";
    public const string GD_LEVEL_NEW_EXTRA_WORD_SCORE = "level_extra_word_score";
    public const string GD_LEVEL_SPECIAL_WORD_COIN_COLLECTED = "level_special_word_coin_collected";
    public const string GD_LEVEL_VERSION_CODE = "level_version_code";
    public const string GD_LEVEL_AWING_CHEST_SHOWN = "level_awing_chest_shown";
    /// <summary>
    /// Ends with an underscore, so it serves as a prefix that callers complete rather than as a
    /// full key.
    /// </summary>
    public const string GD_MATRIX_LEVEL_AWING_CHEST_SHOWN_PREFIX = "matrix_level_awing_chest_shown_";
    public const string GD_LEVEL_AWING_CHEST_SHOW_FIRST = "level_awing_chest_show_first";
    public const string GD_LAST_LEVEL_SELECTED_WORDS = "last_level_selected_words";
    public const string GD_LAST_LEVEL_HINT_POS = "last_level_hint_position";
    public const string GD_UNLOCKED_LEVEL_ID = "unlocked_level_id";

    public const string GD_GUIDE_NEW_PLAYER = "guide_new_player";
    public const string GD_GUIDE_PROPS = "guide_props";
    public const string GD_GUIDE_SPECIAL_WORD = "guide_special_word";
    public const string GD_GUIDE_EXTRA_WORDS = "guide_extra_words";
    public const string GD_GUIDE_RATE = "guide_rate";
    public const string GD_GUIDE_RATE_START_TIME = "guide_rate_start_time";
    public const string GD_GUIDE_RATE_SHOW_COUNT = "guide_rate_show_count";
    public const string GD_GUIDE_FEEDBACK_TEXT = "guide_feedback_text";
    public const string GD_GUIDE_RATE_LAST_SHOW_TIME = "guide_rate_last_show_time";
    public const string GD_GUIDE_THEME_UNLOCK_1 = "guide_theme_unlock_1";
    public const string GD_GUIDE_THEME_UNLOCK_2 = "guide_theme_unlock_2";
    public const string GD_GUIDE_THEME_UNLOCK_RED_DOT = "guide_theme_unlock_red_dot";
    public const string GD_GUIDE_RATE_FINISHED = "guide_rate_finished";
    public const string GD_GUIDE_DAILY_CHALLENGE = "guide_daily_challenge";
    /// <summary>
    /// These constant names say close while their key texts say open. The key text is what is
    /// saved, so it must stay as it is for existing data.
    /// </summary>
    public const string GD_MUSIC_CLOSE = "music_open";
    public const string GD_SOUND_CLOSE = "sound_open";
    public const string GD_PERMISSION_CLOSE = "permission_open";

    public const string GD_LAST_GOT_CHAPTER_COIN_LEVEL = "last_got_chapter_coin_level";
    public const string GD_PLAYING_LEVEL_ID = "playing_level_id";
    public const string GD_LAST_PROMOTIONAL_GIFT_BUY_NAME = "last_promotional_gift_last_buy_name";
    public const string GD_LAST_PROMOTIONAL_GIFT_DIALOG_SHOW_TIME = "last_promotional_gift_show_show_time";   
    public const string GD_HINT_ACTIVITY_CONFIG_CACHE = "hint_activity_config_cache";
    public const string GD_PROMOTIONAL_GIFT_CONFIG_CACHE = "promotiuonal_gift_confid_cache";

    public const string GD_LAST_LOGIN_REWARD_TIME = "last_login_reward_time";

    public const string GD_HAS_DISCOUNT = "has_discount";
    public const string GD_DISCOUNT_END_TIME = "discount_end_time";

    public const string GD_GROWTH_GIFT_LV1_START_TIME = "growth_gift_lv1_start_time";
    public const string GD_GROWTH_GIFT_LV2_START_TIME = "growth_gift_lv2_start_time";
    public const string GD_GROWTH_GIFT_LV3_START_TIME = "growth_gift_lv3_start_time";

    public const string GD_GROWTH_GIFT_LV1_BUYED = "growth_gift_lv1_buyed";
    public const string GD_GROWTH_GIFT_LV2_BUYED = "growth_gift_lv2_buyed";
    public const string GD_GROWTH_GIFT_LV3_BUYED = "growth_gift_lv3_buyed";

    public const string GD_GROWTH_GIFT_LV1_DIALOG_SHOWN = "growth_gift_lv1_dialog_shown";
    public const string GD_GROWTH_GIFT_LV2_DIALOG_SHOWN = "growth_gift_lv2_dialog_shown";
    public const string GD_GROWTH_GIFT_LV3_DIALOG_SHOWN = "growth_gift_lv3_dialog_shown";

    //DailyChallenge
    public const string GD_FIRST_CHALLENGE_MONTH_HASH = "first_chllenge_month_hash";
    public const string GD_DAILY_CHALLENGE_GUIDE_FINISH = "daily_challenge_guide_finish";
    public const string GD_DAILY_CHALLENGE_DAY_HASHES = "daily_challenge_day_hashes";
    /// <summary>
    /// Incremented on every won daily round by DailyChallengeCompleteMain and compared with 2
    /// before the daily rate prompt.
    /// </summary>
    public const string GD_DAILY_CHALLENGE_COMPLETE_COUNT = "daily_challenge_complete_count";
    /// <summary>
    /// Set once the daily rate prompt has been attempted, so the prompt does not repeat.
    /// </summary>
    public const string GD_DAILY_CHALLENGE_RATE_GUIDE_SHOWN = "daily_challenge_rate_guide_shown";
    /// <summary>
    /// Marks the back-to-crossword prompt as already shown.
    /// </summary>
    public const string GD_DAILY_CHALLENGE_BACK_TO_CROSSWORD = "daily_challenge_back_to_crossword";

    /// <summary>
    /// Holds the month number (1–12) that the monthly total belongs to.
    /// </summary>
    public const string GD_DAILY_CHALLENGE_CURRENT_MONTH = "daily_challenge_current_month";
    /// <summary>
    /// Sum of the daily best scores for that month; it is reset to 0 on a month change.
    /// </summary>
    public const string GD_DAILY_CHALLENGE_CURRENT_MONTHLY_SCORE = "daily_challenge_current_monthly_score";
    public const string GD_DAILY_CHALLENGE_CURRENT_DAILY_HIGHEST_SCORE = "daily_challenge_current_daily_hightest_score";
    /// <summary>
    /// Despite the name, both of these hold JSON objects (not arrays) serialized to strings, keyed
    /// by a prefix plus a day hash.
    /// </summary>
    public const string GD_DAILY_CHALLENGE_SUCCESS_JSONARRAY = "daily_challenge_success_jsonarray";
    public const string GD_DAILY_CHALLENGE_HIGHEST_SCORE_JSONARRAY = "daily_challenge_hightest_score_jsonarray";
    /// <summary>
    /// Read on each show of the daily hub and passed to the chests controller.
    /// </summary>
    public const string GD_DAILY_CHALLENGE_STARS_NUM = "daily_challenge_stars_num";
    public const string GD_DAILY_CHALLENGE_PROP_GUIDE = "daily_challenge_prop_guide";

    public const string GD_SIGN_IN_COUNT = "sign_in_count";
    public const string GD_LAST_SIGN_IN_REWARD_TIME = "last_sign_in_reward_time";

    public const string GD_HAS_LOGINED = "has_logined";
    
    //theme
    public const string GD_THEME_STATE = "gd_theme_state_";

    public const string GD_SELECTED_THEME_ID = "selected_theme_id";//int 
    public const string GD_THEME_CURRENT_VERSION = "theme_current_version";//int
    public const string GD_THEME_DATA = "theme_data";//string json {theme_0:state}
    public const string GD_THEME_DOWNLOAD_COUNT = "theme_download_count";//int
    public const string GD_THEME_DOWNLOAD_IDS = "theme_download_ids";//"0,1,2"id按照download顺序添加

    public const string GD_GDPR_SETTING_SWITCH_ACTIVE = "gdpr_setting_switch_active";//bool
}
