using System.Collections.Generic;

namespace CalvaVo.FieldSoftware.Model
{
    /// <summary>
    /// The device rows of the settings, each a dictionary of "Type", "Port"...
    /// </summary>
    public class SettingsDictionaryList : List<IDictionary<string, string>>
    {
    }
}
