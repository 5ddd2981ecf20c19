/*
 * Declares a strange signal with no payload; listeners are invoked without arguments.
 */
using strange.extensions.signal.impl;

namespace PirateKings.Assets.Scripts.Framework.Signals.PremiumStore
{
    public class PurchaseSpecialOfferBundleSignal : Signal { }
}
