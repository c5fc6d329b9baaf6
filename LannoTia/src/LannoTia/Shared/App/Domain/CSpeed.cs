namespace LannoTia.Shared.App.Domain
{
    /// <summary>
    /// A feeding speed, held in millimetres per second as the solder feeder reports it.
    /// </summary>
    public class CSpeed
    {
        private double _millimetersPerSecond;

        public void InMillimetersPerSecond(double millimetersPerSecond)
        {
            _millimetersPerSecond = millimetersPerSecond;
        }

        public double ToMillimetersPerSecond() => _millimetersPerSecond;
    }
}
