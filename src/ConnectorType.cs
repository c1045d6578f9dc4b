/*
 * Connector roles; sensors set Combined on attach and Undefined on detach.
 */
namespace PlannerModel
{
    public enum ConnectorType { Undefined, Input, Output, Combined }
}
