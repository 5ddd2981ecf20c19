using System;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects;
using PirateKings.Framework.DataTypes;

namespace PirateKings.Managers.Language
{
    /// <summary>
    /// The game's language: which one is shown, switching it, and the localized texts the server
    /// sends with it (share-game text, wooden chest).
    /// </summary>
    public interface ILanguageManager
    {
        bool IsLanguageFeatureOn { get; }

        ChestClientData WoodenChestData { get; }

        string CurrentLanguageName { get; }

        string CurrentLanguageCode { get; }

        ShareGameLocalizedData ShareGameLocalizedData { get; }

        void SetNextLanguage();

        void GetLanguage(Action<GetLanguageResponse> callback);

        void SetDeviceLanguageByFeatureFlag(bool isFeatureOn, bool isFirstTime);
    }
}
