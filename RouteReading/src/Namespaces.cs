// Namespaces the files import that hold nothing this library uses.
namespace CalvaVo.FieldSoftware.Commands { }
namespace CalvaVo.FieldSoftware.Mvvm { }
namespace CalvaVo.FieldSoftware.MyTrace { }
namespace CalvaVo.FieldSoftware.Serialization { }
namespace CalvaVo.FieldSoftware.Model.AVL { }
namespace CalvaVo.FieldSoftware.RouteReading.Framework { }
namespace CalvaVo.FieldSoftware.RouteReading.Services { }
