// The menu settings sent with the popup list (PopupMessage.menuConfig); nothing reads a member of it.
namespace Gravity.DravoRo
{
    public class MenuConfig
    {
    }
}
