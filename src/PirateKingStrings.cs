/// <summary>
/// The game's fixed English texts, grouped by where they show. Names ending in Format or Template
/// are string.Format patterns; the comment on each gives its arguments.
/// </summary>
public static class PirateKingStrings
{
    /// <summary>{0}: the avatar's category.</summary>
    public const string YouGotPirateFormat = "You got a {0} pirate!";

    /// <summary>
    /// Patterns not tied to one screen. As with every Format or Template constant here,
    /// string.Format throws FormatException when it gets fewer arguments than the highest
    /// placeholder needs, so a caller must pass as many arguments as the summary lists.
    /// </summary>
    public static class Formats
    {
        /// <summary>{0}: the player's name.</summary>
        public const string ContinueAsFormat = "Continue as {0}";
    }

    /// <summary>
    /// Result messages of attacks and raids. Several patterns take lowercase words from SimpleWords
    /// as arguments: AttackButShieldFormat with a player name and AttackedLowerCase reads
    /// "&lt;name&gt; attacked you, but your shield blocked it!".
    /// </summary>
    public static class ActionPopup
    {
        /// <summary>{0}: player, {1}: coins.</summary>
        public const string SomeoneFoundFormat = "{0} found your treasure and took {1}!";
        /// <summary>{0}: coins, {1}: player.</summary>
        public const string YouStoleFromFormat = "You stole {0} from {1}!";
        /// <summary>{0}: player, {1}: item, {2}: cash won.</summary>
        public const string YouDestroyedAndWonFormat = "You destroyed {0}'s {1} and won {2}!";
        /// <summary>{0}: player, {1}: item, {2}: cash won.</summary>
        public const string YouDamagedAndWonFormat = "You damaged {0}'s {1} and won {2}!";
        /// <summary>{0}: player, {1}: cash gained.</summary>
        public const string BlockedYourAttackFormat = "{0} blocked your attack! You gained {1}.";
        /// <summary>{0}: player, {1}: "attacked" or "revenged".</summary>
        public const string AttackButShieldFormat = "{0} {1} you, but your shield blocked it!";
        /// <summary>{0}: player, {1}: "attacked" or "revenged", {2}: "damaged" or "destroyed", {3}: item.</summary>
        public const string JustActionedYouFormat = "{0} just {1} you and {2} your {3}!";
        /// <summary>{0}: player, {1}: coins.</summary>
        public const string JustStoleFromYouFormat = "{0} just stole {1} from you!";
        /// <summary>{0}: the word "NEW".</summary>
        public const string NewIslandsComingSoonFormat = "{0} islands are coming soon!";
        public const string CanKeepPlayingIsland = "You can keep playing on this island.";
    }

    /// <summary>
    /// Single words, either shown as labels or passed into the patterns above. The UpperCase and
    /// LowerCase suffixes give the casing the surrounding text expects; for example, NewUpperCase
    /// in NewIslandsComingSoonFormat gives "NEW islands are coming soon!".
    /// </summary>
    public static class SimpleWords
    {
        public const string Damaged = "Damaged";
        public const string Destroyed = "Destroyed";
        /// <summary>
        /// Either this word or AttackedLowerCase fills {1} of AttackButShieldFormat and of
        /// JustActionedYouFormat.
        /// </summary>
        public const string RevengedLowerCase = "revenged";
        public const string AttackedLowerCase = "attacked";
        public const string NewUpperCase = "NEW";
        public const string Free = "Free";
        public const string Buy = "Buy";
        public const string Fix = "Fix";
        /// <summary>
        /// Plural and singular forms, so the caller picks by count: 1 takes DayUpperCase, and 2 or
        /// more take DaysUpperCase.
        /// </summary>
        public const string DaysUpperCase = "DAYS";
        public const string DayUpperCase = "DAY";
    }

    /// <summary>
    /// EndingMark is a lone exclamation mark, kept separate so it can be appended after other shop
    /// text.
    /// </summary>
    public static class Shop
    {
        public const string EndingMark = "!";
        public const string SaleEnding = "Sale ending!";
        public const string SaleEnds = "Sale ends";
    }

    public static class SpinPromotionPopup
    {
        public const string OkBtnTxt = "OK";
        public const string NoVideosLineOne = "No more videos right now.";
        public const string NoVideosLineTwo = "Come back later for more free spins!";
        public const string GetSpinsBtnTxt = "Get spins";
        /// <summary>
        /// The two LineOne/LineTwo pairs each make one two-line message: NoVideos for when no video
        /// is available and VideoOffer for the offer. VideoOfferLineTwoTemplate puts its {1} right
        /// after "spin", so 3 with "s" reads "and get 3 free spins!" and 1 with an empty string
        /// reads "and get 1 free spin!".
        /// </summary>
        public const string VideoOfferLineOne = "Watch a video";
        /// <summary>{0}: spins, {1}: "s" for more than one.</summary>
        public const string VideoOfferLineTwoTemplate = "and get {0} free spin{1}!";
        /// <summary>{0}: hours, {1}: minutes, {2}: seconds.</summary>
        public const string TimerTextTemplate = "{0:D2}:{1:D2}:{2:D2}";
        /// <summary>
        /// TimerTextTemplate uses the D2 format, which pads integers to two digits, so 1 hour, 5
        /// minutes and 9 seconds read "01:05:09". D accepts only integral types, so fractional
        /// values must be converted before formatting.
        /// </summary>
        public const string TimerEndedText = "Spins are ready!";
    }

