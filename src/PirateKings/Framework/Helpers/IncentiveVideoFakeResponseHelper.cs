/*
 * Builds video bonus claim responses locally from a fake-video signal, with no server call. Pirate
 * avatar prizes get a nested avatar purchase result with fixed values. Other prizes copy the
 * signal's type and amount, unless the type is the enum default, in which case a fixed fallback
 * prize is used. Every claim response reports OK and 2 remaining video bonuses. A fake steal hint
 * response is also provided.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using PirateKings.Assets.Scripts.Framework.DataTypes.Treasure;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses;
using PirateKings.Framework.Signals.IncentiveReward;
using UnityEngine;

namespace PirateKings.Framework.Helpers
{
    public static class IncentiveVideoFakeResponseHelper
    {
        public static VideoBonusClaimResponse CreatePiratePrizeFromFakeSignal(FakePlayIncentiveVideoSignal signal)
        {
            switch (signal.PrizeType)
            {
                case ChestsTriggerController.ChestPrizeType.PirateAvatar:
                case ChestsTriggerController.ChestPrizeType.SpecialPirateAvatar:
                    return CreatePirateAvatarClaimResponse(signal);
                default:
                    return CreateCommonClaimResponse(signal);
            }
        }

        public static VideoStealIslandHintResponse CreateVideoStealIslandHintResponse(FakePlayIncentiveVideoSignal signal)
        {
            return new VideoStealIslandHintResponse()
            {
                ErrorCode = ErrorCodeType.OK,
                StealHint = new StealIslandHintResponse()
                {
                    IslandIndex = Random.Range(0, 3)
                }
            };
        }

        private static VideoBonusClaimResponse CreateCommonClaimResponse(FakePlayIncentiveVideoSignal signal)
        {
            // A prize type equal to the enum default is replaced by CreateDefaultResponse.
            if (signal.PrizeType == default(ChestsTriggerController.ChestPrizeType))
            {
                return CreateDefaultResponse();
            }
            var prizeType = (int)signal.PrizeType;
            var chestPrize = new ChestPrizeResponse()
            {
                PrizeType = prizeType,
                Amount = signal.Amount
            };

            var result = new VideoBonusClaimResponse()
            {
                RemainingVideoBonuses = 2,
                Prize = chestPrize,
                ErrorCode = ErrorCodeType.OK
            };
            return result;
        }

        private static VideoBonusClaimResponse CreateDefaultResponse()
        {
            // Fixed fallback prize: type value 4 with amount 1.
            int prizeType = 4;
            var chestPrize = new ChestPrizeResponse()
            {
                PrizeType = prizeType,
                Amount = 1
            };

            var result = new VideoBonusClaimResponse()
            {
                RemainingVideoBonuses = 2,
                Prize = chestPrize,
                ErrorCode = ErrorCodeType.OK
            };
            return result;
        }

        private static VideoBonusClaimResponse CreatePirateAvatarClaimResponse(FakePlayIncentiveVideoSignal signal)
        {
            var prizeType = (int)signal.PrizeType;
            var chestPrize = new ChestPrizeResponse()
            {
                PrizeType = prizeType,
                Amount = signal.Amount,
                BuyChestResponse = new BuyPirateAvatarResponse
                {
                    ChestID = 1,
                    CreditAdded = 0,
                    DuplicateAvatarId = string.Empty,
                    HasAllPirates = false,
                    IsNew = true,
                    Level = "common",
                    Origin = PirateAvatarChestOrigin.WoodenChest,
                    PirateAvatar = "8_common_pirate_avatar",
                    PirateCreditsAmount = 0,
                    TotalPirateCredits = 10000,
                    Version = 1,
                    ErrorCode = ErrorCodeType.OK,
                }
            };

            var result = new VideoBonusClaimResponse()
            {
                RemainingVideoBonuses = 2,
                Prize = chestPrize,
                ErrorCode = ErrorCodeType.OK
            };
            return result;
        }
    }
}
