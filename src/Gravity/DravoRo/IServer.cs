/*
 * Declares a server's Init, Update and Shutdown steps, all without arguments or results.
 */
namespace Gravity.DravoRo
{
    public interface IServer
    {
        void Init();
        void Update();
        void Shutdown();
    }
}