    /// <summary>
    /// Wheel segment labels. The shown word can differ from the constant name: StealLabel reads
    /// RAID and DefendLabel reads SHIELD.
    /// </summary>
    public static class WheelLabels
    {
        public const string AttackLabel = "ATTACK";
        public const string StealLabel = "RAID";
        public const string DefendLabel = "SHIELD";
        public const string SpinsLabel = "SPINS";
    }

    public static class SlotMachine
    {
        public const string SlotmachineText = "SLOT MACHINE";
        public const string InsertToken = "INSERT TOKEN";
        public const string PullHandle = "PULL THE HANDLE";
        public const string Spin = "SPIN!";
    }

    /// <summary>
    /// Full sentences for local notifications, with no placeholders. LocalBucketFullSleep is the
    /// overnight wording of LocalBucketFull.
    /// </summary>
    public static class LocalNotifications
    {
        public const string LocalGeneralDamaged = "Your island was damaged! Come back and fix it.";
        public const string LocalGeneralCanBuy = "You have enough coins to build. Come back and build!";
        public const string LocalGeneralMissYou = "Your pirates miss you, Captain!";
        public const string LocalSpinsFull = "Your spins are full! Come back and spin.";
        public const string LocalDailycoin = "Your daily slot machine coin is waiting!";
        public const string LocalBucketFull = "Your treasure bucket is full! Collect your gold.";
        public const string LocalBucketFullSleep = "Your treasure bucket filled up overnight! Collect your gold.";
    }

    /// <summary>
    /// With 3 owned out of 12 shown, AvatarsCollected reads "3/12 collected".
    /// </summary>
    public static class PirateAvatar
    {
        /// <summary>{0}: owned, {1}: shown in the list.</summary>
        public const string AvatarsCollected = "{0}/{1} collected";
    }

    /// <summary>
    /// OrWaitMinutesFormat pads both parts with D2, so 4 minutes and 7 seconds read "or wait
    /// 04:07", and like TimerTextTemplate it needs integral arguments.
    /// </summary>
    public static class SimpleTextPopup
    {
        /// <summary>{0}: the island level.</summary>
        public const string UnlockLevelFormat = "Unlocks at island {0}";
        /// <summary>{0}: minutes, {1}: seconds.</summary>
        public const string OrWaitMinutesFormat = "or wait {0:D2}:{1:D2}";
        public const string ConnectToStoreError = "Could not connect to the store. Please try again later.";
        public const string PurchaseFailure = "The purchase failed. Please try again.";
        public const string ConnectionFailure = "Connection failed. Please check your internet connection.";
        /// <summary>{0}: the saved game's player name.</summary>
        public const string GameConflictNameTemplate = "Name: {0}";
        /// <summary>{0}: the saved game's stars.</summary>
        public const string GameConflictStarsTemplate = "Stars: {0}";
        /// <summary>
        /// GooglePlay starts with a space so it can be appended directly after another word, while
        /// GooglePlayUpperCase stands alone.
        /// </summary>
        public const string GooglePlayUpperCase = "GOOGLE PLAY";
        public const string GooglePlay = " on Google Play";
    }

    public static class Settings
    {
        /// <summary>{0}: the spin bonus.</summary>
        public const string ConnectFBTextFormat = "Connect and get {0} spins!";
    }

    public static class ChangeName
    {
        public const string NameRules = "Names are 3 to 12 letters or digits.";
        public const string ProblemWithUpdatingName = "There was a problem updating your name. Please try again.";
        public const string NameAlreadyExists = "That name is taken. Please choose another.";
        public const string SwearFilter = "Please choose a different name.";
    }

    /// <summary>
    /// Each Get...Format offer pairs with a ...RewardReceived text that takes the same single
    /// number: 50 spins gives "Get 50 spins" and "You got 50 spins".
    /// </summary>
    public static class FacebookConnect
    {
        /// <summary>{0}: spins.</summary>
        public const string GetSpinsFormat = "Get {0} spins";
        /// <summary>{0}: stars.</summary>
        public const string GetStarsFormat = "Get {0} stars";
        /// <summary>{0}: cash.</summary>
        public const string GetCashFormat = "Get {0} coins";
        public const string ConnectTitleText = "Connect to Facebook";
        public const string InviteTitleText = "Invite your friends";
        public const string ConnectedTitle = "Connected!";
        /// <summary>{0}: spins.</summary>
        public const string SpinRewardReceived = "You got {0} spins";
        /// <summary>{0}: stars.</summary>
        public const string StarRewardReceived = "You got {0} stars";
        /// <summary>{0}: cash.</summary>
        public const string CashRewardReceived = "You got {0} coins";
        public const string GameSaved = "Your game is saved!";
    }

    public static class Buttons
    {
        public const string FreeVideoButton = "FREE";
    }

    /// <summary>
    /// The ...Text entries end with a colon so other text can follow them in the shared message.
    /// </summary>
    public static class ShareGame
    {
        public const string ShareGameAttackDamageTitle = "I attacked an island!";
        public const string ShareGameAttackDamageText = "I just attacked an island! Come and play with me:";
        public const string ShareGameAttackShieldTitle = "My shield held!";
        public const string ShareGameAttackShieldText = "My shield just blocked an attack! Come and play with me:";
        public const string ShareGameStealTitle = "I raided a treasure!";
        public const string ShareGamePromoPopupTitle = "Come and play with me!";
    }
}
