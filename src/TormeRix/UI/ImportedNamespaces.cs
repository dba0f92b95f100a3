// Namespaces that files in this folder import but take nothing from (the types that lived there are not
// part of this code). Declared empty so those using directives resolve.
namespace TormeRix.Const { }
namespace TormeRix.Cloud { }
namespace TormeRix.Network { }
namespace TormeRix.Common { }
namespace TormeRix.TL { }
namespace TormeRix.Main { }
namespace RalraLia.CustomWidget { }
