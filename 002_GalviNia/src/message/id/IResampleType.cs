namespace GalviNia.message.id
{
    /// <summary>
    /// Enumerador que define os tipos de resample de um sensor.
    /// </summary>
    public static class IResampleType
    {
        /// <summary>
        /// Default
        /// </summary>
        public const int DEFAULT = 1;
    }
}
