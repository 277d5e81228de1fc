/*
 * Equipment info needs its provided interface, a way to start a ping check, and a bool IP-address
 * check.
 */
namespace MaintenanceSoft.SystemInfo
{
    public interface IEquipmentInfoRequired
    {
        void SetProvidedInterface(IEquipmentInfoProvided equipmentInfoProvided);

        void StartPingCheck();

        bool CheckMyIPAddress(string ipAddress);
    }
}
