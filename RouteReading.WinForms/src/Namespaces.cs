// Namespaces the files import that hold nothing these views use.
namespace CalvaVo.FieldSoftware.Extensions { }
namespace CalvaVo.FieldSoftware.Geos { }
namespace CalvaVo.FieldSoftware.Reflection.Extensions { }
namespace CalvaVo.FieldSoftware.SystemServices { }
namespace CalvaVo.FieldSoftware.Utilities { }
namespace CalvaVo.FieldSoftware.RouteReading.Extensions { }
