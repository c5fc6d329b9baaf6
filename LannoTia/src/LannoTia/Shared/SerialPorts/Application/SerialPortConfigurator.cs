using LannoTia.IO.Ports;
using LannoTia.Shared.SerialPorts.Domain;
using LannoTia.Shared.SerialPorts.Infrastructure.Repositories;
using System;
using System.Collections;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;

namespace LannoTia.Shared.SerialPorts.Application
{
	/// <summary>
	/// Utility class to simplify communication through serial port with MILEVIA stationData.
	/// </summary>
	public static class SerialPortConfigurator
	{
		/// <summary>
		/// Attempts to open the specified serial port. If the port is already open, nothing happens.
		/// </summary>
		/// <param name="serialPort">Specifies the serial port to open.</param>
		/// <param name="serialPortConfig">Data for serial port communication. If null, MILEVIA typical configuration is used.</param>
		/// <returns>True if everything is ok. False is there was an error or the station data is null.</returns>
		public static bool OpenPort(SerialPort serialPort, SerialPortConfig serialPortConfig)
		{
			// Stays false unless configuring, opening, registering and discarding the buffers all
			// complete; any exception there is swallowed and shows only as a false return.
			bool bOpen = false;
            // A null configuration falls back to the SerialPortConfig defaults: 500000 baud, 8
            // data bits, even parity, one stop bit.
            if (serialPortConfig == null)
            {
                serialPortConfig = new SerialPortConfig();
            }

			try
			{
                // Settings are applied before Open. ConfigureSerialPort does not set the baud
                // rate; it is set only after a successful open, below.
                ConfigureSerialPort(serialPort, serialPortConfig);

                serialPort.Open();
                // Registration throws if the name is already registered, which also makes the
                // method return false.
                SerialsPortsOpenedRepository.Instance.Add(serialPort.PortName, serialPort);

                //We clean the buffers or a communication error will occur afterwards.
                serialPort.DiscardInBuffer();
				serialPort.DiscardOutBuffer();
				bOpen = true;
			}
			catch (Exception)
			{
			}

            // A baud rate failure here does not change the result: the port stays open and true is
            // returned.
            if(bOpen)
            {
                try
                {
                    serialPort.BaudRate = serialPortConfig.BaudRate;
                }
                catch(Exception)
                {
                    //This bug happens in specific USB drivers used for linux and Mac. It can be ignored. We force to set the baud rate 
                    //to the needed value launching a OS command
                    //https://github.com/dotnet/runtime/issues/31849
                    ForceSetBaudRate(serialPort.PortName, serialPortConfig.BaudRate);
                }
            }

            return bOpen;
        }

        /// <summary>
        /// Sets all the port settings from the given serial port configuration
        /// </summary>
        /// <param name="serialPort">Port to configure</param>
        public static void ConfigureSerialPort(SerialPort serialPort, SerialPortConfig serialPortConfig)
        {
            serialPort.DataBits		= serialPortConfig.DataBits;
			serialPort.StopBits		= serialPortConfig.StopBits;
			serialPort.Parity		= serialPortConfig.Parity;
            serialPort.Handshake    = serialPortConfig.Handshake;
            serialPort.WriteBufferSize = serialPortConfig.WriteBufferSize;
            serialPort.ReadBufferSize = serialPortConfig.ReadBufferSize;
            // Code page 28591 is ISO-8859-1, which maps every byte 0-255 to the character with the
            // same value, so text reads and writes carry raw bytes unchanged.
            serialPort.Encoding = Encoding.GetEncoding(28591);
        }

