/*
 * Checks two station value conversions: a Celsius temperature into whole station units, where 350
 * °C gives 3150 (nine times as much), and a start-mode byte unpacked into tool-button and pedal
 * fields and packed back.
 */
using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Domain.Peripherals;
using LannoTia.Stations.Domain.Ports;
using Xunit;

namespace LannoTia.Tests
{
    public class DomainTypesTests
    {
        [Fact]
        public void TemperatureSetInCelsiusIsRoundedToTheWholeStationValue()
        {
            var celsius = new CTemperature();
            celsius.InCelsius(350);
            Assert.Equal(3150, celsius.UTI);

            // Frames carry whole UTI: 350.06 °C (3150.54) rounds up.
            celsius.InCelsius(350.06);
            Assert.Equal(3151, celsius.UTI);
        }

        [Fact]
        public void StartModeUnpacksTheToolButtonAndPedalBitsAndPacksThemBack()
        {
            // 0x05 sets bits 0 and 2; reading both fields and packing them again must give back
            // the same byte, so no bit is lost on the way.
            var mode = new CToolStartMode(0x05);
            Assert.Equal(OnOff._ON, mode.ToolButton);
            Assert.Equal(CPeripheralData.PedalAction.HOLD_DOWN, mode.Pedal);
            Assert.Equal(0x05, mode.ToByte());

            // 0x02 sets only bit 1, so the tool button reads off and the pedal reads as a pulse.
            var pedalOnly = new CToolStartMode(0x02);
            Assert.Equal(OnOff._OFF, pedalOnly.ToolButton);
            Assert.Equal(CPeripheralData.PedalAction.PULSE, pedalOnly.Pedal);
        }
    }
}
