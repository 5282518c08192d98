// Namespaces the files import that hold nothing this library uses.
namespace CalvaVo.FieldSoftware.Decorator { }
namespace CalvaVo.FieldSoftware.EntityFramework { }
namespace CalvaVo.FieldSoftware.Xml { }
namespace CalvaVo.FieldSoftware.View.Widget { }
namespace CalvaVo.FieldSoftware.View.Xml { }
namespace CalvaVo.FieldSoftware.Orion.Messaging { }
namespace CalvaVo.FieldSoftware.RouteReading.Domain.Model { }
namespace CalvaVo.FieldSoftware.RouteReading.Domain.Presenter { }
