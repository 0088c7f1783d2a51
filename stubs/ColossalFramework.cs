// Stands in for the game's ColossalFramework assembly: only what the mod uses.
namespace ColossalFramework
{
    /// <summary>The one instance of a manager, set by the host; null until set.</summary>
    public static class Singleton<T> where T : class
    {
        public static T instance;
    }
}

// The mod names these namespaces in its using directives; each needs a type to exist.
namespace ColossalFramework.UI { internal class Placeholder { } }
namespace ColossalFramework.Plugins { internal class Placeholder { } }
namespace ColossalFramework.Globalization { internal class Placeholder { } }
namespace ColossalFramework.IO { internal class Placeholder { } }
namespace ColossalFramework.Importers { internal class Placeholder { } }
namespace ColossalFramework.Packaging { internal class Placeholder { } }
namespace ColossalFramework.Math { internal class Placeholder { } }
namespace ColossalFramework.Threading { internal class Placeholder { } }
