namespace PirateKings.Framework.Commands.Gifting
{
    using PirateKings.Assets.Scripts.GUI.TopWoodBar;
    using PirateKings.Managers.Gifting;

    /// <summary>
    /// Command that opens Gifting view. Assumes that there is no popups to communicate that Gifting was opened.
    /// </summary>
    public class OpenGiftingViewCommand : strange.extensions.command.impl.Command
    {
        #region Constants and Fields

        /// <summary>
        /// The open trigger.
        /// </summary>
        private readonly string _openTrigger;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpenGiftingViewCommand"/> class.
        /// </summary>
        /// <param name="openTrigger">
        /// The open trigger.
        /// </param>
        public OpenGiftingViewCommand(string openTrigger)
        {
            this._openTrigger = openTrigger;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the wood bar.
        /// </summary>
        [Inject]
        public ITopWoodBar WoodBar { get; set; }

        /// <summary>
        /// Gets or sets the gift data manager.
        /// </summary>
        [Inject]
        public GiftDataManager GiftDataManager { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Executes the command.
        /// </summary>
        public override void Execute()
        {
            // check if we got some gift data
            GetGiftDataResponse response = this.GiftDataManager.GetGiftDataResponse;

            // With no gift data cached, the command fails and the gifting view is not opened.
            if (response == null)
            {
                this.Fail();
                return;
            }

            // show gifting popup
            WoodBar.Show(TopWoodBarContentType.Gifting, this._openTrigger);

            // Released as soon as Show is called.
            this.Release();
        }
        #endregion
    }
}
