/*
 * Identifies a gift's sender by player id, which ToString prints.
 */
namespace Web_Service.ServerObjects.DataObjects
{
    public class GiftPlayer
    {
        public string PlayerId;

        public override string ToString()
        {
            return string.Format("GiftPlayer:\nPlayerId = {0}", PlayerId);
        }
    }
}
