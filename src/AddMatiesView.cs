/*
 * Exposes one parameterless event that the add-maties button handler raises.
 */
using strange.extensions.mediation.impl;

using MideRel.Extensions;

public class AddMatiesView : View
{
    public event System.Action ButtonClicked;



    public void AddMatiesButtonClicked()
    {
        ButtonClicked.SafeInvoke();
    }
}
