/*
 * Describes a versioned save whose Update takes a previous IGameSave and returns a bool.
 */
namespace Gravity.DravoRo
{
    public interface IGameSave
    {
        string VersionString { get; }
        void Load();
        bool Update(IGameSave last);
        void Setup();
    }
}
