namespace PirateKings.Framework.Commands.Gifting
{
    using strange.extensions.command.impl;

    /// <summary>
    /// Handles RV->Fourth shield sending.
    /// Here we do not need to handle callbacks from server since
    /// player only gets 'Almost there' text and nothing more.
    /// </summary>
    public class SendFourthShieldCommand : Command
    {
        #region Constants and Fields

        /// <summary>
        ///  Facebook id
        /// </summary>
        private readonly string _receiverFacebookId;

        #endregion

        #region Properties
        /// <summary>
        /// SendFourthShield is passed a null callback, so the server reply is ignored and the
        /// command is never retained.
        /// </summary>
        [Inject]
        public CKMClient CkMClient { get; set; }

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SendFourthShieldCommand"/> class.
        /// </summary>
        /// <param name="receiverFacebookId">Id of friend who watched video</param>
        public SendFourthShieldCommand(string receiverFacebookId)
        {
            _receiverFacebookId = receiverFacebookId;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Executes the command.
        /// </summary>
        public override void Execute()
        {
            // Execute ends without Retain, so the command completes right after the request is
            // sent.
            this.CkMClient.SendFourthShield(_receiverFacebookId, null);
        }
        #endregion
    }
}
