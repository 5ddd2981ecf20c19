/*
 * Chooses the game's display language between English and Spanish on top of the I2 localization
 * manager, stores the choice through SaveManager and tells the server. At startup
 * SetDeviceLanguageByFeatureFlag applies English, the device language or the saved language.
 * Later, SetNextLanguage cycles through the supported list, applies the result locally, reports it
 * and asks the server to set it. Server language responses refresh the share texts, and
 * GetLanguage also refreshes the wooden chest data. The share texts live in one lazily built
 * object that later responses overwrite field by field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects;
using PirateKings.Framework.DataTypes;
using UnityEngine;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel;
using MideRel.Extensions;

namespace PirateKings.Managers.Language
{
    public class LanguageManager : ILanguageManager
    {
        //MATCH SERVER NAMES
        private static readonly CultureInfo EnglishCulture = new CultureInfo("en");
        private static readonly CultureInfo SpanishCulture = new CultureInfo("es");

        private const string ENGLISH_LANGUAGE_CODE = "en";
        private const string SPANISH_LANGUAGE_CODE = "es";

        /// <summary>
        /// The order of this list is the cycle order of SetNextLanguage, and each culture's
        /// EnglishName is what gets matched against I2's current language.
        /// </summary>
        private readonly IList<CultureInfo> _allLanguages = new[] { EnglishCulture, SpanishCulture };
        /// <summary>
        /// SetLanguage does not update this index, so it can be stale after any other language
        /// change; SetNextLanguage therefore recomputes it first.
        /// </summary>
        private int _currentLangIndex;

        private ShareGameLocalizedData _shareGameLocalizedData;
        public bool IsLanguageFeatureOn { get; private set; }

        public ChestClientData WoodenChestData { get; private set; }

        public string CurrentLanguageName
        {
            get { return I2.Loc.LocalizationManager.CurrentLanguage; }
        }

        public string CurrentLanguageCode
        {
            get { return I2.Loc.LocalizationManager.GetLanguageCode(I2.Loc.LocalizationManager.CurrentLanguage); }
        }

        public LanguageManager()
        {
            SetupLanguageIndex();
        }

        /// <summary>
        /// Scans the list, comparing each culture's English name with I2's current language and
        /// ignoring case; when none matches, the index ends equal to the list count, 2.
        /// </summary>
        private void SetupLanguageIndex()
        {
            // setup current language
            _currentLangIndex = 0;
            while (_currentLangIndex < _allLanguages.Count)
            {
                var culture = _allLanguages[_currentLangIndex];
                if (culture.EnglishName.Equals(I2.Loc.LocalizationManager.CurrentLanguage, StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }
                _currentLangIndex++;
            }
        }



        private void SetLanguage(CultureInfo cultureInfo, bool isToSaveLanguage)
        {
            // Only the exact names "en" and "es" pass; any other culture, including a regional one
            // such as "es-MX", falls back to English.
            switch (cultureInfo.Name)
            {
                case ENGLISH_LANGUAGE_CODE:
                case SPANISH_LANGUAGE_CODE:
                    break;
                default:
                    cultureInfo = EnglishCulture;
                    break;
            }

            I2.Loc.LocalizationManager.SetLanguageAndCode(cultureInfo.EnglishName, cultureInfo.Name);

            // Stores the English name rather than the code; SetSavedLanguage later turns it back
            // into a code through I2.
            if (isToSaveLanguage)
            {
                SaveManager.SavedLanguage = cultureInfo.EnglishName;
            }
        }

        public void SetNextLanguage()
        {
            SetupLanguageIndex();
            // Increments, then wraps below. English at 0 gives 1, which is Spanish. Spanish at 1
            // gives 2 % 2 = 0, which is English. An unmatched language starts at 2, giving 3 % 2 =
            // 1, which is Spanish.
            _currentLangIndex++;
            var cultureInfo = _allLanguages[_currentLangIndex % _allLanguages.Count];
            SetLanguage(cultureInfo, true);
            ReportLanguageChange(cultureInfo.EnglishName);
            LanguageChangedTracelog(cultureInfo.EnglishName);
            // The local switch, analytics and trace log all happen before this call, and nothing
            // in the response handler reverts them.
            JellyServiceLocator.CkmClient.SetLanguage(cultureInfo.Name, OnServerSetLanguageResponse);
        }

        /// <summary>
        /// Local share texts are updated before the broadcast, so listeners to
        /// ReportServerLanguageSet read the new texts.
        /// </summary>
        private void OnServerSetLanguageResponse(SetLanguageResponse response)
        {
            UpdateLocalizedDataOnSet(response);
            JellyServiceLocator.GameplayEventBus.ReportServerLanguageSet(response);
        }

        /// <summary>
        /// A set response refreshes only the share texts; a null or invalid response just logs an
        /// error.
        /// </summary>
        private void UpdateLocalizedDataOnSet(SetLanguageResponse response)
        {
            if (response != null && response.IsValid)
            {
                UpdateShareGameData(response.ShareGame);
                return;
            }

            Debugger.Log("SetLanguage response is null", Debugger.LogLevelType.Error);
        }
        private void UpdateLocalizedDataOnGet(GetLanguageResponse response)
        {
            if (response != null && response.IsValid)
            {
                UpdateShareGameData(response.ShareGame);
                UpdateWoodenChestData(response.WoodenChest);
                return;
            }

            Debugger.Log("GetLanguage response is null", Debugger.LogLevelType.Error);
        }

        /// <summary>
        /// Copies each field onto the existing cached object instead of replacing it, so a
        /// reference already taken from ShareGameLocalizedData sees the new texts. A null argument
        /// leaves the cache as it was.
        /// </summary>
        private void UpdateShareGameData(ShareGameLocalizedData shareGameData)
        {
            if (shareGameData == null)
            {
                Debugger.Log("Share Game Localized data is null", Debugger.LogLevelType.Error);
                return;
            }

            var localShareGameData = GetValidatedShareGameData();
            localShareGameData.AttackDamageTitle = shareGameData.AttackDamageTitle;
            localShareGameData.AttackDamageShareText = shareGameData.AttackDamageShareText;
            localShareGameData.AttackDestroyTitle = shareGameData.AttackDestroyTitle;
            localShareGameData.AttackDestroyText = shareGameData.AttackDestroyText;
            localShareGameData.AttackShieldTitle = shareGameData.AttackShieldTitle;
            localShareGameData.AttackShieldText = shareGameData.AttackShieldText;
            localShareGameData.PromoPopupTitle = shareGameData.PromoPopupTitle;
            localShareGameData.PromoPopupText = shareGameData.PromoPopupText;
            localShareGameData.StealTitle = shareGameData.StealTitle;
            localShareGameData.StealText = shareGameData.StealText;
        }

        /// <summary>
        /// Built on first use from the PirateKingStrings defaults, then the same instance is
        /// returned every time.
        /// </summary>
        private ShareGameLocalizedData GetValidatedShareGameData()
        {
            if (_shareGameLocalizedData == null)
            {
                _shareGameLocalizedData = new ShareGameLocalizedData
                {
                    AttackDamageTitle = PirateKingStrings.ShareGame.ShareGameAttackDamageTitle,
                    AttackDamageShareText = PirateKingStrings.ShareGame.ShareGameAttackDamageText,
                    AttackDestroyTitle = PirateKingStrings.ShareGame.ShareGameAttackDamageTitle,
                    AttackDestroyText = PirateKingStrings.ShareGame.ShareGameAttackDamageText,
                    AttackShieldTitle = PirateKingStrings.ShareGame.ShareGameAttackShieldTitle,
                    AttackShieldText = PirateKingStrings.ShareGame.ShareGameAttackShieldText,
                    StealTitle = PirateKingStrings.ShareGame.ShareGameStealTitle,
                    StealText = PirateKingStrings.ShareGame.ShareGameStealTitle,
                    PromoPopupTitle = PirateKingStrings.ShareGame.ShareGamePromoPopupTitle,
                    PromoPopupText = PirateKingStrings.ShareGame.ShareGamePromoPopupTitle,
                };
            }

            return _shareGameLocalizedData;
        }

        /// <summary>
        /// A null value is logged and ignored, so WoodenChestData keeps its previous value; it
        /// stays null until a valid get response arrives.
        /// </summary>
        private void UpdateWoodenChestData(ChestClientData woodenChestData)
        {
            if (woodenChestData == null)
            {
                UnityEngine.Debug.LogError("woodenChestData null on get language");
                return;
            }
            WoodenChestData = woodenChestData;
        }

        public ShareGameLocalizedData ShareGameLocalizedData
        {
            get { return GetValidatedShareGameData(); }
        }

        /// <summary>
        /// The callback runs before the local data is updated, so inside it ShareGameLocalizedData
        /// and WoodenChestData still hold their previous values.
        /// </summary>
        public void GetLanguage(Action<GetLanguageResponse> callback)
        {
            JellyServiceLocator.CkmClient.GetLanguage(response =>
            {
                callback.SafeInvoke(response);
                UpdateLocalizedDataOnGet(response);
            });
        }

        private static void LanguageChangedTracelog(string newLanguageName)
        {
            var logMessage = string.Format("Language switched to: {0}", newLanguageName);
            JellyServiceLocator.TraceLogManager.WriteEntry(logMessage, TraceLogCategoryNames.Main);
        }

        private void ReportLanguageChange(string newLanguageName)
        {
            AnalyticsManager.LogLanguageChange(newLanguageName);
        }

        #region Feature Flag

        /// <summary>
        /// With the feature off, English is applied without saving, so an earlier saved choice
        /// survives. With it on, the first run uses the device language and later runs use the
        /// saved one.
        /// </summary>
        public void SetDeviceLanguageByFeatureFlag(bool isFeatureOn, bool isFirstTime)
        {
            IsLanguageFeatureOn = isFeatureOn;
            if (isFeatureOn)
            {
                SetSavedOrDeviceLanguage(isFirstTime);
            }
            else
            {
                SetEnglishLanguage(false);
            }
        }

        private void SetSavedOrDeviceLanguage(bool isFirstTime)
        {
            if (isFirstTime)
            {
                SetDeviceLanguage();
            }
            else
            {
                SetSavedLanguage();
            }
        }

        private void SetDeviceLanguage()
        {
            // The SystemLanguage enum name, such as "Spanish", is what I2 matches against its
            // supported languages. An unsupported device language yields English, which is then
            // saved.
            var deviceLanguage = Application.systemLanguage.ToString();

            var deviceLanguageName = I2.Loc.LocalizationManager.GetSupportedLanguage(deviceLanguage);

            if (string.IsNullOrEmpty(deviceLanguageName))
            {
                SetEnglishLanguage(true);
                return;
            }

            var deviceLanguageCode = I2.Loc.LocalizationManager.GetLanguageCode(deviceLanguageName);

            var cultureInfo = new CultureInfo(deviceLanguageCode);

            SetLanguage(cultureInfo, true);

        }

        private void SetSavedLanguage()
        {
            var savedLanguageName = SaveManager.SavedLanguage;

            // A null or empty code falls back to "en". The result is applied without saving, since
            // it already came from storage.
            var savedLanguageCode = I2.Loc.LocalizationManager.GetLanguageCode(savedLanguageName);

            if (savedLanguageCode.IsNullOrEmpty())
            {
                savedLanguageCode = ENGLISH_LANGUAGE_CODE;
            }

            var cultureInfo = new CultureInfo(savedLanguageCode);

            SetLanguage(cultureInfo, false);
        }

        private void SetEnglishLanguage(bool isToSaveLanguage)
        {
            SetLanguage(EnglishCulture, isToSaveLanguage);
        }

        #endregion
    }
}
