using System.Collections.Generic;

namespace CalvaVo.FieldSoftware.Model
{
    /// <summary>
    /// Whether the circle is turned on for the readers (null: never set); kept in the settings.
    /// </summary>
    public partial class GasDriveCircle
    {
        public bool? Active { get; set; }
    }

    public partial class TestCircle
    {
        public bool? Active { get; set; }
    }

    /// <summary>
    /// Loaded: every circle, with the Active flag its settings key ("GasDriveCircle.&lt;ID&gt;.Active")
    /// holds; Save stores a flag and saves the settings.
    /// </summary>
    public partial class GasDriveCircleLoader
    {
        private readonly Settings settings;

        public GasDriveCircleLoader(Settings settings)
        {
            this.settings = settings;
            foreach (var circle in circles)
                circle.Active = settings["GasDriveCircle." + circle.ID + ".Active"].ToBoolean();
        }

        public IEnumerable<GasDriveCircle> Loaded
        {
            get { return circles; }
        }

        public void Save(int id, bool active)
        {
            settings["GasDriveCircle." + id + ".Active"] = active.ToString();
            settings.Save();
        }
    }

    /// <summary>
    /// As GasDriveCircleLoader, by the circles' codes ("TestCircle.&lt;Code&gt;.Active").
    /// </summary>
    public partial class TestCircleLoader
    {
        private readonly Settings settings;

        public TestCircleLoader(Settings settings)
        {
            this.settings = settings;
            foreach (var circle in circles)
                circle.Active = settings["TestCircle." + circle.Code + ".Active"].ToBoolean();
        }

        public IEnumerable<TestCircle> Loaded
        {
            get { return circles; }
        }

        public void Save(int code, bool active)
        {
            settings["TestCircle." + code + ".Active"] = active.ToString();
            settings.Save();
        }
    }
}
