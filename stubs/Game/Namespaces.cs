// Stand-in for namespaces of the maker's framework that the scripts import without naming
// anything from them.
namespace GGEvent { internal static class Imported { } }
namespace GGHero { internal static class Imported { } }
namespace GGMap { internal static class Imported { } }
namespace GGPhys.Utility { internal static class Imported { } }
