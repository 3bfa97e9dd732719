// Stands in for namespaces the game imports but takes nothing from (a plugin's, Unity Ads', UI Extensions').
namespace Fibers { }
namespace BreakInfinity { }
namespace UnityEngine.Advertisements { }
namespace UnityEngine.UI.Extensions { }
