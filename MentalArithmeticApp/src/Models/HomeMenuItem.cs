/*
 * Pairs a menu entry's title with its kind, either Browse or About.
 */
namespace MAApp.Models
{
    public enum MenuItemType
    {
        Browse,
        About
    }
    public class HomeMenuItem
    {
        public MenuItemType Id { get; set; }

        public string Title { get; set; }
    }
}
