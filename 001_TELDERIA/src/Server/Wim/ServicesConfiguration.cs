/*
 * Holds the service configuration: arrays of per-service URL sets and per-service configs, plus a
 * single promo entry. The members are plain get/set properties over private fields, with no data
 * contract attributes of their own, and it derives from ConfigurationBase.
 */
using System.Xml.Serialization;

namespace TELDERIA.Server.Wim
{
    public class ServicesConfiguration : TELDERIA.Server.Wim.ConfigurationBase
    {
        /// <summary>
        /// No initializers here, so all three properties are null until they are set.
        /// </summary>
        private ServiceURLSData[] _serviceUrls;
        private ServiceConfigsData[] _serviceConfigs;
        private ServicePromoData _servicePromo;

        public ServicesConfiguration() { }
        public ServiceURLSData[] ServiceURLs
        {
            get { return this._serviceUrls; }
            set { this._serviceUrls = value; }
        }

        public ServiceConfigsData[] ServiceConfigs
        {
            get { return this._serviceConfigs; }
            set { this._serviceConfigs = value; }
        }

        public ServicePromoData ServicePromo
        {
            get { return this._servicePromo; }
            set { this._servicePromo = value; }
        }
    }
}
