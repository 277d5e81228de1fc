/*
 * Receives a ping result, which arrives only as an untyped object.
 */
using System;
using System.Net.NetworkInformation;

namespace MaintenanceSoft.SystemInfo
{
    public interface IEquipmentInfoProvided
    {
        void NotifyPingResult(Object sender);
    }
}
