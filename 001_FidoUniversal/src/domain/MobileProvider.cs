using TorneLor.utility;
using GalviNia.message.bin;
using SQLite;

namespace FidoUniversal.domain
{
    /// <summary>
    /// Carrier settings stored locally and used to fill the device's access point and SMS center
    /// fields.
    /// </summary>
    [Table("tblMobileProvider")]
    public class MobileProvider
    {
        [AutoIncrement, PrimaryKey]
        public int? ProviderID { get; set; }
        [MaxLength(20), NotNull]
        public string ProviderName { get; set; }
        [MaxLength(10)]
        public string ProviderCountry { get; set; }
        [MaxLength(30)]
        public string SmscPhone { get; set; }
        /// <summary>
        /// Public Access Point name for the network : up to 10 extended ASCII chars
        /// </summary>
        [MaxLength(30)]
        public string ApnAddress { get; set; }
        /// <summary>
        /// Public Access User's name can be set up : up to 10 extended ASCII chars
        /// </summary>
        [MaxLength(30)]
        public string ApnUsername { get; set; }
        /// <summary>
        /// Public Access User's password can be set up : up to 10 extended ASCII chars
        /// </summary>
        [MaxLength(30)]
        public string ApnPassword { get; set; }

        /// <summary>
        /// Not stored in the table; set only in memory, and false for every newly constructed
        /// provider.
        /// </summary>
        [Ignore]        
        public bool Editable { get; set; }

        public MobileProvider()
        {
            Editable = false;
        }
    }
}
