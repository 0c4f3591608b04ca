/*
 * Sign-in countdown states numbered 0 to 2 in declaration order.
 */
namespace Gravity.DravoRo
{
    public enum UpdateSignInState
    {
        NotCountDown,
        ReachCountDown,
        CountDownComplete,
    }

}
