// Namespaces that the game's files name in using directives but that hold none of the types they use.
// An empty declaration is enough for the using directive to resolve.
namespace Gravity.Common { }
namespace Gravity.Diagnostics { }
namespace Gravity.Configurations { }
namespace Gravity.DataBinding.UI { }
namespace Gravity.UI { }
namespace Gravity.UIKit { }
namespace Gravity.Extension { }
namespace Gravity.Core.ActionFx { }
namespace Gravity.Shared.Setting { }
namespace Gravity.Analytics.Statistics { }
namespace Gravity.DravoRo.Model { }
namespace Gravity.DravoRo.ToolKit.Platform { }
namespace Gravity.DravoRo.ToolKit.Statistics { }
namespace Gravity.DravoRo.DevTools { }
// Also the target of a using alias that the enum Gravity.DravoRo.QuestionGroup shadows.
namespace Gravity.DravoRo.Network.Question.Group { }
// DevTools.Logger.ILogger is the target of a using alias that Gravity.ILogger shadows.
namespace DevTools.Tuples { }
namespace DevTools.Extensions { }
namespace DevTools.Logger.ILogger { }
namespace SimpleFramework { }
namespace Central { }
namespace DorbeBex { }
namespace ShopSystem { }
namespace Tanks.TankLerpToolkit { }
namespace GameProgress { }
namespace Gameplay { }
namespace AssetBundles { }
