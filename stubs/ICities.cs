// Stands in for the game's ICities assembly: only what the mod uses.
namespace ICities
{
    /// <summary>A mod as the game's content manager lists it.</summary>
    public interface IUserMod
    {
        string Name { get; }
        string Description { get; }
    }

    /// <summary>The game's threading manager, handed to threading extensions.</summary>
    public interface IThreading
    {
    }

    /// <summary>A mod's hooks into the game's simulation thread.</summary>
    public class ThreadingExtensionBase
    {
        public virtual void OnCreated(IThreading threading)
        {
        }

        public virtual void OnAfterSimulationTick()
        {
        }
    }
}
