/*
 * Operations an equipment manager can perform on equipment: adding or deleting.
 */
namespace ZenveTo.FloorPlanner
{
    enum EquipmentManagerOperation
    {
        ADD,
        DELETE
    }
}
