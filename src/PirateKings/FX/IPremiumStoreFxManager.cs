using System;
using System.Collections;
using System.Collections.Generic;
using PirateKings.Framework.DataTypes.Store;

namespace PirateKings.FX
{
    /// <summary>
    /// Effects played after a premium store purchase: cash, spins and the special-offer chest.
    /// </summary>
    public interface IPremiumStoreFxManager
    {
        IEnumerator PlayCashAnimation();
        IEnumerator PlaySpinAnimation();
        void PlaySpecialOfferAnimation(List<BundleItem> bundleItems, Action onAnimationEnded);
    }
}
