// Stand-ins for the namespaces that src/ imports and none of whose members it uses: the asset-store
// packages (Modern UI Pack, Dynamic Panels, Standalone File Browser, MiniIT.Json, LabProfiler) and
// Unity's Rendering, Assertions, Serialization and SocialPlatforms.Impl.
namespace Michsky.MUIP { internal class Placeholder { } }
namespace DynamicPanels { internal class Placeholder { } }
namespace SFB { internal class Placeholder { } }
namespace MiniIT.Json { internal class Placeholder { } }
namespace LabProfiler { internal class Placeholder { } }
namespace UnityEngine.Rendering { internal class Placeholder { } }
namespace UnityEngine.Assertions { internal class Placeholder { } }
namespace UnityEngine.Serialization { internal class Placeholder { } }
namespace UnityEngine.SocialPlatforms.Impl { internal class Placeholder { } }
