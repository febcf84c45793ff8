// Namespaces that using lines of the first commit name and that hold no type of their own.
// Declaring them lets those using lines compile unchanged.

namespace Customizer.ViewModels.Parameter.Base { }
namespace Customizer.ViewModels.Active { }
namespace Customizer.ViewModels.Registrations { }
namespace Customizer.ViewModels.Settings { }
namespace Customizer.ViewModels.Pages { }
namespace Customizer.Deps { }
namespace Customizer.Enums { }
namespace Customizer.Hardware { }
namespace Customizer.MachineUpdate { }
namespace Customizer.Properties { }
namespace Customizer.Utils { }
namespace Customizer.Ui { }
namespace Customizer.Bindings { }
namespace Customizer.Models.Parameter { }
namespace CustomizerDriver { }
namespace MiddleWare { }
