/*
 * Keeps station values in sync with received data and raises a change notice only when a value
 * really changes. Every overload takes the caller's variable by ref and compares it with the
 * incoming value. On a difference it writes the new value into that variable and passes the
 * caller-built StationEvent to the Send of the StationMessageMonitor singleton; equal values cause
 * no write and no event. The overloads differ only in how they compare: most use the type's !=
 * operator, several compare ToString text, and the CTemperature one looks at its UTI member alone.
 * The caller creates the event before the call, so it is built even when nothing is sent.
 */
using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Application.Events;
using LannoTia.Stations.Domain.Errors;
using LannoTia.Stations.Domain.Events;
using LannoTia.Stations.Domain.Ports;
using static LannoTia.Stations.Domain.Ports.CStationTools;
using static LannoTia.Stations.Domain.Ports.CToolError;
using LannoTia.Stations.Domain.Profiles;
using LannoTia.Stations.Domain.Station;
using LannoTia.Stations.Domain.Thermocouple;
using MILEVIALib.DataStructures;
using System.Net;
using static LannoTia.Stations.Domain.Peripherals.CPeripheralData;
using static LannoTia.Stations.Domain.Station.CRobotData;

namespace LannoTia.Stations.Application.Frames.Receive
{
    //NO DELETE
    public static class SetValueFromStation
    {
        #region GenericStationTools
        /// <summary>
        /// Compares with the type's != operator. When the values differ, the caller's variable is
        /// overwritten through ref and then exactly one event is sent, so a repeated identical
        /// reading sends nothing.
        /// </summary>
        public static void SetValueAndNotify(ref GenericStationTools oldValue, GenericStationTools newValue, StationEvent stationEvent)
        {
            if (oldValue != newValue)
            {
                // The write comes before Send, so code reached through the monitor that reads this
                // same variable already sees the new value.
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region ToolError
        /// <summary>
        /// A tool error gives one event per actual change of its value, not one per received frame.
        /// </summary>
        public static void SetValueAndNotify(ref ToolError oldValue, ToolError newValue, StationEvent stationEvent)
        {
            if (oldValue != newValue)
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region LengthUnit
        public static void SetValueAndNotify(ref CLength.LengthUnit oldValue, CLength.LengthUnit newValue, StationEvent stationEvent)
        {
            if (oldValue != newValue)
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region OnOff
        /// <summary>
        /// A value received again in every frame only notifies on the frame where it first differs
        /// from the stored one.
        /// </summary>
        public static void SetValueAndNotify(ref OnOff oldValue, OnOff newValue, StationEvent stationEvent)
        {
            if (oldValue != newValue)
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region SetValueCTemperature
        /// <summary>
        /// Only the UTI member is compared and copied. Other members of oldValue keep their values
        /// and the variable is not replaced by newValue, so two temperatures with equal UTI but
        /// different other members send no event.
        /// </summary>
        public static void SetValueAndNotify(ref CTemperature oldValue, CTemperature newValue, StationEvent stationEvent)
        {
            if (oldValue.UTI != newValue.UTI)
            {
                // If CTemperature is a class, this changes the object oldValue refers to in place,
                // and every other holder of that same object sees the new UTI too.
                oldValue.UTI = newValue.UTI;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }

        /// <summary>
        /// The CTemperature overload never looks at the unit, so a unit change is only noticed when
        /// it is passed through this overload.
        /// </summary>
        public static void SetValueAndNotify(ref CTemperature.TemperatureUnit oldValue, CTemperature.TemperatureUnit newValue, StationEvent stationEvent)
        {
            if (oldValue != newValue)
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region ToolTemperatureLevels
        public static void SetValueAndNotify(ref ToolTemperatureLevels oldValue, ToolTemperatureLevels newValue, StationEvent stationEvent)
        {
            if (oldValue != newValue)
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region ControlModeConnection
        public static void SetValueAndNotify(ref ControlModeConnection oldValue, ControlModeConnection newValue, StationEvent stationEvent)
        {
            if (oldValue != newValue)
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region ToolTimeSleep
        public static void SetValueAndNotify(ref ToolTimeSleep oldValue, ToolTimeSleep newValue, StationEvent stationEvent)
        {
            if (oldValue != newValue)
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region ToolTimeHibernation
        public static void SetValueAndNotify(ref ToolTimeHibernation oldValue, ToolTimeHibernation newValue, StationEvent stationEvent)
        {
            if (oldValue != newValue)
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region ToolExternalTCMode
        public static void SetValueAndNotify(ref ToolExternalTCMode oldValue, ToolExternalTCMode newValue, StationEvent stationEvent)
        {
            if (oldValue != newValue)
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region PortWorkMode_PH
        /// <summary>
        /// The port work mode follows the same rule as the tool settings above: the caller's event
        /// is dropped when the received value equals the stored one.
        /// </summary>
        public static void SetValueAndNotify(ref PortWorkMode_PH oldValue, PortWorkMode_PH newValue, StationEvent stationEvent)
        {
            if (oldValue != newValue)
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region TC_Warning
        public static void SetValueAndNotify(ref TC_Warning oldValue, TC_Warning newValue, StationEvent stationEvent)
        {
            if (oldValue != newValue)
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region Zone
        public static void SetValueAndNotify(ref Zone_PH oldValue, Zone_PH newValue, StationEvent stationEvent)
        {
            if (oldValue != newValue)
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region Consignment
        public static void SetValueAndNotify(ref Consignment oldValue, Consignment newValue, StationEvent stationEvent)
        {
            if (oldValue != newValue)
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region DispenserMode
        public static void SetValueAndNotify(ref DispenserMode oldValue, DispenserMode newValue, StationEvent stationEvent)
        {
            if (oldValue != newValue)
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region ToolFutureMode
        public static void SetValueAndNotify(ref ToolFutureMode oldValue, ToolFutureMode newValue, StationEvent stationEvent)
        {
            if (oldValue != newValue)
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region SetPedalAction
        /// <summary>
        /// PedalAction is compared by its ToString text rather than by !=, so two distinct values
        /// with the same text count as equal and send nothing. Both arguments must be non-null,
        /// because ToString is called on each.
        /// </summary>
        public static void SetValueAndNotify(ref PedalAction oldValue, PedalAction newValue, StationEvent stationEvent)
        {
            if (oldValue.ToString() != newValue.ToString())
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region PedalMode
        public static void SetValueAndNotify(ref PedalMode oldValue, PedalMode newValue, StationEvent stationEvent)
        {
            if (oldValue.ToString() != newValue.ToString())
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region StationError
        /// <summary>
        /// A changed station error is stored and announced once. Going back to a previous value is
        /// itself a change and sends the event again.
        /// </summary>
        public static void SetValueAndNotify(ref StationError oldValue, StationError newValue, StationEvent stationEvent)
        {
            if (oldValue != newValue)
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region TypeOfGround
        public static void SetValueAndNotify(ref TypeOfGround oldValue, TypeOfGround newValue, StationEvent stationEvent)
        {
            if (oldValue != newValue)
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region CleanerMode
        public static void SetValueAndNotify(ref CleanerMode oldValue, CleanerMode newValue, StationEvent stationEvent)
        {
            if (oldValue != newValue)
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region SuctionLevel
        public static void SetValueAndNotify(ref SuctionLevel oldValue, SuctionLevel newValue, StationEvent stationEvent)
        {
            if (oldValue != newValue)
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region IPAddress
        /// <summary>
        /// IPAddress does not overload ==, so comparing the objects would only check references.
        /// The text of both addresses is compared instead, and two separately parsed objects for
        /// the same address send no event. A null oldValue or newValue makes ToString throw
        /// NullReferenceException before anything is written.
        /// </summary>
        public static void SetValueAndNotify(ref IPAddress oldValue, IPAddress newValue, StationEvent stationEvent)
        {
            if (oldValue.ToString() != newValue.ToString())
            {
                // When the text differs, the caller's variable takes the newValue object itself.
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region RobotSpeed
        /// <summary>
        /// The robot settings from here on also compare ToString text, so whether two values count
        /// as equal depends on what each type's ToString produces.
        /// </summary>
        public static void SetValueAndNotify(ref RobotSpeed oldValue, RobotSpeed newValue, StationEvent stationEvent)
        {
            if (oldValue.ToString() != newValue.ToString())
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region RobotParity
        public static void SetValueAndNotify(ref RobotParity oldValue, RobotParity newValue, StationEvent stationEvent)
        {
            if (oldValue.ToString() != newValue.ToString())
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region RobotStop
        public static void SetValueAndNotify(ref RobotStop oldValue, RobotStop newValue, StationEvent stationEvent)
        {
            if (oldValue.ToString() != newValue.ToString())
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region RobotProtocol
        public static void SetValueAndNotify(ref RobotProtocol oldValue, RobotProtocol newValue, StationEvent stationEvent)
        {
            if (oldValue.ToString() != newValue.ToString())
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region String
        /// <summary>
        /// String != compares content ordinally, so an equal string arriving again sends nothing.
        /// Null replacing "", or the reverse, counts as a change and sends the event.
        /// </summary>
        public static void SetValueAndNotify(ref string oldValue, string newValue, StationEvent stationEvent)
        {
            if (oldValue != newValue)
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region Long
        /// <summary>
        /// There is one overload per integer width because C# requires a ref argument's type to
        /// match the parameter type exactly.
        /// </summary>
        public static void SetValueAndNotify(ref long oldValue, long newValue, StationEvent stationEvent)
        {
            if (oldValue != newValue)
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region Int
        /// <summary>
        /// For example, oldValue 5 and newValue 5 leave everything untouched, while newValue 7 sets
        /// oldValue to 7 and sends exactly one event.
        /// </summary>
        public static void SetValueAndNotify(ref int oldValue, int newValue, StationEvent stationEvent)
        {
            if (oldValue != newValue)
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region Short
        public static void SetValueAndNotify(ref short oldValue, short newValue, StationEvent stationEvent)
        {
            if (oldValue != newValue)
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region UShort
        public static void SetValueAndNotify(ref ushort oldValue, ushort newValue, StationEvent stationEvent)
        {
            if (oldValue != newValue)
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion UShort

        #region Byte
        public static void SetValueAndNotify(ref byte oldValue, byte newValue, StationEvent stationEvent)
        {
            if (oldValue != newValue)
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion

        #region Bool
        /// <summary>
        /// For example, false then true sends one event, a further true sends none, and going back
        /// to false sends another.
        /// </summary>
        public static void SetValueAndNotify(ref bool oldValue, bool newValue, StationEvent stationEvent)
        {
            if (oldValue != newValue)
            {
                oldValue = newValue;
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        #endregion
    }
}
