/*
 * Runs a two-step microcontroller firmware update for one station. UpdateMicrosFirmware stores the
 * versions and image, marks the update as running, and tells the device to reset. ContinueUpdating
 * must come next: it closes the normal station link, reopens the same port name as a boot
 * connection and hands the stored data to CUpdateFirmwareBoot. Boot progress is passed on through
 * ProgressChanged. UpdateMicroFirmwareFinished reports the station UUID when the attempt ends,
 * whether or not the boot link succeeded.
 */
using LannoTia.Helpers.IO;
using LannoTia.IO.Ports;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;

using EvsaTix.Station;

using StationsMILEVIA.Frames;

namespace StationsMILEVIA
{
	internal class CUpdateFirmware01
	{
		#region EVENTS

		#region UPDATE_MICRO_FIRMWARE_FINISHED

		internal delegate void ProgressChangedEventHandler(int progress);

		public delegate void UpdateMicroFirmwareFinishedEventHandler(string stationUUID);
		private UpdateMicroFirmwareFinishedEventHandler UpdateMicroFirmwareFinishedEvent;
		public event UpdateMicroFirmwareFinishedEventHandler UpdateMicroFirmwareFinished
		{
			add { UpdateMicroFirmwareFinishedEvent += value; }
			remove { UpdateMicroFirmwareFinishedEvent -= value; }
		}

		#endregion UPDATE_MICRO_FIRMWARE_FINISHED

		#region PROGRESS_CHANGED

		private ProgressChangedEventHandler ProgressChangedEvent;
		internal event ProgressChangedEventHandler ProgressChanged
		{
			add { ProgressChangedEvent += value; }
			remove { ProgressChangedEvent -= value; }
		}

		#endregion PROGRESS_CHANGED

		#endregion EVENTS

		private readonly Station_Com m_station_Com;

		private readonly SendFrame01_SOLD m_Frames_01;

		private readonly CUpdateFirmwareBoot m_uBoot = new CUpdateFirmwareBoot();

		private readonly string m_UUID;

		private bool _isUpdating;
		private string _softwareVersion;
		private string _hardwareVersion;
		private byte[] _firmwareToUpdate;

		public CUpdateFirmware01(string stationUUID, SendFrame01_SOLD frames_01, Station_Com station_Com)
		{
			m_UUID = stationUUID;
			m_Frames_01 = frames_01;
			m_station_Com = station_Com;

			// Each boot progress notification is sent on with the value read back from the boot
			// updater; nothing is sent when there are no subscribers.
			m_uBoot.ProgressChanged += () =>
			{
				if(ProgressChangedEvent != null)
				{
					ProgressChangedEvent(GetUpdaterPogress());
				}
			};
		}

		internal bool IsMicroUpdatingProgress()
		{
			return _isUpdating;
		}

		internal void UpdateMicrosFirmware(string softwareVersion, string hardwareVersion, byte[] firmware)
		{
			// A call made while an update is still pending is ignored, so the first image and
			// versions are kept.
			if(!_isUpdating)
			{
				_isUpdating = true;

				_softwareVersion = softwareVersion;
				_hardwareVersion = hardwareVersion;
				_firmwareToUpdate = firmware;

				m_Frames_01.WriteConnectStatus(ControlModeConnection.RESETING);
				m_Frames_01.DeviceReset();
			}
		}

		internal void ContinueUpdating()
		{
			string comName = m_station_Com.COMName();
			// The station link is disposed first so that its port name can be opened again for the
			// boot connection.
			m_station_Com.Dispose();

			SerialPort sp = new SerialPort
			{
				PortName = comName
			};

			string message = "";
			string fwResultMessage = "";
			// If the boot link fails, no firmware is sent, but the port is still released and the
			// finished event still fires.
			if(Station_Boot_Com.LinkToBoot(sp, ref message, ref fwResultMessage))
			{
				m_uBoot.UpdateFirmware(sp, _softwareVersion, _hardwareVersion, _firmwareToUpdate);
			}
			
			MILEVIASerialPortHelper.Dispose(sp);
			// The flag is cleared only here, so UpdateMicrosFirmware stays blocked until
			// ContinueUpdating has run.
			_isUpdating = false;

			if(UpdateMicroFirmwareFinishedEvent != null)
				UpdateMicroFirmwareFinishedEvent(m_UUID);
		}

		public int GetUpdaterPogress()
		{
			return m_uBoot.GetUpdaterPogress();
		}
	}
}
