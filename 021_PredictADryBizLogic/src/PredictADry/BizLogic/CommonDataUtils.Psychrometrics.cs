using System;

namespace PredictADry.BizLogic
{
    public partial class CommonDataUtils
    {
        private const string CON_FAHRENHEIT = "0";

        /// <summary>
        /// The unit the user reads temperatures in: "0" Fahrenheit (grains per pound), "1" Celsius. Readings are
        /// kept and computed in Fahrenheit.
        /// </summary>
        public string DefaultTemperature
        {
            get { return GetConfigValue("DefaultTemperature", CON_OPTION_TYPE, CON_FAHRENHEIT, Bridge.DBFactory); }
            set { SaveConfig("DefaultTemperature", CON_OPTION_TYPE, value); }
        }

        /// <summary>
        /// A temperature in the user's unit made Fahrenheit (<paramref name="toDisplay"/> false), or a Fahrenheit one
        /// made the user's unit (true).
        /// </summary>
        public double GetConvertedTemp(double temperature, bool toDisplay)
        {
            if (DefaultTemperature.Equals(CON_FAHRENHEIT))
                return temperature;
            return toDisplay ? Math.Round((temperature - 32) * 5 / 9, 1) : Math.Round(temperature * 9 / 5 + 32, 1);
        }
    }
}
