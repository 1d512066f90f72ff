// Stand-in for Prism 5 (Microsoft.Practices.Prism.Modularity.IModule): written from this project's callers.
namespace Microsoft.Practices.Prism.Modularity
{
    /// <summary>A module: the start code calls Initialize once the container has composed it.</summary>
    public interface IModule
    {
        void Initialize();
    }
}
