/*
 * Abstract base for the station transports, here an Ethernet and a USB subclass. It fixes the
 * operations each transport offers and the two events it raises. Each public event forwards add
 * and remove to a protected delegate field. This is needed because a C# event can only be invoked
 * inside its declaring class, and subclasses must call DataReceivedEvent and ErrorConnectEvent
 * directly.
 */
using EvsaTix.Station;

namespace LannoTia.Modules.CommunicationMILEVIA.Physical {
    internal abstract class IPhysical {

        // ****************
        //  ENUM AND CONST
        // ****************

        protected const int MAX_FRAME_LENGTH = 526;                             // Máxima longitud del data del frame 

        // ******************************
        //  FRAME DATA RECEIVED ATTRIBUTE
        // ******************************

        public event DataReceivedEventHandler DataReceived {                    // evento capturado desde el SerialPortHelper por cada byto que llega 
            add {
                DataReceivedEvent += value;
            }
            remove {
                DataReceivedEvent -= value;
            }
        }
        protected DataReceivedEventHandler DataReceivedEvent;

        /// <summary>
        /// Data is passed by ref, so a handler may swap in a different array, and the handlers
        /// invoked after it then receive that array.
        /// </summary>
        public delegate void DataReceivedEventHandler(ref byte[] Data);

        // ***************
        //  ERROR ATTRIBUTE
        // ***************

        public event ErrorConnectEventHandler ErrorConnect {
            add {
                ErrorConnectEvent += value;
            }
            remove {
                ErrorConnectEvent -= value;
            }
        }
        protected ErrorConnectEventHandler ErrorConnectEvent;

        public delegate void ErrorConnectEventHandler();

        // **********
        // CONSTRUCT 
        // **********

        protected IPhysical() {



        }

        public abstract void Dispose();
        public abstract SearchMode Mode();
        public abstract string COMName();
        public abstract string COMType();
        public abstract void SendData(byte[] Data);

    }

}
