namespace PirateKings.Assets.Scripts.Framework.Commands.FriendsConnect
{
    using PirateKings.Assets.Scripts.GUI.TopWoodBar;

    /// <summary>
    /// Opens FriendsConnect view command.
    /// </summary>
    public class OpenFriendsConnectCommand : strange.extensions.command.impl.Command
    {
        #region Constants and Fields

        /// <summary>
        /// The open trigger.
        /// </summary>
        private readonly string _openTrigger;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpenFriendsConnectCommand"/> class.
        /// </summary>
        /// <param name="openTrigger">
        /// The open trigger.
        /// </param>
        public OpenFriendsConnectCommand(string openTrigger)
        {
            // The trigger string is passed through unchanged to the wood bar.
            this._openTrigger = openTrigger;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the wood bar.
        /// </summary>
        [Inject]
        public ITopWoodBar WoodBar { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Executes the command.
        /// </summary>
        public override void Execute()
        {
            // load next view
            WoodBar.Show(TopWoodBarContentType.FriendsConnect, this._openTrigger);

            // Released straight after Show; the command does not wait for the view to close.
            this.Release();
        }
        #endregion
    }
}
