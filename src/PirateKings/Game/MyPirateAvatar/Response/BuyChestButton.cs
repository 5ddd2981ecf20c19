namespace PirateKings.Game.MyPirateAvatar.Response
{
    /// <summary>
    /// How the server wants the buy-chest button shown: its price, texts and images.
    /// </summary>
    public class BuyChestButton
    {
        public int Price;
        public string BtnTxt;
        public string BtnUrl;
        public string Label;
        public string BgUrl;
        public string BannerUrl;
    }
}
