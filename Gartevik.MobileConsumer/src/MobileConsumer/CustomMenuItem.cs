/*
 * Menu item that carries an integer ObjectID, set when the item is constructed.
 */
using Xamarin.Forms;

namespace Gartevik.MobileConsumer
{
    public class CustomMenuItem:MenuItem
    {
        public int ObjectID { get; set; }

       public CustomMenuItem(int objectID)
        {
            ObjectID = objectID;
        }
    }
}
