/*
 * Four switches for title, price, image and category updates; Key is the fixed string
 * "WebsocketSyncOption".
 */
namespace TelviDor.WebApi.Models.Options
{
    public class WebsocketSyncOption
    {
        public static string Key => "WebsocketSyncOption";

        public bool UpdateTitle { get; set; }

        public bool UpdatePrice { get; set; }

        public bool UpdateImage { get; set; }

        public bool UpdateCategory { get; set; }
    }
}
