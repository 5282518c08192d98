/*
 * Names the endpoint kinds that profile extraction can work with.
 */
namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Model
{
    public enum ProfileExtractionMode
    {
        OrionCEIR,
        OrionMEIR,
        OrionMERF,
        OrionCellularIR
    }
}
