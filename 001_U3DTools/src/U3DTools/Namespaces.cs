// Namespaces of U3DTools that the game's files name in using lines and take nothing from.
namespace U3DTools.ObjectPool { }
namespace U3DTools.DebugExt { }
namespace U3DTools.Animate { }
