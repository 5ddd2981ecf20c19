/*
 * Describes a gift box by id, image address, title and description, and ToString prints each field
 * on its own line.
 */
using MideRel.Extensions;

namespace Web_Service.ServerObjects.DataObjects
{
    public class GiftBoxData
    {
        public string Id;
        
        public string ImageURL;

        public string Title;

        public string Description;

        public override string ToString()
        {
            return string.Format("GiftBoxData:\nId = {0}\nImageURL = {1}\nTitle = {2}\nDescription = {3}", Id, ImageURL, Title, Description);
        }
    }
}
