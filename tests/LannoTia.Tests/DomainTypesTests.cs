using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Domain.Peripherals;
using LannoTia.Stations.Domain.Ports;
using Xunit;

namespace LannoTia.Tests
{
    public class DomainTypesTests
    {
        [Fact]
        public void TemperatureSetInOneUnitReadsBackInTheOthersAndAsTheStationValue()
        {
            var celsius = new CTemperature();
            celsius.InCelsius(350);
            Assert.Equal(3150, celsius.UTI);
            Assert.Equal(662, celsius.ToFahrenheit());

            var fahrenheit = new CTemperature();
            fahrenheit.InFahrenheit(662);
            Assert.Equal(3150, fahrenheit.UTI);
            Assert.Equal(350, fahrenheit.ToCelsius());

            // Frames carry whole UTI: 350.06 °C (3150.54) rounds up, 100.4 °F (341.99) to 342.
            celsius.InCelsius(350.06);
            Assert.Equal(3151, celsius.UTI);
            fahrenheit.InFahrenheit(100.4);
            Assert.Equal(342, fahrenheit.UTI);
            Assert.Equal(38, fahrenheit.ToCelsius());
        }

        [Fact]
        public void LengthAndSpeedConvertBetweenMillimetresAndInches()
        {
            var length = new CLength();
            length.InInches(2);
            Assert.Equal(50.8, length.ToMillimeters(), 6);
            length.InMillimeters(12.7);
            Assert.Equal(0.5, length.ToInches(), 6);

            var speed = new CSpeed();
            speed.InMillimetersPerSecond(25.4);
            Assert.Equal(1, speed.ToInchesPerSecond(), 6);
            speed.InInchesPerSecond(0.5);
            Assert.Equal(12.7, speed.ToMillimetersPerSecond(), 6);
        }

        [Fact]
        public void StartModeUnpacksTheToolButtonAndPedalBitsAndPacksThemBack()
        {
            var mode = new CToolStartMode(0x05);
            Assert.Equal(OnOff._ON, mode.ToolButton);
            Assert.Equal(CPeripheralData.PedalAction.HOLD_DOWN, mode.Pedal);
            Assert.Equal(0x05, mode.ToByte());

            var pedalOnly = new CToolStartMode(0x02);
            Assert.Equal(OnOff._OFF, pedalOnly.ToolButton);
            Assert.Equal(CPeripheralData.PedalAction.PULSE, pedalOnly.Pedal);
        }
    }
}