        // If the port is launched in a linux based OS with Mono, there is a bug in the baud rate of the port "bug"
        // to fix the problem, the baud rate is changed launching a OS command
		public static void ForceSetBaudRate(string portName, int baudRate)
        {
            //To get more info, look in this page
            //https://github.com/dotnet/runtime/blob/a71cdab3cf76e8094c604b307661fe0645a03e0b/src/libraries/System.IO.Ports/src/System/IO/Ports/SerialPort.Linux.cs#L185

            //If the plataform is not based in Mono (Linux built in .NET framework , the bug will not happen)
            if (Type.GetType("Mono.Runtime") == null)
                return;

            //Only plain device paths are passed to the command
            if (string.IsNullOrEmpty(portName) || !Regex.IsMatch(portName, @"^[A-Za-z0-9/_.\-]+$"))
                return;

            //Launch a OS command beacuse there is a bug in the port
            string sCommand = string.Format("stty -F {0} speed {1}", portName, baudRate);

            // Runs "sudo stty -F <port> speed <baud>" and blocks until it exits; the exit code is
            // not read.
            Process process = new Process();
            process.EnableRaisingEvents = false;
            process.StartInfo.FileName = "sudo";
            process.StartInfo.Arguments = sCommand;
            process.Start();
            process.WaitForExit();

            
        }


        /// <summary>
        /// Closes a port and releases resources.
        /// </summary>
        /// <param name="serialPort">Specifies the serial port to close and dispose.</param>
        public static void Dispose(SerialPort serialPort)
		{
			// A null port does nothing; exceptions from closing, disposing or unregistering are
			// swallowed.
			try
			{
				if (serialPort != null)
				{
                    // The name is read before Close and Dispose so the registry entry can still be
                    // removed afterwards.
                    string sPortName = serialPort.PortName;
                    serialPort.Close();
					serialPort.Dispose();
					serialPort = null;
                    SerialsPortsOpenedRepository.Instance.Remove(sPortName);

                }
			}
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 
        /// Get bytes from port untill buffer is empty or max bytes reached
        /// 
        /// </summary>
        public static byte[] ReadBytesFromPort(SerialPort serialPort, int iMaxBuffer = 512)
		{
			byte[] arrBytesRead;
			int iCount = 0;
			// If reading fails partway, bytes already taken from the port are dropped and an empty
			// array is returned.
			try
			{
				// An iMaxBuffer of 0 or less always ends in an empty array, either through an
				// exception or because no byte can be stored.
				byte[] arrBytesAux = new byte[iMaxBuffer];

				// Reads only bytes already buffered and does not wait for more. With 600 bytes
				// pending and the default 512, 512 are returned and 88 remain for the next call.
				while (serialPort.BytesToRead != 0)
				{
					arrBytesAux[iCount] = ((byte)serialPort.ReadByte());
					iCount++;
					if (iCount >= iMaxBuffer)
					{
						break;
					}
				}

				// The result is trimmed to the bytes actually read, so a port with nothing pending
				// gives a zero-length array.
				arrBytesRead = new byte[iCount];
                if (iCount > 0)
                {
                    Array.Copy(arrBytesAux, arrBytesRead, iCount);
                }
            }
            catch(Exception)
			{
                // Ensure the process of discovering stations doesn't stop
                arrBytesRead = new byte[0];
            }

            return arrBytesRead;
        }
    }



#if OLD_VERSION
    /// <summary>
    /// 
    /// Represents serial port configuration
    /// 
    /// </summary>
    public class SerialPortConfig
    {
        public Int32 BaudRate = 500000;
        public Int32 DataBits = 8;
        public StopBits StopBits = StopBits.One;
        public Parity Parity = Parity.Even;
        /// <summary>
        /// Left at the enum's default value.
        /// </summary>
        public Handshake Handshake;
        public Int32 WriteBufferSize = 512;
        public Int32 ReadBufferSize = 512;
    }

    /// <summary>
    /// Process-wide registry of ports opened through OpenPort, keyed by port name using Hashtable's
    /// case-sensitive string comparison.
    /// </summary>
    internal class SerialsPortsOpened
    {
        private readonly Hashtable _openPorts = new Hashtable();

        public static SerialsPortsOpened Instance { get; } = new SerialsPortsOpened();

        private SerialsPortsOpened()
        {
        }

        public void Add(string portName, SerialPort serialPort)
        {
            // Hashtable.Add throws ArgumentException for a name already present.
            _openPorts.Add(portName, serialPort);
        }
        public void Remove(string portName)
        {
            _openPorts.Remove(portName);
        }
        public bool IsOpen(string portName)
        {
            return _openPorts.Contains(portName);
        }
    }
#endif
}
