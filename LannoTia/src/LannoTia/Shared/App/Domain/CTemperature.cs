using System;

namespace LannoTia.Shared.App.Domain
{
    /// <summary>
    /// A temperature as the stations carry it: UTI is degrees Celsius times 9, so both Celsius
    /// (UTI / 9) and Fahrenheit (UTI / 5 + 32) are whole numbers at the usual steps. The defaults
    /// 4050 and 810 are 450 °C and 90 °C. Frames carry UTI as a 16-bit integer, so a value set in
    /// Celsius is rounded to the nearest UTI.
    /// </summary>
    public class CTemperature
    {
        public enum TemperatureUnit : byte
        {
            Celsius = 0,
            Fahrenheit = 1
        }

        public int UTI;

        public CTemperature() { }

        public CTemperature(int uti)
        {
            UTI = uti;
        }

        public void InCelsius(double celsius)
        {
            UTI = (int)Math.Round(celsius * 9, MidpointRounding.AwayFromZero);
        }

        public double ToCelsius() => UTI / 9.0;
    }
}
