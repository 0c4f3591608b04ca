/*
 * Declares an account type with no fields, properties or methods.
 */
namespace Gravity.DravoRo
{
    public class Account
    {
    }
}
