/*
 * Receives network check reports as a collection of bool arrays, along with notices of TCP
 * disconnection for an equipment and of TCP exceptions.
 */
using System;
using System.Collections.ObjectModel;
using MaintenanceSoft.N8000;
using MaintenanceSoft.BatchProcess;

namespace MaintenanceSoft.BatchProcess.NetworkCheck
{

	public interface INetworkStatusProvided
	{
		void NotifyNetResult(ObservableCollection<bool[]> reports);
		void TCPDisconnected(N8000Equipment equipment);
		void TCPException(Exception e);
	}
}
