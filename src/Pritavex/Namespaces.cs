// Namespaces that files of the first commit import although none of their classes is in this tree.
namespace Pritavex.Utility { }
namespace Pritavex.Save { }
namespace Pritavex.Audio { }
namespace Pritavex.Rewired { }
