/*
 * Describes gas drive circles and water test circles, and loads both from the XML resource
 * embedded in the assembly. Each loader fills its list in a field initializer, which runs before
 * its constructor in CircleActivation.cs sets the Active flags. CirclesFile turns every matching
 * element into an object, parsing numbers with the invariant culture. Every loader instance reads
 * and parses the resource anew.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace CalvaVo.FieldSoftware.Model
{
    /// <summary>
    /// The drive circle of a gas meter: how its index reads and how the endpoint counts it.
    /// </summary>
    public partial class GasDriveCircle
    {
        public int ID { get; set; }
        public string Description { get; set; }
        public int DialsQuantity { get; set; }
        public int SubcountDigitsQuantity { get; set; }
        public uint Rollover { get; set; }
        public ushort IndexIncrementCounts { get; set; }
        public ushort MeterPulsesPerIndexIncrement { get; set; }

        public override string ToString()
        {
            return Description;
        }
    }

    /// <summary>
    /// A read resolution of a water register: Type is "RTR", "ENC" or "Electronic".
    /// </summary>
    public partial class TestCircle
    {
        public int Code { get; set; }
        public string Type { get; set; }
        public string Description { get; set; }
        public double Multiplier { get; set; }
        /// <summary>
        /// Null when the element has no Rollover attribute.
        /// </summary>
        public uint? Rollover { get; set; }

        public override string ToString()
        {
            return Description;
        }
    }

    /// <summary>
    /// The gas drive circles shipped with the framework (Model/Circles.xml).
    /// </summary>
    public partial class GasDriveCircleLoader : IEnumerable<GasDriveCircle>
    {
        /// <summary>
        /// A missing or non-numeric attribute makes the load throw as soon as the loader is
        /// created.
        /// </summary>
        private readonly List<GasDriveCircle> circles = CirclesFile.Read("GasDriveCircle", element => new GasDriveCircle
        {
            ID = CirclesFile.Number(element, "ID"),
            Description = element.GetAttribute("Description"),
            DialsQuantity = CirclesFile.Number(element, "DialsQuantity"),
            SubcountDigitsQuantity = CirclesFile.Number(element, "SubcountDigitsQuantity"),
            Rollover = (uint)CirclesFile.Number(element, "Rollover"),
            IndexIncrementCounts = (ushort)CirclesFile.Number(element, "IndexIncrementCounts"),
            MeterPulsesPerIndexIncrement = (ushort)CirclesFile.Number(element, "MeterPulsesPerIndexIncrement")
        });

        public IEnumerator<GasDriveCircle> GetEnumerator()
        {
            return circles.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// The test circles shipped with the framework (Model/Circles.xml), all of them or by register
    /// kind. ElectronicTestCircles is a new list on each call, which the caller may add to.
    /// </summary>
    public partial class TestCircleLoader : IEnumerable<TestCircle>
    {
        /// <summary>
        /// Multiplier is parsed with the invariant culture, so "0.01" reads the same on a machine
        /// whose decimal separator is a comma; Rollover stays null when the attribute is absent.
        /// </summary>
        private readonly List<TestCircle> circles = CirclesFile.Read("TestCircle", element => new TestCircle
        {
            Code = CirclesFile.Number(element, "Code"),
            Type = element.GetAttribute("Type"),
            Description = element.GetAttribute("Description"),
            Multiplier = double.Parse(element.GetAttribute("Multiplier"), CultureInfo.InvariantCulture),
            Rollover = element.HasAttribute("Rollover") ? (uint)CirclesFile.Number(element, "Rollover") : (uint?)null
        });

        /// <summary>
        /// Filtered again on each read, by an exact, case-sensitive match on Type.
        /// </summary>
        public IEnumerable<TestCircle> EncTestCircles
        {
            get { return OfType("ENC"); }
        }

        public IEnumerable<TestCircle> RtrTestCircles
        {
            get { return OfType("RTR"); }
        }

        /// <summary>
        /// Built fresh on each read, so adding to the returned list leaves the loader's own circles
        /// untouched.
        /// </summary>
        public IList<TestCircle> ElectronicTestCircles
        {
            get { return OfType("Electronic"); }
        }

        private List<TestCircle> OfType(string type)
        {
            return circles.Where(item => item.Type == type).ToList();
        }

        public IEnumerator<TestCircle> GetEnumerator()
        {
            return circles.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    internal static class CirclesFile
    {
        public static List<T> Read<T>(string elementName, System.Func<XmlElement, T> create)
        {
            var document = new XmlDocument();
            // The name must match the embedded resource. GetManifestResourceStream returns null
            // for an unknown name, and Load then fails.
            using (var stream = typeof(CirclesFile).Assembly.GetManifestResourceStream("CalvaVo.FieldSoftware.Model.Circles.xml"))
                document.Load(stream);
            // GetElementsByTagName matches elements of that name at any depth, in document order,
            // so the list keeps the file's order.
            return document.DocumentElement.GetElementsByTagName(elementName).OfType<XmlElement>().Select(create).ToList();
        }

        public static int Number(XmlElement element, string name)
        {
            // A missing or non-numeric attribute makes int.Parse throw; the invariant culture
            // keeps the result independent of the machine's settings.
            return int.Parse(element.GetAttribute(name), CultureInfo.InvariantCulture);
        }
    }
}
