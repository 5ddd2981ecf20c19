/*
 * Declares a payloadless strange signal whose settable ShareGameEvent property holds the event
 * data.
 */
using PirateKings.Framework.DataTypes;
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.ShareGame
{
    public class ShareGameSignal : Signal
    {
        public ShareGameEvent ShareGameEvent { get; set; }
    }
}
